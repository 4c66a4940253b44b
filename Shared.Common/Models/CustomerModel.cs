/*
 * Edit model for a customer: Code and Name write through to the entity and raise change events,
 * while Id and the address list pass through read-only.
 */
using Shared.Common.Entities;

namespace Shared.Common.Models;

public class CustomerModel : BaseEntityModel<Customer, CustomerModel>, IFactory<Customer, CustomerModel>
{
    public CustomerModel() : this(new Customer()) { }

    public CustomerModel(Customer customer) : base(customer) { }

    public static CustomerModel New(Customer e) => new(e);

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

    /// <summary>
    /// A plain List, so adding or removing addresses raises no PropertyChanged here and leaves
    /// IsChanged untouched.
    /// </summary>
    public List<CustomerAddress> CustomerAddresses => _entity.CustomerAddresses;
}
