/*
 * Declares storage and browsing of users: lookup by id, username or PIN code, a PIN existence
 * check, changed-since and full listing, paged search, ordered navigation, and add, update, save
 * and delete.
 */
using Shared.Common;
using Shared.Common.Entities;
using Shared.Common.ValueObjects;

namespace Shared.Interfaces;

public interface IUserService
{
    Task<User> FindByIdAsync(Guid userId, string[]? includes = null);
    Task<User> FindByUsernameAsync(string username, string[]? includes = null);
    Task<User> FindByPinCodeAsync(string pinCode, string[]? includes = null);
    /// <summary>
    /// Takes a nullable userId next to the PIN, so the check can be made with or without a specific
    /// user.
    /// </summary>
    Task<bool> PinCodeExistsAsync(string pinCode, Guid? userId);
    Task<List<User>> GetUpdatedSinceAsync(DateTime dateTime, string[]? includes = null, bool includeDeleted = false);
    Task<List<User>> GetAllAsync(string[]? includes = null, bool includeDeleted = false);
    Task<PaginatedResult<User>> GetPaginatedAsync(int pageNumber, int pageSize, string? search = null, string[]? includes = null);
    Task<User> GetFirstAsync(List<OrderCriterion<User>>? orderCriteria = null, string[]? includes = null);
    Task<User> GetLastAsync(List<OrderCriterion<User>>? orderCriteria = null, string[]? includes = null);
    Task<User> GetNextAsync(Guid currentId, List<OrderCriterion<User>>? orderCriteria = null, string[]? includes = null);
    Task<User> GetPreviousAsync(Guid currentId, List<OrderCriterion<User>>? orderCriteria = null, string[]? includes = null);
    Task<User> AddAsync(User user);
    Task<User> UpdateAsync(User user);
    Task<User> SaveAsync(User user);
    Task<bool> DeleteAsync(User user);
}
