/*
 * Declares read-only asynchronous lookups for lot types: by Guid, as a full list, or as those
 * updated since a given time.
 */
using Shared.Common.Entities;
using System.Collections.Generic;
using System;
using System.Threading.Tasks;

namespace Shared.Interfaces;
public interface ILotTypeService {
    Task<LotType> FindByIdAsync(Guid id, string[]? includes = null);
    Task<List<LotType>> GetAllAsync(string[]? includes = null, bool includeDeleted = false);
    Task<List<LotType>> GetUpdatedSinceAsync(DateTime dateTime, string[]? includes = null, bool includeDeleted = false);
}
