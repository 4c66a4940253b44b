/*
 * Checks a ProductionRunProduct in order: product, bill of materials, production state, then
 * planned quantity, returning the first failure or success. The product is checked first because
 * the later messages read Product.Name. A planned quantity of zero passes.
 */
using Shared.Common.Entities;

namespace Shared.Common.Validators;

public class ProductionRunProductValidator
{
    public ValidationResult Validate(ProductionRunProduct productionRunProduct)
    {
        if (productionRunProduct.Product == null)
        {
            return ValidationResult.Fail($"Produto: Produto inválido ou vazio");
        }

        if (productionRunProduct.BOM == null)
        {
            return ValidationResult.Fail($"Produto {productionRunProduct.Product.Name}: Lista de Materiais inválida ou vazia");
        }

        if (productionRunProduct.ProductionState == null)
        {
            return ValidationResult.Fail($"Produto {productionRunProduct.Product.Name}: Estado inválido ou vazio");
        }

        if (productionRunProduct.PlannedQuantity < 0)
        {
            return ValidationResult.Fail($"Produto {productionRunProduct.Product.Name}: Quantidade planeada inválida");
        }

        return ValidationResult.Success();
    }
}
