/*
 * Edit model for a document line: number, type, origin document links, quantities, product,
 * packaging, unit and BOM, plus a synced collection of allocation models. The constructor makes
 * sure the entity has an allocation list and binds it to DocumentLineAllocations, so adding or
 * removing allocation models updates the entity list. Any allocation property change or collection
 * change re-raises PropertyChanged for DocumentLineAllocations, which marks this line changed.
 * This model does not call RecalculateQuantity when allocations change; the line quantity follows
 * them only when that method is run.
 */
using System.Collections.ObjectModel;
using Shared.Common.Entities;
using Shared.Common.Enums;

namespace Shared.Common.Models;

public class DocumentLineModel : BaseEntityModel<DocumentLine, DocumentLineModel>, IFactory<DocumentLine, DocumentLineModel>
{
    private ProductModel? _product;

    /// <summary>
    /// Mirror of the entity's allocation list; edit this collection, not the entity list, because
    /// only changes on this side are copied across.
    /// </summary>
    public ObservableCollection<DocumentLineAllocationModel> DocumentLineAllocations { get; } = [];

    public DocumentLineModel() : this(new DocumentLine()) { }

    public DocumentLineModel(DocumentLine documentLine) : base(documentLine)
    {
        _product = documentLine.Product != null ? new ProductModel(documentLine.Product) : null;

        // Gives SyncCollection a list stored on the entity, so allocations added through the
        // models end up on the line entity itself and not in a detached list.
        documentLine.DocumentLineAllocations ??= [];
        SyncCollection(documentLine.DocumentLineAllocations, DocumentLineAllocations, DocumentLineAllocationModel.New,
            (s, e) => OnPropertyChanged(nameof(DocumentLineAllocations)),
            (s, e) => OnPropertyChanged(nameof(DocumentLineAllocations)));
    }

    public static DocumentLineModel New(DocumentLine e) => new(e);

    public Guid? Id => _entity.Id;

    public Guid? DocumentId => _entity.DocumentId;

    public int LineNumber
    {
        get => _entity.LineNumber;
        set => SetProperty(_entity.LineNumber, value, _entity, (u, n) => u.LineNumber = n);
    }

    public DocumentLineType DocumentLineType
    {
        get => _entity.DocumentLineType;
        set => SetProperty(_entity.DocumentLineType, value, _entity, (u, n) => u.DocumentLineType = n);
    }

    public Guid? OriginDocumentId
    {
        get => _entity.OriginDocumentId;
        set => SetProperty(_entity.OriginDocumentId, value, _entity, (u, n) => u.OriginDocumentId = n);
    }

    public Guid? OriginDocumentLineId
    {
        get => _entity.OriginDocumentLineId;
        set => SetProperty(_entity.OriginDocumentLineId, value, _entity, (u, n) => u.OriginDocumentLineId = n);
    }

    /// <summary>
    /// Read-only here; it changes only through the Product setter, which raises PropertyChanged
    /// under this name.
    /// </summary>
    public Guid? ProductId => _entity.ProductId;

    public decimal Quantity
    {
        get => _entity.Quantity;
        set => SetProperty(_entity.Quantity, value, _entity, (u, n) => u.Quantity = n);
    }

    public decimal OrderedQuantity
    {
        get => _entity.OrderedQuantity;
        set => SetProperty(_entity.OrderedQuantity, value, _entity, (u, n) => u.OrderedQuantity = n);
    }

    public ProductModel? Product
    {
        get => _product;
        set
        {
            // Stored before the equality checks, so swapping in a new wrapper of the same product
            // entity raises nothing.
            _product = value;
            SetProperty(_entity.Product, value?.GetEntity(), _entity, (u, n) => u.Product = n);
            SetProperty(_entity.ProductId, value?.Id, _entity, (u, n) => u.ProductId = n, nameof(ProductId));
        }
    }

    public ProductPackaging? ProductPackaging
    {
        get => _entity.ProductPackaging;
        set
        {
            SetProperty(_entity.ProductPackaging, value, _entity, (u, n) => u.ProductPackaging = n);
            SetProperty(_entity.ProductPackagingId, value?.Id, _entity, (u, n) => u.ProductPackagingId = n);
        }
    }

    public UOM? UOM
    {
        get => _entity.UOM;
        set
        {
            SetProperty(_entity.UOM, value, _entity, (u, n) => u.UOM = n);
            SetProperty(_entity.UOMId, value?.Id, _entity, (u, n) => u.UOMId = n);
        }
    }

    public BOM? BOM
    {
        get => _entity.BOM;
        set
        {
            SetProperty(_entity.BOM, value, _entity, (u, n) => u.BOM = n);
            SetProperty(_entity.BOMId, value?.Id, _entity, (u, n) => u.BOMId = n);
        }
    }

    /// <summary>
    /// A quantidade da linha passa a ser a soma das quantidades das suas alocações.
    /// </summary>
    public void RecalculateQuantity()
    {
        // Sums the current allocation models: allocations of 10 and 2.5 give 12.5, and no
        // allocations give 0. The Quantity setter writes and raises an event only when the sum
        // differs from the stored value.
        Quantity = DocumentLineAllocations.Sum(dla => dla.Quantity);
    }
}
