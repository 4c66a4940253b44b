/*
 * Declares the asynchronous contract for reading, adding, updating and deleting egg grader to
 * production system mappings keyed by Guid. Read methods take an optional includes array naming
 * related data to load. The full and change-based lists can also opt in to deleted records.
 */
using Shared.Common.Entities;
using System.Collections.Generic;
using System;
using System.Threading.Tasks;

namespace Shared.Interfaces;
public interface IEggGraderProductionSystemMappingService {
    Task<EggGraderProductionSystemMapping> FindByIdAsync(Guid id, string[]? includes = null);
    Task<List<EggGraderProductionSystemMapping>> GetAllAsync(string[]? includes = null, bool includeDeleted = false);
    Task<List<EggGraderProductionSystemMapping>> GetByEggGraderIdAsync(Guid eggGraderId, string[]? includes = null);
    /// <summary>
    /// Returns mappings changed since the given time, so a caller can fetch only the changes after
    /// an earlier read.
    /// </summary>
    Task<List<EggGraderProductionSystemMapping>> GetUpdatedSinceAsync(DateTime dateTime, string[]? includes = null, bool includeDeleted = false);
    Task<EggGraderProductionSystemMapping> AddAsync(EggGraderProductionSystemMapping eggGraderProductionSystemMapping);
    Task<EggGraderProductionSystemMapping> UpdateAsync(EggGraderProductionSystemMapping eggGraderProductionSystemMapping);
    /// <summary>
    /// Reports the outcome of the delete as a bool instead of returning the mapping.
    /// </summary>
    Task<bool> DeleteAsync(EggGraderProductionSystemMapping eggGraderProductionSystemMapping);
}
