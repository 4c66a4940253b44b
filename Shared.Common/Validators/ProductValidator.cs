/*
 * Validates a product and returns the first failure it finds. Required scalar fields are checked
 * first, then rules that depend on the product type and on whether it can be bought or sold.
 * Nested packagings and suppliers are checked last, through the two held sub-validators. Because
 * the checks run in order, a product with several problems reports only the earliest one.
 */
using Shared.Common.Entities;

namespace Shared.Common.Validators;

public class ProductValidator
{
    private readonly ProductPackagingValidator _productPackagingValidator = new();
    private readonly ProductSupplierValidator _productSupplierValidator = new();

    public ValidationResult Validate(Product product)
    {
        if (string.IsNullOrWhiteSpace(product.Name))
        {
            return ValidationResult.Fail("Nome inválido ou vazio");
        }
        
        if (product.ProductType == null)
        {
            return ValidationResult.Fail("Tipo inválido ou vazio");
        }
        
        if (product.UOM == null)
        {
            return ValidationResult.Fail("Unidade inválida ou vazia");
        }
        
        if (product.ActivityStatus == null)
        {
            return ValidationResult.Fail("Estado inválido ou vazio");
        }
        
        if (product.StockTrackingType == null)
        {
            return ValidationResult.Fail("Controlo de Stock inválido ou vazio");
        }
        
        // This line reads both codes, so the null checks above must run first. A type whose lot
        // type exists and is not "custom" forces stock tracking with the code "lot". A type with
        // no lot type, or a "custom" one, accepts any tracking.
        if (product.ProductType.LotType != null && product.ProductType.LotType.Code != "custom" && product.StockTrackingType.Code != "lot")
        {
            return ValidationResult.Fail("Controlo de Stock inválido");
        }
        
        if (product.CanBePurchased && product.DefaultPurchaseUOM == null)
        {
            return ValidationResult.Fail("Unidade de Compra predefinida inválida ou vazia");
        }
        
        if (product.CanBeSold && product.DefaultSalesUOM == null)
        {
            return ValidationResult.Fail("Unidade de Venda predefinida inválida ou vazia");
        }

        // Raw eggs need a grade, a production system and a shelf life of at least one day.
        if (product.ProductType.Code == "rawegg")
        {
            if (product.EggGrade == null)
            {
                return ValidationResult.Fail("Categoria inválida ou vazia");
            }
        
            if (product.EggProductionSystem == null)
            {
                return ValidationResult.Fail("Modo de Produção inválido ou vazio");
            }
            
            if (product.ExpirationDays <= 0)
            {
                return ValidationResult.Fail("Dias de Validade inválido");
            }
        }
        
        // Packaged eggs need at least one size mapping. A null packaging list is treated as empty
        // and passes, and each packaging that is present goes through ProductPackagingValidator.
        if (product.ProductType.Code == "packagedegg")
        {
            if (product.ProductEggSizeMappings == null || product.ProductEggSizeMappings.Count == 0)
            {
                return ValidationResult.Fail("Tem que selecionar pelo menos um tamanho");
            }
            
            foreach (var productPackaging in product.ProductPackagings ?? [])
            {
                var productPackagingValidationResult = _productPackagingValidator.Validate(productPackaging);
                if (!productPackagingValidationResult.IsValid)
                {
                    return productPackagingValidationResult;
                }
            }
        }
        
        // Suppliers are checked for every product type, and a null list counts as empty.
        foreach (var productSupplier in product.ProductSuppliers ?? [])
        {
            var productSupplierValidationResult = _productSupplierValidator.Validate(productSupplier);
            if (!productSupplierValidationResult.IsValid)
            {
                return productSupplierValidationResult;
            }
        }

        
        return ValidationResult.Success();
    }
}
