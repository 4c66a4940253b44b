/*
 * Edits one document line in a dialog and hands the edited entity back through RequestClose. The
 * constructor wraps the line in a DocumentLineModel. A new line, with number 0 and no product,
 * becomes an item line numbered after the document's highest. The line's UOM and each allocation's
 * pallet are then swapped for the matching instances from the product and the given handling
 * units, so bound selections find them. Commands change product, packaging and allocations.
 * Confirm validates, recalculates when allocations exist and returns the entity. In view mode
 * every edit command is disabled and only Cancel stays active.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Shared.Client.Wpf.TerminalDialogs;
using Shared.Common.Entities;
using Shared.Common.Enums;
using Shared.Common.Filters;
using Shared.Common.Models;
using Shared.DI.Infrastructure;
using Shared.Ui.Enums;
using Shared.Ui.Interfaces;
using System.Collections.ObjectModel;

namespace Shared.Client.Wpf.ViewModels;

/// <summary>
/// Edits one line of a document: its product, unit and quantities, and the line's allocations with their pallets
/// (taken from the document's pallets). Returns the edited line; a closed document is only shown.
/// </summary>
public partial class DocumentLineDetailViewModel : ObservableObject
{
    /// <summary>
    /// The product search loads these related objects with the product, so the new ProductModel has
    /// its UOMs and packagings for the pickers.
    /// </summary>
    private static readonly string[] ProductIncludes = ["UOM", "ProductUoms", "ProductUoms.UOM", "ProductPackagings", "ProductType", "StockTrackingType"];

    private readonly IMessageDialogService _messageDialogService;
    private readonly Document _document;

    /// <summary>
    /// Confirm raises it with true and the edited entity, Cancel with false and null.
    /// </summary>
    public event Action<bool, DocumentLine?>? RequestClose;

    public DocumentLineModel DocumentLineModel { get; }

    public ObservableCollection<HandlingUnit> HandlingUnits { get; } = [];

    public bool IsViewMode { get; }

    public bool IsEditable => !IsViewMode;

    public string Title => $"Linha {DocumentLineModel.LineNumber} - {_document.Barcode}";

    /// <summary>
    /// The getter returns the instance from the product's own packaging list, matched by Id, so a
    /// combo box bound to that list shows it as selected.
    /// </summary>
    public ProductPackagingModel? SelectedProductPackaging
    {
        get => DocumentLineModel.Product?.ProductPackagings.FirstOrDefault(pp => pp.Id == DocumentLineModel.ProductPackaging?.Id);
        set
        {
            // The chosen packaging is copied to every allocation, so allocations always carry the
            // line's packaging.
            DocumentLineModel.ProductPackaging = value?.GetEntity();
            foreach (var allocation in DocumentLineModel.DocumentLineAllocations)
            {
                allocation.ProductPackaging = DocumentLineModel.ProductPackaging;
            }
            OnPropertyChanged();
        }
    }

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(RemoveAllocationCommand))]
    private DocumentLineAllocationModel? selectedAllocation;

    public DocumentLineDetailViewModel(Document document, DocumentLine documentLine, List<HandlingUnit>? handlingUnits, bool isViewMode)
    {
        _messageDialogService = ServiceLocator.GetRequiredService<IMessageDialogService>();

        _document = document;
        IsViewMode = isViewMode;

        foreach (var handlingUnit in handlingUnits ?? [])
        {
            HandlingUnits.Add(handlingUnit);
        }

        bool isNewLine = documentLine.LineNumber == 0 && documentLine.Product == null;

        DocumentLineModel = new DocumentLineModel(documentLine);

        if (isNewLine)
        {
            DocumentLineModel.DocumentLineType = DocumentLineType.Item;
            DocumentLineModel.LineNumber = (document.DocumentLines ?? []).Select(dl => dl.LineNumber).DefaultIfEmpty(0).Max() + 1;
        }

        LinkUom();

        foreach (var allocation in DocumentLineModel.DocumentLineAllocations)
        {
            LinkHandlingUnit(allocation);
        }
    }

    /// <summary>
    /// The line's UOM is replaced by the product's instance with the same Id. If none matches, the
    /// line keeps its own UOM.
    /// </summary>
    private void LinkUom()
    {
        var uom = DocumentLineModel.Product?.AvailableUoms.FirstOrDefault(u => u.Id == DocumentLineModel.UOM?.Id);
        if (uom != null)
        {
            DocumentLineModel.UOM = uom;
        }
    }

    private void LinkHandlingUnit(DocumentLineAllocationModel allocation)
    {
        var current = allocation.DestinationHandlingUnit;
        if (current == null)
        {
            return;
        }

        // A saved pallet is matched by Id. A pallet without an Id is matched by identifier among
        // the units that also have no Id. An allocation with no match keeps its own object.
        var handlingUnit = current.Id.HasValue
            ? HandlingUnits.FirstOrDefault(hu => hu.Id == current.Id)
            : HandlingUnits.FirstOrDefault(hu => !hu.Id.HasValue && hu.HandlingUnitIdentifier == current.HandlingUnitIdentifier);

        if (handlingUnit != null)
        {
            allocation.DestinationHandlingUnit = handlingUnit;
        }
    }

    [RelayCommand(CanExecute = nameof(CanEdit))]
    private void ProductSearch()
    {
        var productFilter = new ProductFilter { ActivityStatusId = ActivityStatus.ActiveId };
        var productSearchDialog = new ProductSearchDialog(productFilter, ProductIncludes);
        bool? dialogResult = productSearchDialog.ShowDialog();

        // A cancelled search, or one with no result, leaves the line unchanged.
        if (dialogResult != true || productSearchDialog.Result == null)
        {
            return;
        }

        var productModel = new ProductModel(productSearchDialog.Result);

        // A new product resets the packaging and takes the product's default UOM. It also replaces
        // all allocations with one allocation for the line's whole Quantity.
        DocumentLineModel.Product = productModel;
        DocumentLineModel.ProductPackaging = null;
        DocumentLineModel.UOM = productModel.UOM;

        DocumentLineModel.DocumentLineAllocations.Clear();
        DocumentLineModel.DocumentLineAllocations.Add(new DocumentLineAllocationModel
        {
            Product = productModel,
            Quantity = DocumentLineModel.Quantity,
            UOM = DocumentLineModel.UOM
        });

        // The packaging was cleared on the model directly, not through the property setter, so the
        // binding has to be told here.
        OnPropertyChanged(nameof(SelectedProductPackaging));
    }

    [RelayCommand(CanExecute = nameof(CanEdit))]
    private void AddAllocation()
    {
        if (DocumentLineModel.Product == null)
        {
            _messageDialogService.Show("Escolha primeiro o produto", "Erro Validação", MessageDialogButton.OK, MessageDialogIcon.Warning);
            return;
        }

        var allocatedQuantity = DocumentLineModel.DocumentLineAllocations.Sum(dla => dla.Quantity);

        var allocation = new DocumentLineAllocationModel
        {
            Product = DocumentLineModel.Product,
            ProductPackaging = DocumentLineModel.ProductPackaging,
            UOM = DocumentLineModel.UOM,
            Quantity = Math.Max(DocumentLineModel.OrderedQuantity - allocatedQuantity, 0)
        };

        DocumentLineModel.DocumentLineAllocations.Add(allocation);
        SelectedAllocation = allocation;
    }

    [RelayCommand(CanExecute = nameof(CanRemoveAllocation))]
    private void RemoveAllocation()
    {
        if (SelectedAllocation == null)
        {
            return;
        }

        DocumentLineModel.DocumentLineAllocations.Remove(SelectedAllocation);
        // The first remaining allocation is selected, or null when none is left, which disables
        // RemoveAllocation.
        SelectedAllocation = DocumentLineModel.DocumentLineAllocations.FirstOrDefault();
    }

    private bool CanEdit()
    {
        return !IsViewMode;
    }

    private bool CanRemoveAllocation()
    {
        return !IsViewMode && SelectedAllocation != null;
    }

    private bool Validate()
    {
        // Section and note lines skip all checks. Other lines need a product, a UOM and quantities
        // that are not negative. Zero passes. Only the first failure is shown.
        if (DocumentLineModel.DocumentLineType is DocumentLineType.Section or DocumentLineType.Note)
        {
            return true;
        }

        if (DocumentLineModel.Product == null)
        {
            _messageDialogService.Show("Produto inválido ou vazio", "Erro Validação", MessageDialogButton.OK, MessageDialogIcon.Warning);
            return false;
        }

        if (DocumentLineModel.UOM == null)
        {
            _messageDialogService.Show("Unidade inválida ou vazia", "Erro Validação", MessageDialogButton.OK, MessageDialogIcon.Warning);
            return false;
        }

        if (DocumentLineModel.Quantity < 0 || DocumentLineModel.OrderedQuantity < 0 || DocumentLineModel.DocumentLineAllocations.Any(dla => dla.Quantity < 0))
        {
            _messageDialogService.Show("Quantidade inválida", "Erro Validação", MessageDialogButton.OK, MessageDialogIcon.Warning);
            return false;
        }

        return true;
    }

    [RelayCommand(CanExecute = nameof(CanEdit))]
    private void Confirm()
    {
        if (!Validate())
        {
            return;
        }

        // RecalculateQuantity runs only when allocations exist, so a line without allocations
        // keeps the Quantity that was entered.
        if (DocumentLineModel.DocumentLineAllocations.Count > 0)
        {
            DocumentLineModel.RecalculateQuantity();
        }

        RequestClose?.Invoke(true, DocumentLineModel.GetEntity());
    }

    [RelayCommand]
    private void Cancel()
    {
        RequestClose?.Invoke(false, null);
    }
}
