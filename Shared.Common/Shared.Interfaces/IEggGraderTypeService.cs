/*
 * Declares read-only asynchronous lookups for egg grader types: by Guid, as a full list, or as
 * those updated since a time.
 */
using Shared.Common.Entities;
using System.Collections.Generic;
using System;
using System.Threading.Tasks;

namespace Shared.Interfaces;

public interface IEggGraderTypeService {
    Task<EggGraderType> FindByIdAsync(Guid id, string[]? includes = null);
    Task<List<EggGraderType>> GetAllAsync(string[]? includes = null, bool includeDeleted = false);
    Task<List<EggGraderType>> GetUpdatedSinceAsync(DateTime dateTime, string[]? includes = null, bool includeDeleted = false);
}
