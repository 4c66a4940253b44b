/*
 * Declares storage and browsing of vehicles: lookup by id or license plate, full and changed-since
 * listing, paged search, ordered navigation, single add, update, save and delete, and a bulk save.
 */
using Shared.Common;
using Shared.Common.Entities;
using Shared.Common.ValueObjects;

namespace Shared.Interfaces;

public interface IVehicleService
{
    Task<Vehicle> FindByIdAsync(Guid id, string[]? includes = null);
    Task<Vehicle> FindByLicensePlateAsync(string licensePlate, string[]? includes = null);
    Task<List<Vehicle>> GetAllAsync(string[]? includes = null, bool includeDeleted = false);
    Task<PaginatedResult<Vehicle>> GetPaginatedAsync(int pageNumber, int pageSize, string? search = null, string[]? includes = null);
    Task<List<Vehicle>> GetUpdatedSinceAsync(DateTime dateTime, string[]? includes = null, bool includeDeleted = false);
    Task<Vehicle> GetFirstAsync(List<OrderCriterion<Vehicle>>? orderCriteria = null, string[]? includes = null);
    Task<Vehicle> GetLastAsync(List<OrderCriterion<Vehicle>>? orderCriteria = null, string[]? includes = null);
    Task<Vehicle> GetNextAsync(Guid currentId, List<OrderCriterion<Vehicle>>? orderCriteria = null, string[]? includes = null);
    Task<Vehicle> GetPreviousAsync(Guid currentId, List<OrderCriterion<Vehicle>>? orderCriteria = null, string[]? includes = null);
    Task<Vehicle> AddAsync(Vehicle vehicle);
    Task<Vehicle> UpdateAsync(Vehicle vehicle);
    Task<Vehicle> SaveAsync(Vehicle vehicle);
    Task<bool> DeleteAsync(Vehicle vehicle);
    /// <summary>
    /// Bulk save reports through SaveManyResult instead of returning the vehicles.
    /// </summary>
    Task<SaveManyResult> SaveManyAsync(List<Vehicle> vehicles);
}
