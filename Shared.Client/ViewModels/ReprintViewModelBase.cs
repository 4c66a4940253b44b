/*
 * Shared base of the reprint dialogs. It lists the documents of one document type and one day,
 * optionally only those for one destination location, highest number first. It prints the selected
 * one through a print function that the subclass passes to PrintAsync. Construction, a change of
 * date or location, and the Refresh command all call RefreshDocumentsAsync. A version counter lets
 * only the latest of overlapping refreshes fill the list. Subclasses supply DocumentIncludes and
 * may react through SelectedDocumentChanged.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Shared.Client.Services;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.DI.Infrastructure;
using Shared.Interfaces;
using Shared.Ui.Enums;
using Shared.Ui.Interfaces;
using System.Collections.ObjectModel;

namespace Shared.Client.ViewModels;

/// <summary>A reprint: the documents of a type of a day, by destination, one to print again.</summary>
public abstract partial class ReprintViewModelBase : ObservableObject
{
    private readonly IDocumentService _documentService;
    private readonly IMessageDialogService _messageDialogService;
    private readonly IUIThreadHelper _uiThreadHelper;
    /// <summary>
    /// Incremented when each refresh starts, and a refresh whose number is no longer current drops
    /// its result. If refreshes 1 and 2 overlap and 1 returns last, the list still shows the result
    /// of 2.
    /// </summary>
    private int _refreshVersion;

    protected readonly DocumentPrintingService _documentPrintingService;
    protected readonly DocumentType _documentType;
    protected readonly string _printer;
    protected readonly string _report;

    public event Action<bool>? RequestClose;

    public ObservableCollection<Location> Locations { get; }
    public ObservableCollection<Document> Documents { get; } = new();

    [ObservableProperty]
    private Location? selectedLocation;

    [ObservableProperty]
    private DateTime date = DateTime.Today;

    [ObservableProperty]
    private Document? selectedDocument;

    [ObservableProperty]
    private int numCopies = 1;

    protected ReprintViewModelBase(DocumentType documentType, string printer, string report, List<Location> locations, Location? selectedLocation)
    {
        _documentService = ServiceLocator.GetRequiredService<IDocumentService>();
        _documentPrintingService = ServiceLocator.GetRequiredService<DocumentPrintingService>();
        _messageDialogService = ServiceLocator.GetRequiredService<IMessageDialogService>();
        _uiThreadHelper = ServiceLocator.GetRequiredService<IUIThreadHelper>();

        _documentType = documentType;
        _printer = printer;
        _report = report;

        Locations = new ObservableCollection<Location>(locations);
        // Sets the field, not the property, so OnSelectedLocationChanged does not start a second
        // refresh next to the one below.
        this.selectedLocation = selectedLocation;

        // DocumentIncludes is read synchronously inside this call, before the subclass constructor
        // body runs. A subclass's DocumentIncludes therefore must not depend on fields that its
        // constructor sets.
        _ = RefreshDocumentsAsync();
    }

    protected abstract string[] DocumentIncludes { get; }

    protected virtual void SelectedDocumentChanged(Document? value)
    {
    }

    partial void OnSelectedDocumentChanged(Document? value) => SelectedDocumentChanged(value);

    partial void OnSelectedLocationChanged(Location? value)
    {
        _ = RefreshDocumentsAsync();
    }

    partial void OnDateChanged(DateTime value)
    {
        _ = RefreshDocumentsAsync();
    }

    private async Task RefreshDocumentsAsync()
    {
        var version = ++_refreshVersion;
        try
        {
            var documents = await _documentService.GetAllAsync(
                new DocumentFilter
                {
                    DocumentTypeId = _documentType.Id,
                    Date = Date.Date,
                },
                DocumentIncludes);
            if (version != _refreshVersion) return;

            var locationId = SelectedLocation?.Id;

            await _uiThreadHelper.RunOnUIThreadAsync(() =>
            {
                var selectedDocumentId = SelectedDocument?.Id;
                Documents.Clear();

                // A null location means no filter. Location 3 keeps only documents whose
                // DestinationLocationId is 3, ordered by Number from highest to lowest.
                foreach (var document in documents
                             .Where(d => locationId is null || d.DestinationLocationId == locationId)
                             .OrderByDescending(d => d.Number))
                {
                    Documents.Add(document);
                }

                // With nothing selected before, the newest document is selected. With a selection,
                // the same Id is selected again, or nothing if that document left the list.
                SelectedDocument = selectedDocumentId is null
                    ? Documents.FirstOrDefault()
                    : Documents.FirstOrDefault(d => d.Id == selectedDocumentId);
            });
        }
        catch (Exception ex)
        {
            _messageDialogService.Show(ex.Message, $"Erro - {GetType().Name}.RefreshDocumentsAsync", MessageDialogButton.OK, MessageDialogIcon.Error);
        }
    }

    [RelayCommand]
    public async Task Refresh()
    {
        await RefreshDocumentsAsync();
    }

    /// <summary>Prints the selected document with <paramref name="print"/> and closes; an invalid number of copies or a failed print is shown instead.</summary>
    protected async Task PrintAsync(Func<Guid, Task> print)
    {
        if (SelectedDocument is null)
        {
            return;
        }

        // Zero or negative copies are refused before printing, and the dialog stays open.
        if (NumCopies < 1)
        {
            _messageDialogService.Show("Número de cópias inválido", "Erro validação", MessageDialogButton.OK, MessageDialogIcon.Error);
            return;
        }

        try
        {
            // The print function receives only the document's Id; the subclass supplies the
            // printer, report and copy count inside it.
            await print(SelectedDocument.Id!.Value);
        }
        catch (Exception ex)
        {
            _messageDialogService.Show(ex.Message, "Erro impressão", MessageDialogButton.OK, MessageDialogIcon.Error);
            return;
        }

        // Reached only after a successful print. A failed print returns above, which keeps the
        // dialog open for another try.
        RequestClose?.Invoke(true);
    }

    [RelayCommand]
    public void Cancel()
    {
        RequestClose?.Invoke(false);
    }
}
