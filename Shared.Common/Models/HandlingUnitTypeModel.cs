/*
 * Wraps a HandlingUnitType entity for editing. Id is read-only, and Code, Name and Active read
 * from the wrapped entity and write back through the base class's SetProperty, each with a lambda
 * that assigns that field on the entity.
 */
using Shared.Common.Entities;

namespace Shared.Common.Models;

public class HandlingUnitTypeModel : BaseEntityModel<HandlingUnitType, HandlingUnitTypeModel>,
    IFactory<HandlingUnitType, HandlingUnitTypeModel>
{
    /// <summary>
    /// A new model starts from a fresh, unsaved entity rather than null.
    /// </summary>
    public HandlingUnitTypeModel() : this(new HandlingUnitType())
    {
    }

    public HandlingUnitTypeModel(HandlingUnitType handlingUnitType) : base(handlingUnitType)
    {
    }

    public static HandlingUnitTypeModel New(HandlingUnitType e) => new(e);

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

    public bool Active
    {
        get => _entity.Active;
        set => SetProperty(_entity.Active, value, _entity, (u, n) => u.Active = n);
    }
}
