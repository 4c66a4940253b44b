/*
 * Reprints pallet labels for a document of the given type, either all of them or the one chosen
 * handling unit. When the selected document changes, its lines' allocations are flattened to their
 * destination handling units, which fill HandlingUnits. The includes name the lines, allocations
 * and destination units this flattening reads.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Shared.Common.Entities;
using System.Collections.ObjectModel;

namespace Shared.Client.ViewModels;

public partial class ReprintLabelsViewModel : ReprintViewModelBase
{
    public ReprintLabelsViewModel(DocumentType documentType, string printer, string report, List<Location> locations, Location? selectedLocation)
        : base(documentType, printer, report, locations, selectedLocation)
    {
    }

    public string Title => $"Reimprimir etiquetas {_documentType.Code}";

    public ObservableCollection<HandlingUnit> HandlingUnits { get; } = new();

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(PrintSelectedCommand))]
    private HandlingUnit? selectedHandlingUnit;

    protected override string[] DocumentIncludes =>
    [
        nameof(Document.OriginLocation),
        nameof(Document.DestinationLocation),
        nameof(Document.DocumentLines),
        $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}",
        $"{nameof(Document.DocumentLines)}.{nameof(DocumentLine.DocumentLineAllocations)}.{nameof(DocumentLineAllocation.DestinationHandlingUnit)}",
    ];

    protected override void SelectedDocumentChanged(Document? value)
    {
        PrintAllCommand.NotifyCanExecuteChanged();
        // The list is rebuilt from scratch on each change, so clearing the document leaves it
        // empty and the selection null.
        HandlingUnits.Clear();

        // Missing lines or allocations count as empty, and allocations without a destination unit
        // are dropped. Units sharing an identifier appear once, keeping the first. For example,
        // allocations onto units A, A and B give A and B.
        var handlingUnits = (value?.DocumentLines ?? [])
            .SelectMany(dl => dl.DocumentLineAllocations ?? [])
            .Select(dla => dla.DestinationHandlingUnit)
            .Where(hu => hu != null)
            .DistinctBy(hu => hu.HandlingUnitIdentifier);

        foreach (var handlingUnit in handlingUnits)
        {
            HandlingUnits.Add(handlingUnit);
        }

        // Preselects the first unit, so PrintSelected is enabled whenever the document has at
        // least one unit.
        SelectedHandlingUnit = HandlingUnits.FirstOrDefault();
    }

    [RelayCommand(CanExecute = nameof(CanPrintAll))]
    public async Task PrintAll()
    {
        // Passes null for the identifiers, whereas PrintSelected passes a one-element list holding
        // the chosen unit's identifier.
        await PrintAsync(documentId => _documentPrintingService.PrintPalletLabels(documentId, _printer, _report, NumCopies, null));
    }

    public bool CanPrintAll()
    {
        return SelectedDocument is not null;
    }

    [RelayCommand(CanExecute = nameof(CanPrintSelected))]
    public async Task PrintSelected()
    {
        await PrintAsync(documentId => _documentPrintingService.PrintPalletLabels(documentId, _printer, _report, NumCopies, [SelectedHandlingUnit!.HandlingUnitIdentifier]));
    }

    public bool CanPrintSelected()
    {
        return SelectedHandlingUnit is not null;
    }
}
