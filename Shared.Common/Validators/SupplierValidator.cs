/*
 * Validates a supplier and stops at the first failure. The code, VAT number and name must not be
 * blank, and then every laying house's producer code is checked through EggProducerCodeValidator.
 */
using Shared.Common.Entities;

namespace Shared.Common.Validators;

public class SupplierValidator
{
    private EggProducerCodeValidator _eggProducerCodeValidator = new();
    
    public ValidationResult Validate(Supplier supplier)
    {
        if (string.IsNullOrWhiteSpace(supplier.Code))
        {
            return ValidationResult.Fail("Fornecedor - Código inválido ou vazio");
        }
        
        if (string.IsNullOrWhiteSpace(supplier.VatNumber))
        {
            return ValidationResult.Fail("Fornecedor - Nº Contribuinte inválido ou vazio");
        }

        if (string.IsNullOrWhiteSpace(supplier.Name))
        {
            return ValidationResult.Fail("Fornecedor - Nome inválido ou vazio");
        }

        foreach (var supplierLayingHouse in supplier.SupplierLayingHouses ?? [])
        {
            // The sub-validator returns a bool here, so the failure message is built in this
            // class, and a null laying-house list is treated as empty.
            if (!_eggProducerCodeValidator.Validate(supplierLayingHouse.EggProducerCode))
            {
                return ValidationResult.Fail("Pavilhão de Ovos - Codigo de Produtor inválido ou vazio");
            }
        }
        
        return ValidationResult.Success();
    }
}
