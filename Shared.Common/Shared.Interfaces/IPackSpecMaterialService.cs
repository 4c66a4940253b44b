/*
 * Declares one asynchronous read returning all pack spec materials.
 */
using Shared.Common.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Shared.Interfaces;

public interface IPackSpecMaterialService {
    Task<List<PackSpecMaterial>> GetAllAsync(string[]? includes = null, bool includeDeleted = false);
}
