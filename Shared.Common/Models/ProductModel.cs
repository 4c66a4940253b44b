/*
 * Wraps a Product entity as an observable model: scalar properties read straight from the entity
 * and write back through SetProperty, and each navigation setter also updates its matching Id. The
 * constructor makes sure each child collection on the entity is non-null, mirrors it into an
 * observable collection through the base class's SyncCollection, and then builds three lists of
 * units. The lists hold the product's base UOM plus each ProductUom's UOM, with the purchase and
 * sales lists filtered by the UseInPurchase and UseInSales flags. They stay current through a
 * CollectionChanged handler on ProductUoms, a PropertyChanged handler on each observed
 * ProductUomModel, and the UOM setter.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using Shared.Common.Entities;
using Shared.Common.Enums;


namespace Shared.Common.Models;

public class ProductModel : BaseEntityModel<Product, ProductModel>, IFactory<Product, ProductModel>
{
    /// <summary>
    /// Creates a fresh Product so the model can start empty; all initialisation happens in the
    /// entity constructor below.
    /// </summary>
    public ProductModel() : this(new Product()) { }

    /// <summary>
    /// Backing lists for the three read-only views. Only this class changes them, so their contents
    /// always come from the rules in the constructor, the handlers and the UOM setter.
    /// </summary>
    private readonly ObservableCollection<UOM> _availableUoms = [];
    private readonly ObservableCollection<UOM> _availablePurchaseUoms = [];
    private readonly ObservableCollection<UOM> _availableSalesUoms = [];
    /// <summary>
    /// Records every ProductUomModel whose PropertyChanged is subscribed. A Reset from
    /// ObservableCollection.Clear carries no OldItems, so this list is the only way to unsubscribe
    /// those items.
    /// </summary>
    private readonly List<ProductUomModel> _observedProductUoms = [];

    public ObservableCollection<BOMModel> BOMs { get; } = [];
    public ObservableCollection<ProductSupplierModel> ProductSuppliers { get; } = [];
    public ObservableCollection<ProductUomModel> ProductUoms { get; } = [];
    public ObservableCollection<ProductHandlingUnitTypeMappingModel> ProductHandlingUnitTypeMappings { get; } = [];
    public ObservableCollection<PackSpecProductModel> PackSpecProducts { get; } = [];
    public ObservableCollection<ProductPackagingModel> ProductPackagings { get; } = [];

    public ProductModel(Product product) : base(product)
    {
        // Null entity collections are replaced with empty ones before syncing, so the entity and
        // the observable copies both have something to share.
        product.BOMs ??= [];
        SyncCollection(product.BOMs, BOMs);

        product.ProductSuppliers ??= [];
        SyncCollection(product.ProductSuppliers, ProductSuppliers);

        product.ProductUoms ??= [];
        SyncCollection(product.ProductUoms, ProductUoms);

        product.ProductHandlingUnitTypeMappings ??= [];
        SyncCollection(product.ProductHandlingUnitTypeMappings, ProductHandlingUnitTypeMappings);

        product.ProductPackagings ??= [];
        SyncCollection(product.ProductPackagings, ProductPackagings);

        product.PackSpecProducts ??= [];
        SyncCollection(product.PackSpecProducts, PackSpecProducts);

        // The wrappers give live, read-only views: consumers see every change made to the private
        // lists but cannot change them.
        AvailableUoms = new ReadOnlyObservableCollection<UOM>(_availableUoms);
        AvailablePurchaseUoms = new ReadOnlyObservableCollection<UOM>(_availablePurchaseUoms);
        AvailableSalesUoms = new ReadOnlyObservableCollection<UOM>(_availableSalesUoms);

        // The base UOM goes in first so it leads each list. Example: base kg plus a box unit with
        // only UseInPurchase set gives [kg, box], [kg, box] and [kg].
        if (product.UOM != null)
        {
            _availableUoms.Add(product.UOM);
            _availablePurchaseUoms.Add(product.UOM);
            _availableSalesUoms.Add(product.UOM);
        }

        // Units already on the entity get the same subscription and list bookkeeping as the Add
        // case of the handler below.
        foreach (var pu in ProductUoms)
        {
            pu.PropertyChanged += ProductUom_PropertyChanged;
            _observedProductUoms.Add(pu);
            _availableUoms.Add(pu.UOM);
            if (pu.UseInPurchase) _availablePurchaseUoms.Add(pu.UOM);
            if (pu.UseInSales) _availableSalesUoms.Add(pu.UOM);
        }

        // Keeps the unit lists and subscriptions in step with ProductUoms. Move is not handled, so
        // reordering ProductUoms leaves the lists as they are.
        ProductUoms.CollectionChanged += (s, e) =>
        {
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    if (e.NewItems != null)
                        foreach (ProductUomModel pu in e.NewItems)
                        {
                            pu.PropertyChanged += ProductUom_PropertyChanged;
                            _observedProductUoms.Add(pu);
                            _availableUoms.Add(pu.UOM);
                            if (pu.UseInPurchase) _availablePurchaseUoms.Add(pu.UOM);
                            if (pu.UseInSales) _availableSalesUoms.Add(pu.UOM);
                        }
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                    // The purchase and sales removals test the current flags. Membership matches
                    // them because ProductUom_PropertyChanged keeps the lists in line with every
                    // flag change. ObservableCollection.Remove drops only the first equal entry.
                    if (e.OldItems != null)
                        foreach (ProductUomModel pu in e.OldItems)
                        {
                            pu.PropertyChanged -= ProductUom_PropertyChanged;
                            _observedProductUoms.Remove(pu);
                            _availableUoms.Remove(pu.UOM);
                            if (pu.UseInPurchase) _availablePurchaseUoms.Remove(pu.UOM);
                            if (pu.UseInSales) _availableSalesUoms.Remove(pu.UOM);
                        }
                    // A Replace first removes the old items as above, then jumps to the Add case
                    // to wire up and list the new ones.
                    if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Replace)
                        goto case System.Collections.Specialized.NotifyCollectionChangedAction.Add;
                    break;
                // Clear raises Reset with no item lists. Every recorded item is therefore
                // unsubscribed, and the lists are rebuilt with only the base UOM, since the
                // cleared ProductUoms is empty.
                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    foreach (var pu in _observedProductUoms)
                        pu.PropertyChanged -= ProductUom_PropertyChanged;
                    _observedProductUoms.Clear();
                    _availableUoms.Clear();
                    _availablePurchaseUoms.Clear();
                    _availableSalesUoms.Clear();
                    if (product.UOM != null)
                    {
                        _availableUoms.Add(product.UOM);
                        _availablePurchaseUoms.Add(product.UOM);
                        _availableSalesUoms.Add(product.UOM);
                    }
                    break;
            }
        };
    }

    /// <summary>
    /// Moves a unit into or out of the purchase or sales list when its flag is toggled. Example:
    /// turning UseInSales on for box turns the sales list [kg] into [kg, box].
    /// </summary>
    private void ProductUom_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Senders of any other type are ignored.
        if (sender is not ProductUomModel pu) return;

        if (e.PropertyName == nameof(ProductUomModel.UseInPurchase))
        {
            if (pu.UseInPurchase) _availablePurchaseUoms.Add(pu.UOM);
            else _availablePurchaseUoms.Remove(pu.UOM);
        }
        if (e.PropertyName == nameof(ProductUomModel.UseInSales))
        {
            if (pu.UseInSales) _availableSalesUoms.Add(pu.UOM);
            else _availableSalesUoms.Remove(pu.UOM);
        }
    }

    /// <summary>
    /// Factory method required by IFactory, so generic code can build a model from an entity.
    /// </summary>
    public static ProductModel New(Product e) => new(e);

    public Guid? Id => _entity.Id;

    public string Reference
    {
        get => _entity.Reference;
        // The lambda writes the new value into the wrapped entity. The model keeps no copy of its
        // own, so getters and entity never disagree.
        set => SetProperty(_entity.Reference, value, _entity, (u, n) => u.Reference = n);
    }
    public string Name
    {
        get => _entity.Name;
        set => SetProperty(_entity.Name, value, _entity, (u, n) => u.Name = n);
    }
    public string GTIN
    {
        get => _entity.GTIN;
        set => SetProperty(_entity.GTIN, value, _entity, (u, n) => u.GTIN = n);
    }

    public int ExpirationDays
    {
        get => _entity.ExpirationDays;
        set => SetProperty(_entity.ExpirationDays, value, _entity, (u, n) => u.ExpirationDays = n);
    }

    public string Barcode
    {
        get => _entity.Barcode;
        set => SetProperty(_entity.Barcode, value, _entity, (u, n) => u.Barcode = n);
    }

   
    /// <summary>
    /// Id properties have private setters. They change only through the matching navigation setters
    /// below, which keeps each Id tied to its object.
    /// </summary>
    public Guid? ProductTypeId
    {
        get => _entity.ProductTypeId;
        private set => SetProperty(_entity.ProductTypeId, value, _entity, (u, n) => u.ProductTypeId = n);
    }
    public Guid? UOMId
    {
        get => _entity.UOMId;
        private set => SetProperty(_entity.UOMId, value, _entity, (u, n) => u.UOMId = n);
    }
    public Guid? EggGradeId
    {
        get => _entity.EggGradeId;
        private set => SetProperty(_entity.EggGradeId, value, _entity, (u, n) => u.EggGradeId = n);
    }
    public Guid? EggProductionSystemId
    {
        get => _entity.EggProductionSystemId;
        private set => SetProperty(_entity.EggProductionSystemId, value, _entity, (u, n) => u.EggProductionSystemId = n);
    }
    public Guid? EggSizeId
    {
        get => _entity.EggSizeId;
        private set => SetProperty(_entity.EggSizeId, value, _entity, (u, n) => u.EggSizeId = n);
    }
    public Guid? EggDefectId
    {
        get => _entity.EggDefectId;
        private set => SetProperty(_entity.EggDefectId, value, _entity, (u, n) => u.EggDefectId = n);
    }
    public Guid? StockTrackingTypeId
    {
        get => _entity.StockTrackingTypeId;
        private set => SetProperty(_entity.StockTrackingTypeId, value, _entity, (u, n) => u.StockTrackingTypeId = n);
    }
    public Guid? ActivityStatusId
    {
        get => _entity.ActivityStatusId;
        private set => SetProperty(_entity.ActivityStatusId, value, _entity, (u, n) => u.ActivityStatusId = n);
    }

    public bool HasQualityControl
    {
        get => _entity.HasQualityControl;
        set => SetProperty(_entity.HasQualityControl, value, _entity, (u, n) => u.HasQualityControl = n);
    }

    public bool CanBePurchased
    {
        get => _entity.CanBePurchased;
        set => SetProperty(_entity.CanBePurchased, value, _entity, (u, n) => u.CanBePurchased = n);
    }

    public bool CanBeSold
    {
        get => _entity.CanBeSold;
        set => SetProperty(_entity.CanBeSold, value, _entity, (u, n) => u.CanBeSold = n);
    }

    public Guid? DefaultPurchaseUOMId
    {
        get => _entity.DefaultPurchaseUOMId;
        private set => SetProperty(_entity.DefaultPurchaseUOMId, value, _entity, (u, n) => u.DefaultPurchaseUOMId = n);
    }

    public Guid? DefaultSalesUOMId
    {
        get => _entity.DefaultSalesUOMId;
        private set => SetProperty(_entity.DefaultSalesUOMId, value, _entity, (u, n) => u.DefaultSalesUOMId = n);
    }

    public string AltReference
    {
        get => _entity.AltReference;
        set => SetProperty(_entity.AltReference, value, _entity, (u, n) => u.AltReference = n);
    }

    public PropertyRequirement EggProductionSystemRequirement
    {
        get => _entity.EggProductionSystemRequirement;
        set => SetProperty(_entity.EggProductionSystemRequirement, value, _entity, (u, n) => u.EggProductionSystemRequirement = n);
    }

    public PropertyRequirement EggProducerCodeRequirement
    {
        get => _entity.EggProducerCodeRequirement;
        set => SetProperty(_entity.EggProducerCodeRequirement, value, _entity, (u, n) => u.EggProducerCodeRequirement = n);
    }

    public PropertyRequirement LayDateRequirement
    {
        get => _entity.LayDateRequirement;
        set => SetProperty(_entity.LayDateRequirement, value, _entity, (u, n) => u.LayDateRequirement = n);
    }

    public PropertyRequirement ProductionDateRequirement
    {
        get => _entity.ProductionDateRequirement;
        set => SetProperty(_entity.ProductionDateRequirement, value, _entity, (u, n) => u.ProductionDateRequirement = n);
    }

    public PropertyRequirement BestBeforeDateRequirement
    {
        get => _entity.BestBeforeDateRequirement;
        set => SetProperty(_entity.BestBeforeDateRequirement, value, _entity, (u, n) => u.BestBeforeDateRequirement = n);
    }

    public ProductType ProductType
    {
        get => _entity.ProductType;
        set
        {
            SetProperty(_entity.ProductType, value, _entity, (u, n) => u.ProductType = n);
            // The Id follows the assigned object, and assigning null clears it.
            ProductTypeId = value?.Id;
        }
    }

    public UOM UOM
    {
        get => _entity.UOM;
        set
        {
            // The previous unit is captured before SetProperty replaces it on the entity, because
            // the list cleanup below needs it.
            var oldUom = _entity.UOM;
            // The list bookkeeping runs only when SetProperty reports that the value actually
            // changed.
            if (SetProperty(_entity.UOM, value, _entity, (u, n) => u.UOM = n))
            {
                UOMId = value?.Id;
                
                // The old base unit is removed from the lists only if no ProductUom still uses it.
                // Otherwise it stays as that ProductUom's entry.
                if (oldUom != null && !ProductUoms.Any(pu => pu.UOM == oldUom))
                {
                    _availableUoms.Remove(oldUom);
                    _availablePurchaseUoms.Remove(oldUom);
                    _availableSalesUoms.Remove(oldUom);
                }

                if (value != null)
                {
                    // The new base unit is inserted at index 0 so it leads each list, unless a
                    // ProductUom already placed it there. Example: changing kg to g with
                    // ProductUoms [box] turns [kg, box] into [g, box].
                    if (!_availableUoms.Contains(value)) _availableUoms.Insert(0, value);
                    if (!_availablePurchaseUoms.Contains(value)) _availablePurchaseUoms.Insert(0, value);
                    if (!_availableSalesUoms.Contains(value)) _availableSalesUoms.Insert(0, value);
                }
            }
        }
    }

    public EggGrade EggGrade
    {
        get => _entity.EggGrade;
        set
        {
            SetProperty(_entity.EggGrade, value, _entity, (u, n) => u.EggGrade = n);
            // As with ProductType, the Id is taken from the assigned grade, or cleared on null.
            EggGradeId = value?.Id;
        }
    }

    public EggProductionSystem EggProductionSystem
    {
        get => _entity.EggProductionSystem;
        set
        {
            SetProperty(_entity.EggProductionSystem, value, _entity, (u, n) => u.EggProductionSystem = n);
            EggProductionSystemId = value?.Id;
        }
    }

    public EggSize EggSize
    {
        get => _entity.EggSize;
        set
        {
            SetProperty(_entity.EggSize, value, _entity, (u, n) => u.EggSize = n);
            EggSizeId = value?.Id;
        }
    }

    public EggDefect EggDefect
    {
        get => _entity.EggDefect;
        set
        {
            SetProperty(_entity.EggDefect, value, _entity, (u, n) => u.EggDefect = n);
            EggDefectId = value?.Id;
        }
    }

    public ActivityStatus ActivityStatus
    {
        get => _entity.ActivityStatus;
        set
        {
            SetProperty(_entity.ActivityStatus, value, _entity, (u, n) => u.ActivityStatus = n);
            ActivityStatusId = value?.Id;
        }
    }

    public StockTrackingType StockTrackingType
    {
        get => _entity.StockTrackingType;
        set
        {
            SetProperty(_entity.StockTrackingType, value, _entity, (u, n) => u.StockTrackingType = n);
            StockTrackingTypeId = value?.Id;
        }
    }

    /// <summary>
    /// Default purchase and sales units follow the same object-plus-Id pattern. Nothing here checks
    /// that they appear in AvailablePurchaseUoms or AvailableSalesUoms.
    /// </summary>
    public UOM DefaultPurchaseUOM { get => _entity.DefaultPurchaseUOM; set { SetProperty(_entity.DefaultPurchaseUOM, value, _entity, (u, n) => u.DefaultPurchaseUOM = n); DefaultPurchaseUOMId = value?.Id; } }
    public UOM DefaultSalesUOM { get => _entity.DefaultSalesUOM; set { SetProperty(_entity.DefaultSalesUOM, value, _entity, (u, n) => u.DefaultSalesUOM = n); DefaultSalesUOMId = value?.Id; } }
    /// <summary>
    /// A plain auto-property: the value is not stored on the entity and setting it raises no change
    /// notification.
    /// </summary>
    public decimal CurrentStock { get; set; }

    /// <summary>
    /// Assigned once in the constructor; these are views over the private unit lists.
    /// </summary>
    public ReadOnlyObservableCollection<UOM> AvailableUoms { get; }
    public ReadOnlyObservableCollection<UOM> AvailablePurchaseUoms { get; }
    public ReadOnlyObservableCollection<UOM> AvailableSalesUoms { get; }
}
