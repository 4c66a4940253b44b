/*
 * Wraps an Employee entity so that getters read straight from the base class's _entity and setters
 * pass old value, new value, entity and an assigning lambda to SetProperty. UserId has a private
 * setter, so outside this class it changes only by assigning User.
 */
using Shared.Common.Entities;

namespace Shared.Common.Models;

public class EmployeeModel : BaseEntityModel<Employee, EmployeeModel>, IFactory<Employee, EmployeeModel>
{
    public EmployeeModel() : this(new Employee())
    {
    }

    public EmployeeModel(Employee employee) : base(employee)
    {
    }

    public static EmployeeModel New(Employee e) => new(e);

    public Guid? Id => _entity.Id;

    public string Code
    {
        get => _entity.Code;
        set => SetProperty(_entity.Code, value, _entity, (u, n) => u.Code = n);
    }

    public string Name
    {
        get => _entity.Name;
        set => SetProperty(_entity.Name, value, _entity, (u, n) => u.Name = n);
    }

    public string? WorkEmail
    {
        get => _entity.WorkEmail;
        set => SetProperty(_entity.WorkEmail, value, _entity, (u, n) => u.WorkEmail = n);
    }

    public bool IsActive
    {
        get => _entity.IsActive;
        set => SetProperty(_entity.IsActive, value, _entity, (u, n) => u.IsActive = n);
    }

    public Guid? UserId
    {
        get => _entity.UserId;
        // The only caller is the User setter, which keeps this key matched to the navigation
        // property.
        private set => SetProperty(_entity.UserId, value, _entity, (u, n) => u.UserId = n);
    }

    public User? User
    {
        get => _entity.User;
        set
        {
            SetProperty(_entity.User, value, _entity, (u, n) => u.User = n);
            // Runs after the navigation is stored. Assigning null, or a user whose Id is null,
            // sets UserId to null.
            UserId = value?.Id;
        }
    }
}
