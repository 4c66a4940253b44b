/*
 * Checks that a ProductionRunSupplyBatch is tied to a production batch and that its dirty and
 * cracked quantities are not negative, returning the first failure or success. Zero quantities
 * pass.
 */
using Shared.Common.Entities;

namespace Shared.Common.Validators;

public class ProductionRunSupplyBatchValidator
{
    public ValidationResult Validate(ProductionRunSupplyBatch productionRunSupplyBatch)
    {
        if (productionRunSupplyBatch.ProductionBatchId == null)
        {
            return ValidationResult.Fail($"Fornecimento: Lote de Produção inválido ou vazio");
        }

        if (productionRunSupplyBatch.DirtyQuantity < 0)
        {
            return ValidationResult.Fail($"Fornecimento: Quantidade de ovos sujos inválida");
        }

        if (productionRunSupplyBatch.CrackedQuantity < 0)
        {
            return ValidationResult.Fail($"Fornecimento: Quantidade de ovos partidos inválida");
        }

        return ValidationResult.Success();
    }
}
