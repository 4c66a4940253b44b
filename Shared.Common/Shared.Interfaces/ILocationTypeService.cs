/*
 * Declares read-only asynchronous lookups for location types: by Guid, as a full list, or as those
 * updated since a time.
 */
using Shared.Common.Entities;
using System.Collections.Generic;
using System;
using System.Threading.Tasks;

namespace Shared.Interfaces;
public interface ILocationTypeService {
    Task<LocationType?> FindByIdAsync(Guid id, string[]? includes = null);
    Task<List<LocationType>> GetAllAsync(string[]? includes = null, bool includeDeleted = false);
    Task<List<LocationType>> GetUpdatedSinceAsync(DateTime dateTime, string[]? includes = null, bool includeDeleted = false);
}
