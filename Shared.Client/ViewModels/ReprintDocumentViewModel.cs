/*
 * Reprints the selected document of the given type on the printer and report fixed at
 * construction. It names the status and the origin and destination locations as the document
 * navigations to include.
 */
using CommunityToolkit.Mvvm.Input;
using Shared.Common.Entities;

namespace Shared.Client.ViewModels;

public partial class ReprintDocumentViewModel : ReprintViewModelBase
{
    public ReprintDocumentViewModel(DocumentType documentType, string printer, string report, List<Location> locations, Location? selectedLocation)
        : base(documentType, printer, report, locations, selectedLocation)
    {
    }

    public string Title => $"Reimprimir documento {_documentType.Code}";

    protected override string[] DocumentIncludes =>
        [nameof(Document.DocumentStatus), nameof(Document.OriginLocation), nameof(Document.DestinationLocation)];

    /// <summary>
    /// Choosing or clearing a document re-evaluates whether Print is enabled, because CanPrint
    /// depends only on the selected document.
    /// </summary>
    protected override void SelectedDocumentChanged(Document? value) => PrintCommand.NotifyCanExecuteChanged();

    [RelayCommand(CanExecute = nameof(CanPrint))]
    public async Task Print()
    {
        await PrintAsync(documentId => _documentPrintingService.PrintDocument(documentId, _printer, _report, NumCopies, true));
    }

    public bool CanPrint()
    {
        return SelectedDocument is not null;
    }
}
