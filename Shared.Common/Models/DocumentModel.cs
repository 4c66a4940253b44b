/*
 * Edit model for a document: header fields, references to type, status, series, customer,
 * supplier, carrier, locations and delivery address, and a synced collection of line models. The
 * constructor wraps the customer, makes sure the entity has a line list and binds that list to
 * DocumentLines. Changes bubble upward: an allocation edit re-raises DocumentLineAllocations on
 * its line, the document's item handler sees that and raises DocumentLines, and each step sets
 * IsChanged on its own model. Most foreign-key Ids have private setters, so they change only
 * through their navigation property setters.
 */
using System.Collections.ObjectModel;
using Shared.Common.Entities;

namespace Shared.Common.Models;

public class DocumentModel : BaseEntityModel<Document, DocumentModel>, IFactory<Document, DocumentModel>
{
    /// <summary>
    /// Built once in the constructor and replaced only by the Customer setter.
    /// </summary>
    private CustomerModel? _customer;
    /// <summary>
    /// Kept on the model only and never written into the entity.
    /// </summary>
    private bool _isLocked;

    public ObservableCollection<DocumentLineModel> DocumentLines { get; } = [];

    public DocumentModel() : this(new Document()) { }

    public DocumentModel(Document document) : base(document)
    {
        _customer = document.Customer != null ? new CustomerModel(document.Customer) : null;

        document.DocumentLines ??= [];
        // Line property changes and collection changes both re-raise DocumentLines, so the
        // document's IsChanged turns true when a line or one of its allocations is edited, added
        // or removed.
        SyncCollection(document.DocumentLines, DocumentLines, DocumentLineModel.New,
            (s, e) => OnPropertyChanged(nameof(DocumentLines)),
            (s, e) => OnPropertyChanged(nameof(DocumentLines)));
    }

    public static DocumentModel New(Document e) => new(e);

    public Guid? Id => _entity.Id;

    /// <summary>
    /// Read-only creation timestamp taken from the entity's base fields.
    /// </summary>
    public DateTime CreatedAt => _entity.CreatedAt;

    /// <summary>True while another terminal holds the document (lease); not saved with the document.</summary>
    public bool IsLocked
    {
        get => _isLocked;
        // Still goes through the base OnPropertyChanged override, so toggling the lock also sets
        // IsChanged.
        set => SetProperty(ref _isLocked, value);
    }

    public int Number
    {
        get => _entity.Number;
        set => SetProperty(_entity.Number, value, _entity, (u, n) => u.Number = n);
    }

    public string Barcode
    {
        get => _entity.Barcode;
        set => SetProperty(_entity.Barcode, value, _entity, (u, n) => u.Barcode = n);
    }

    public DateTime Date
    {
        get => _entity.Date;
        set => SetProperty(_entity.Date, value, _entity, (u, n) => u.Date = n);
    }

    public DateTime? DispatchDate
    {
        get => _entity.DispatchDate;
        set => SetProperty(_entity.DispatchDate, value, _entity, (u, n) => u.DispatchDate = n);
    }

    public string SupplierDocumentReference
    {
        get => _entity.SupplierDocumentReference;
        set => SetProperty(_entity.SupplierDocumentReference, value, _entity, (u, n) => u.SupplierDocumentReference = n);
    }

    public string CustomerDocumentReference
    {
        get => _entity.CustomerDocumentReference;
        set => SetProperty(_entity.CustomerDocumentReference, value, _entity, (u, n) => u.CustomerDocumentReference = n);
    }

    public Guid? DocumentTypeId
    {
        get => _entity.DocumentTypeId;
        // Private so the Id follows DocumentType; its own SetProperty raises PropertyChanged for
        // DocumentTypeId. DocumentStatusId, SeriesId, CustomerId, SupplierId and both location Ids
        // follow the same pattern.
        private set => SetProperty(_entity.DocumentTypeId, value, _entity, (u, n) => u.DocumentTypeId = n);
    }

    public Guid? DocumentStatusId
    {
        get => _entity.DocumentStatusId;
        private set => SetProperty(_entity.DocumentStatusId, value, _entity, (u, n) => u.DocumentStatusId = n);
    }

    public Guid? SeriesId
    {
        get => _entity.SeriesId;
        private set => SetProperty(_entity.SeriesId, value, _entity, (u, n) => u.SeriesId = n);
    }

    public Guid? CustomerId
    {
        get => _entity.CustomerId;
        private set => SetProperty(_entity.CustomerId, value, _entity, (u, n) => u.CustomerId = n);
    }

    public Guid? SupplierId
    {
        get => _entity.SupplierId;
        private set => SetProperty(_entity.SupplierId, value, _entity, (u, n) => u.SupplierId = n);
    }

    public Guid? OriginLocationId
    {
        get => _entity.OriginLocationId;
        private set => SetProperty(_entity.OriginLocationId, value, _entity, (u, n) => u.OriginLocationId = n);
    }

    public Guid? DestinationLocationId
    {
        get => _entity.DestinationLocationId;
        private set => SetProperty(_entity.DestinationLocationId, value, _entity, (u, n) => u.DestinationLocationId = n);
    }

    public DocumentType? DocumentType
    {
        get => _entity.DocumentType;
        set
        {
            SetProperty(_entity.DocumentType, value, _entity, (u, n) => u.DocumentType = n);
            // Runs after the navigation write, and null clears the Id; even when the first call
            // finds the objects equal and does nothing, the Id is still compared and written on
            // its own.
            DocumentTypeId = value?.Id;
        }
    }

    public DocumentStatus? DocumentStatus
    {
        get => _entity.DocumentStatus;
        set
        {
            SetProperty(_entity.DocumentStatus, value, _entity, (u, n) => u.DocumentStatus = n);
            DocumentStatusId = value?.Id;
        }
    }

    public Series? Series
    {
        get => _entity.Series;
        set
        {
            SetProperty(_entity.Series, value, _entity, (u, n) => u.Series = n);
            SeriesId = value?.Id;
        }
    }

    public CustomerModel? Customer
    {
        get => _customer;
        set
        {
            // Stored before the comparisons, so even a fresh wrapper of the same customer entity
            // replaces the cached one without an event.
            _customer = value;
            SetProperty(_entity.Customer, value?.GetEntity(), _entity, (u, n) => u.Customer = n);
            CustomerId = value?.Id;
        }
    }

    public CustomerAddress? DeliveryCustomerAddress
    {
        get => _entity.DeliveryCustomerAddress;
        set
        {
            // Unlike the pairs above, this Id is set directly under the caller's name, so its
            // change is reported as DeliveryCustomerAddress and no public Id property exists;
            // Carrier works the same way.
            SetProperty(_entity.DeliveryCustomerAddress, value, _entity, (u, n) => u.DeliveryCustomerAddress = n);
            SetProperty(_entity.DeliveryCustomerAddressId, value?.Id, _entity, (u, n) => u.DeliveryCustomerAddressId = n);
        }
    }

    public Supplier? Supplier
    {
        get => _entity.Supplier;
        set
        {
            SetProperty(_entity.Supplier, value, _entity, (u, n) => u.Supplier = n);
            SupplierId = value?.Id;
        }
    }

    public Carrier? Carrier
    {
        get => _entity.Carrier;
        set
        {
            SetProperty(_entity.Carrier, value, _entity, (u, n) => u.Carrier = n);
            SetProperty(_entity.CarrierId, value?.Id, _entity, (u, n) => u.CarrierId = n);
        }
    }

    public Location? OriginLocation
    {
        get => _entity.OriginLocation;
        set
        {
            SetProperty(_entity.OriginLocation, value, _entity, (u, n) => u.OriginLocation = n);
            OriginLocationId = value?.Id;
        }
    }

    public Location? DestinationLocation
    {
        get => _entity.DestinationLocation;
        set
        {
            SetProperty(_entity.DestinationLocation, value, _entity, (u, n) => u.DestinationLocation = n);
            DestinationLocationId = value?.Id;
        }
    }
}
