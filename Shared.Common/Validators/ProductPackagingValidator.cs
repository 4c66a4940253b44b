/*
 * Checks a product packaging record in a fixed order and returns a failure with a Portuguese
 * message at the first rule broken. It returns success only when the name, the unit, a positive
 * quantity, the GTIN and at least one packaging line all pass.
 */
using Shared.Common.Entities;
using Shared.Util;

namespace Shared.Common.Validators;

public class ProductPackagingValidator
{
    public ValidationResult Validate(ProductPackaging productPackaging)
    {
        if (string.IsNullOrWhiteSpace(productPackaging.Name))
        {
            return ValidationResult.Fail("Nome inválido ou vazio");
        }
        
        if (productPackaging.UOM == null)
        {
            return ValidationResult.Fail("Unidade inválida ou vazia");
        }
        
        if (productPackaging.Quantity <= 0)
        {
            return ValidationResult.Fail("Quantidade inválida ou vazia");
        }
        
        if (!GtinUtil.Validate(productPackaging.GTIN))
        {
            return ValidationResult.Fail("GTIN inválido: " + productPackaging.GTIN);
        }
        
        // A null line collection counts as zero, so a null list and an empty list both fail.
        if ((productPackaging.ProductPackagingLines?.Count ?? 0) == 0)
        {
            return ValidationResult.Fail("Sem Materiais de Embalamento");
        }
        
        return ValidationResult.Success();
    }
}
