/*
 * Validates a product's alternative unit, which needs a unit and a conversion factor above zero,
 * checked in that order; zero and negative factors both fail.
 */
using Shared.Common.Entities;

namespace Shared.Common.Validators;

public class ProductUomValidator
{
    public ValidationResult Validate(ProductUom productUom)
    {
        if (productUom.UOM == null)
        {
            return ValidationResult.Fail("Unidade Alternativa - Unidade inválida ou vazia");
        }
        
        if (productUom.ToBaseFactor <= 0)
        {
            return ValidationResult.Fail("Unidade Alternativa - Fator inválido ou vazio");
        }
        
        return ValidationResult.Success();
    }
}
