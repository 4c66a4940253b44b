/*
 * Checks a ProductionBatch for a non-blank BatchCode, then that any end time is not before the
 * start, returning the first failure or success.
 */
using Shared.Common.Entities;

namespace Shared.Common.Validators;

public class ProductionBatchValidator
{
    public ValidationResult Validate(ProductionBatch productionBatch)
    {
        if (string.IsNullOrWhiteSpace(productionBatch.BatchCode))
        {
            return ValidationResult.Fail($"Lote de Produção: Código inválido ou vazio");
        }

        // An open batch with no EndDateTime passes, and an end equal to the start is accepted.
        if (productionBatch.EndDateTime.HasValue && productionBatch.EndDateTime < productionBatch.StartDateTime)
        {
            return ValidationResult.Fail($"Lote de Produção {productionBatch.BatchCode}: Data de fim anterior à data de início");
        }

        return ValidationResult.Success();
    }
}
