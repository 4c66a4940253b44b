/*
 * Declares read-only asynchronous queries for pack spec levels, either all of them or those of one
 * pack spec Guid.
 */
using Shared.Common.Entities;
using System.Collections.Generic;
using System;
using System.Threading.Tasks;

namespace Shared.Interfaces;
public interface IPackSpecLevelService {
    Task<List<PackSpecLevel>> GetAllAsync(string[]? includes = null, bool includeDeleted = false);
    Task<List<PackSpecLevel>> GetByPackSpecIdAsync(Guid packSpecId, string[]? includes = null);
}
