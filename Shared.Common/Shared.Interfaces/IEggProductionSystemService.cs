/*
 * Declares read-only asynchronous queries for egg production systems, either all of them or those
 * updated since a given time.
 */
using Shared.Common.Entities;
using System.Collections.Generic;
using System;
using System.Threading.Tasks;

namespace Shared.Interfaces;
public interface IEggProductionSystemService {
    Task<List<EggProductionSystem>> GetAllAsync(string[]? includes = null, bool includeDeleted = false);
    Task<List<EggProductionSystem>> GetUpdatedSinceAsync(DateTime dateTime, string[]? includes = null, bool includeDeleted = false);
}
