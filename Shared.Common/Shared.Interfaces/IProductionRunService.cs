/*
 * Declares the asynchronous contract for production runs: fetching one run by id or the unfinished
 * run of an egg grader, listing all or unfinished runs, saving and deleting, and a set of
 * operations that change a run's supplies, products, boxes and batches. Almost every mutating call
 * is addressed by the run id plus a child id and hands back the whole ProductionRun, so a caller
 * gets the updated run after each step.
 */
using Shared.Common.Entities;

namespace Shared.Interfaces;

public interface IProductionRunService
{
    Task<ProductionRun> FindByIdAsync(Guid id, string[]? includes = null);
    /// <summary>
    /// Keyed by egg grader id instead of run id, and typed to return one run, not a list.
    /// </summary>
    Task<ProductionRun> FindUnfinishedByEggGraderIdAsync(Guid eggGraderId, string[]? includes = null);
    Task<List<ProductionRun>> GetAllAsync(string[]? includes = null, bool includeDeleted = false);
    Task<List<ProductionRun>> GetUnfinishedAsync(string[]? includes = null);
    Task<ProductionRun> SaveAsync(ProductionRun productionRun);
    Task<bool> DeleteAsync(ProductionRun productionRun);
    /// <summary>
    /// Add takes a whole ProductionRunSupply, while remove and activate take only the supply's id.
    /// </summary>
    Task<ProductionRun> AddSupplyAsync(Guid productionRunId, ProductionRunSupply productionRunSupply, string[]? includes = null);
    Task<ProductionRun> RemoveSupplyAsync(Guid productionRunId, Guid productionRunSupplyId, string[]? includes = null);
    Task<ProductionRun> ActivateSupplyAsync(Guid productionRunId, Guid productionRunSupplyId, string[]? includes = null);
    Task<ProductionRun> AddProductAsync(Guid productionRunId, ProductionRunProduct productionRunProduct, string[]? includes = null);
    Task<ProductionRun> UpdateProductAsync(Guid productionRunId, ProductionRunProduct productionRunProduct, string[]? includes = null);
    /// <summary>
    /// Start, pause, remove and finish all address a product by its id within the given run.
    /// </summary>
    Task<ProductionRun> StartProductAsync(Guid productionRunId, Guid productionRunProductId, string[]? includes = null);
    Task<ProductionRun> PauseProductAsync(Guid productionRunId, Guid productionRunProductId, string[]? includes = null);
    Task<ProductionRun> RemoveProductAsync(Guid productionRunId, Guid productionRunProductId, string[]? includes = null);
    Task<ProductionRun> FinishProductAsync(Guid productionRunId, Guid productionRunProductId, string[]? includes = null);
    /// <summary>
    /// Box calls are keyed by egg grader id, GTIN and box code rather than a run id, and take no
    /// includes argument.
    /// </summary>
    Task<ProductionRun> ReportBoxLabeledAsync(Guid eggGraderId, string gtin, string boxCode);
    Task<ProductionRun> ConfirmBoxAsync(Guid eggGraderId, string gtin, string boxCode);
    /// <summary>
    /// The explicit bool lets this one method both set and clear the awaiting-confirmation flag of
    /// a batch.
    /// </summary>
    Task<ProductionRun> SetBatchAwaitingConfirmationAsync(Guid productionRunId, Guid productionBatchId, bool value);
    Task<ProductionRun> ConfirmBatchFinishedProductsAsync(Guid productionRunId, Guid productionBatchId);
    Task<ProductionRun> ConfirmBatchByproductsAsync(Guid productionRunId, Guid productionBatchId);
    /// <summary>
    /// Reaches a supply batch inside a production batch inside a run and passes the cracked and
    /// dirty quantities as decimals.
    /// </summary>
    Task<ProductionRun> ConfirmSupplyBatchAsync(Guid productionRunId, Guid productionBatchId, Guid productionRunSupplyBatchId, decimal crackedQuantity, decimal dirtyQuantity);
    Task<ProductionRun> FinishBatchAsync(Guid productionRunId, Guid productionBatchId, string[]? includes = null);
}
