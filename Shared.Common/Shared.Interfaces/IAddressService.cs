/*
 * Declares retrieval of all addresses, with optional includes and soft-deleted records.
 */
using Shared.Common.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Shared.Interfaces
{
    public interface IAddressService
    {
        Task<List<Address>> GetAllAsync(string[]? includes = null, bool includeDeleted = false);
    }
}
