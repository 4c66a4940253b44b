/*
 * Declares asynchronous access to production batches: lookup by Guid, a list narrowed by an
 * optional ProductionBatchFilter that can include deleted records, and a single save that returns
 * the saved batch.
 */
using Shared.Common.Entities;
using Shared.Common.Filters;
using System.Collections.Generic;
using System;
using System.Threading.Tasks;

namespace Shared.Interfaces;
public interface IProductionBatchService {
    Task<ProductionBatch?> FindByIdAsync(Guid id, string[]? includes = null);
    Task<List<ProductionBatch>> GetAllAsync(ProductionBatchFilter? filter = null, string[]? includes = null, bool includeDeleted = false);
    Task<ProductionBatch> SaveAsync(ProductionBatch productionBatch);
}
