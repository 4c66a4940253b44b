/*
 * Declares the asynchronous contract for employees: lookups by Guid or code, full and change-based
 * lists, paged search, ordered navigation, and writes. Writes are offered as separate add and
 * update, a combined save, and a batch save. The batch save reports its outcome as a
 * SaveManyResult rather than returning the saved employees.
 */
using Shared.Common;
using Shared.Common.Entities;
using System.Collections.Generic;
using System;
using System.Threading.Tasks;
using Shared.Common.ValueObjects;

namespace Shared.Interfaces;
public interface IEmployeeService {
    Task<Employee> FindByIdAsync(Guid id, string[]? includes = null);
    Task<Employee> FindByCodeAsync(string code, string[]? includes = null);
    Task<List<Employee>> GetUpdatedSinceAsync(DateTime dateTime, string[]? includes = null, bool includeDeleted = false);
    Task<List<Employee>> GetAllAsync(string[]? includes = null, bool includeDeleted = false);
    Task<PaginatedResult<Employee>> GetPaginatedAsync(int pageNumber, int pageSize, string? search = null, string[]? includes = null);
    Task<Employee?> GetFirstAsync(List<OrderCriterion<Employee>>? orderCriteria = null, string[]? includes = null);
    Task<Employee?> GetLastAsync(List<OrderCriterion<Employee>>? orderCriteria = null, string[]? includes = null);
    /// <summary>
    /// Navigation is relative to currentId under the given order criteria. The nullable result
    /// allows for a record with no neighbour.
    /// </summary>
    Task<Employee?> GetNextAsync(Guid currentId, List<OrderCriterion<Employee>>? orderCriteria = null, string[]? includes = null);
    Task<Employee?> GetPreviousAsync(Guid currentId, List<OrderCriterion<Employee>>? orderCriteria = null, string[]? includes = null);

    Task<Employee> AddAsync(Employee employee);
    Task<Employee> UpdateAsync(Employee employee);
    Task<Employee> SaveAsync(Employee employee);
    Task<SaveManyResult> SaveManyAsync(List<Employee> employees);

    Task<bool> DeleteAsync(Employee employee);
}
