/*
 * Validates one supply entry of a production run and returns the first failure, with a
 * "Fornecimento:" prefix. It first requires the producer type, lay date, infeed method, production
 * system, status and tracks string, then checks the batches. It also changes the entity: a null
 * batch list is replaced by an empty one. That change stays even if a later check fails.
 */
using Shared.Common.Entities;

namespace Shared.Common.Validators;

public class ProductionRunSupplyValidator
{
    private readonly ProductionRunSupplyBatchValidator _productionRunSupplyBatchValidator = new();

    public ValidationResult Validate(ProductionRunSupply productionRunSupply)
    {
        if (!productionRunSupply.EggProducerTypeCode.HasValue)
        {
            return ValidationResult.Fail($"Fornecimento: Tipo Produtor inválido ou vazio");
        }

        if (!productionRunSupply.LayDate.HasValue)
        {
            return ValidationResult.Fail($"Fornecimento: Data de Postura inválida ou vazia");
        }
        
        if (!productionRunSupply.InfeedTypeCode.HasValue)
        {
            return ValidationResult.Fail($"Fornecimento: Método Indrodução inválido ou vazio");
        }
        
        if (productionRunSupply.EggProductionSystem == null)
        {
            return ValidationResult.Fail($"Fornecimento: Modo Produção inválido ou vazio");
        }
        
        if (productionRunSupply.ProductionRunSupplyStatus == null)
        {
            return ValidationResult.Fail($"Fornecimento: Estado inválido ou vazio");
        }
        
        if (string.IsNullOrWhiteSpace(productionRunSupply.TracksStr))
        {
            return ValidationResult.Fail($"Fornecimento: Zonas inválidas ou vazias");
        }
        
        // The list is replaced before the status check, so the Count check and the loop below need
        // no null checks.
        productionRunSupply.ProductionRunSupplyBatches ??= [];

        // Only an "active" supply must have batches. Supplies with other statuses may have none,
        // but any batches present are still validated one by one.
        if (productionRunSupply.ProductionRunSupplyStatus.Code == "active" &&
            productionRunSupply.ProductionRunSupplyBatches.Count == 0)
        {
            return ValidationResult.Fail($"Fornecimento: Lote de Produção vazio ou inválido");
        }
        
        foreach (var productionRunSupplyBatch in productionRunSupply.ProductionRunSupplyBatches)
        {
            var productionRunSupplyBatchValidationResult = _productionRunSupplyBatchValidator.Validate(productionRunSupplyBatch);
            if (!productionRunSupplyBatchValidationResult.IsValid)
            {
                return productionRunSupplyBatchValidationResult;
            }
        }
        
        return ValidationResult.Success();
    }
}
