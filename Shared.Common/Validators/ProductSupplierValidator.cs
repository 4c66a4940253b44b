/*
 * Validates a product-supplier link and stops at the first failure: a supplier id is required,
 * while a GTIN is optional.
 */
using Shared.Common.Entities;
using Shared.Util;

namespace Shared.Common.Validators;

public class ProductSupplierValidator
{
    public ValidationResult Validate(ProductSupplier productSupplier)
    {
        if (productSupplier.SupplierId == null)
        {
            return ValidationResult.Fail("Fornecedor inválido ou vazio");
        }
        
        // A blank GTIN skips the check, so only a non-blank value is passed to GtinUtil.Validate.
        if (!string.IsNullOrWhiteSpace(productSupplier.GTIN)
            && !GtinUtil.Validate(productSupplier.GTIN))
        {
            return ValidationResult.Fail("Fornecedor - GTIN inválido: " + productSupplier.GTIN);
        }
        
        return ValidationResult.Success();
    }
}
