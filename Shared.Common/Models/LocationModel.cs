/*
 * Wraps a Location entity for editing, with flat fields read from and written back through the
 * base class's SetProperty. Child locations and terminals are exposed as observable collections
 * that the constructor hands, with the entity's lists, to SyncCollection. ParentId, TypeId and
 * CountryId have no setters, so they change only through the Parent, Type and Country setters,
 * which write the navigation value and its key together.
 */
using System.Collections.ObjectModel;
using Shared.Common.Entities;

namespace Shared.Common.Models;

public class LocationModel : BaseEntityModel<Location, LocationModel>, IFactory<Location, LocationModel>
{
    public LocationModel() : this(new Location())
    {
    }

    /// <summary>
    /// Field initializers run before the constructor body, so both collections exist, empty, when
    /// SyncCollection is called with them.
    /// </summary>
    public ObservableCollection<LocationModel> Children { get; } = [];
    public ObservableCollection<TerminalModel> Terminals { get; } = [];

    public LocationModel(Location location) : base(location)
    {
        // A null list on the entity is replaced with an empty one first, so SyncCollection always
        // receives a list, and the entity then holds that same list.
        location.Children ??= [];
        SyncCollection(location.Children, Children);
        location.Terminals ??= [];
        SyncCollection(location.Terminals, Terminals);
    }

    public static LocationModel New(Location e) => new(e);

    public Guid? Id => _entity.Id;

    public string Name
    {
        get => _entity.Name;
        set => SetProperty(_entity.Name, value, _entity, (u, n) => u.Name = n);
    }

    public string Code
    {
        get => _entity.Code;
        set => SetProperty(_entity.Code, value, _entity, (u, n) => u.Code = n);
    }

    /// <summary>
    /// Read-only mirrors of the foreign keys; assign the matching navigation property to change
    /// them.
    /// </summary>
    public Guid? ParentId => _entity.ParentId;
    public Guid? TypeId => _entity.TypeId;

    public bool Active
    {
        get => _entity.Active;
        set => SetProperty(_entity.Active, value, _entity, (u, n) => u.Active = n);
    }

    public bool CanReceiveEggs
    {
        get => _entity.CanReceiveEggs;
        set => SetProperty(_entity.CanReceiveEggs, value, _entity, (u, n) => u.CanReceiveEggs = n);
    }

    public bool CanStoreFinishedProducts
    {
        get => _entity.CanStoreFinishedProducts;
        set => SetProperty(_entity.CanStoreFinishedProducts, value, _entity,
            (u, n) => u.CanStoreFinishedProducts = n);
    }

    public bool CanSupplyProductionComponents
    {
        get => _entity.CanSupplyProductionComponents;
        set => SetProperty(_entity.CanSupplyProductionComponents, value, _entity,
            (u, n) => u.CanSupplyProductionComponents = n);
    }

    public string? EggProducerCode
    {
        get => _entity.EggProducerCode;
        set => SetProperty(_entity.EggProducerCode, value, _entity, (u, n) => u.EggProducerCode = n);
    }

    public string? PackingCentreCode
    {
        get => _entity.PackingCentreCode;
        set => SetProperty(_entity.PackingCentreCode, value, _entity, (u, n) => u.PackingCentreCode = n);
    }

    public string? Address
    {
        get => _entity.Address;
        set => SetProperty(_entity.Address, value, _entity, (u, n) => u.Address = n);
    }

    public string? City
    {
        get => _entity.City;
        set => SetProperty(_entity.City, value, _entity, (u, n) => u.City = n);
    }

    public string? PostalCode
    {
        get => _entity.PostalCode;
        set => SetProperty(_entity.PostalCode, value, _entity, (u, n) => u.PostalCode = n);
    }

    public Guid? CountryId => _entity.CountryId;

    public bool IsVirtual
    {
        get => _entity.IsVirtual;
        set => SetProperty(_entity.IsVirtual, value, _entity, (u, n) => u.IsVirtual = n);
    }

    public string? Gln
    {
        get => _entity.Gln;
        set => SetProperty(_entity.Gln, value, _entity, (u, n) => u.Gln = n);
    }

    public Location? Parent
    {
        get => _entity.Parent;
        set
        {
            SetProperty(_entity.Parent, value, _entity, (u, n) => u.Parent = n);
            // Follows the navigation update. For example, setting Parent to null stores null in
            // both Parent and ParentId, so no stale key remains.
            SetProperty(_entity.ParentId, value?.Id, _entity, (u, n) => u.ParentId = n);
        }
    }

    public LocationType? Type
    {
        get => _entity.Type;
        set
        {
            SetProperty(_entity.Type, value, _entity, (u, n) => u.Type = n);
            // Keeps TypeId in step with Type. A type whose Id is null also leaves TypeId null.
            SetProperty(_entity.TypeId, value?.Id, _entity, (u, n) => u.TypeId = n);
        }
    }

    public Country? Country
    {
        get => _entity.Country;
        set
        {
            SetProperty(_entity.Country, value, _entity, (u, n) => u.Country = n);
            // Same pairing for the country. Both writes go through SetProperty, one call each for
            // Country and CountryId.
            SetProperty(_entity.CountryId, value?.Id, _entity, (u, n) => u.CountryId = n);
        }
    }
}
