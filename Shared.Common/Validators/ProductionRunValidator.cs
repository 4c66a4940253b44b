/*
 * Validates a production run's header and then its three child collections. Each child item is
 * passed to the matching held validator, and the first failure is returned. Header fields are
 * checked before any child. Batches go before supplies, and supplies before products, so this
 * order decides which message the caller sees when several things are wrong.
 */
using Shared.Common.Entities;

namespace Shared.Common.Validators;

public class ProductionRunValidator
{
    private readonly ProductionBatchValidator _productionBatchValidator = new();
    private readonly ProductionRunSupplyValidator _productionRunSupplyValidator = new();
    private readonly ProductionRunProductValidator _productionRunProductValidator = new();

    public ValidationResult Validate(ProductionRun productionRun)
    {
        // The date must fall between 1 January 2000 and two days after the current UTC time, so a
        // run dated three days ahead fails. The upper bound moves with the clock, so the same run
        // can fail now and pass later.
        if (productionRun.Date < new DateTime(2000, 1, 1) || productionRun.Date > DateTime.UtcNow.AddDays(2))
        {
            return ValidationResult.Fail($"Data inválida");
        }

        if (productionRun.EggGrader == null)
        {
            return ValidationResult.Fail($"Classificadora inválida ou vazia");
        }
        
        if (productionRun.PackingCenterLocation == null)
        {
            return ValidationResult.Fail($"Centro de Classificação inválido ou vazio");
        }
        
        if (productionRun.OriginLocation == null)
        {
            return ValidationResult.Fail($"Armazem Componentes inválido ou vazio");
        }
        
        if (productionRun.DestinationLocation == null)
        {
            return ValidationResult.Fail($"Armazem Produto Acabado inválido ou vazio");
        }
        
        if (productionRun.ProductionRunStatus == null)
        {
            return ValidationResult.Fail($"Estado inválido ou vazio");
        }
        
        
        // Null child lists are treated as empty, so a run with no batches, supplies or products
        // passes once its header is valid.
        foreach (var productionBatch in productionRun.ProductionBatches ?? [])
        {
            var productionBatchValidationResult = _productionBatchValidator.Validate(productionBatch);
            if (!productionBatchValidationResult.IsValid)
            {
                return productionBatchValidationResult;
            }
        }
        
        foreach (var productionRunSupply in productionRun.ProductionRunSupplies ?? [])
        {
            var productionRunSupplyValidationResult = _productionRunSupplyValidator.Validate(productionRunSupply);
            if (!productionRunSupplyValidationResult.IsValid)
            {
                return productionRunSupplyValidationResult;
            }
        }
        
        foreach (var productionRunProduct in productionRun.ProductionRunProducts ?? [])
        {
            var productionRunProductValidationResult = _productionRunProductValidator.Validate(productionRunProduct);
            if (!productionRunProductValidationResult.IsValid)
            {
                return productionRunProductValidationResult;
            }
        }

        
        return ValidationResult.Success();
    }
}
