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

public partial class ReprintDocumentViewModel : ObservableObject
{
    private readonly IDocumentService _documentService;
    private readonly DocumentPrintingService _documentPrintingService;
    private readonly IMessageDialogService _messageDialogService;
    private readonly IUIThreadHelper _uiThreadHelper;
    private readonly DocumentType _documentType;
    private readonly string _printer;
    private readonly string _report;

    public event Action<bool>? RequestClose;

    public string Title => $"Reimprimir documento {_documentType.Code}";

    public ObservableCollection<Location> Locations { get; }
    public ObservableCollection<Document> Documents { get; } = new();

    [ObservableProperty]
    private Location? selectedLocation;

    [ObservableProperty]
    private DateTime date = DateTime.Today;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(PrintCommand))]
    private Document? selectedDocument;

    [ObservableProperty]
    private int numCopies = 1;

    public ReprintDocumentViewModel(DocumentType documentType, string printer, string report, List<Location> locations, Location? selectedLocation)
    {
        _documentService = ServiceLocator.GetRequiredService<IDocumentService>();
        _documentPrintingService = ServiceLocator.GetRequiredService<DocumentPrintingService>();
        _messageDialogService = ServiceLocator.GetRequiredService<IMessageDialogService>();
        _uiThreadHelper = ServiceLocator.GetRequiredService<IUIThreadHelper>();

        _documentType = documentType;
        _printer = printer;
        _report = report;

        Locations = new ObservableCollection<Location>(locations);
        this.selectedLocation = selectedLocation;

        _ = RefreshDocumentsAsync();
    }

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
        try
        {
            var documents = await _documentService.GetAllAsync(
                new DocumentFilter
                {
                    DocumentTypeId = _documentType.Id,
                    Date = Date.Date,
                },
                [nameof(Document.DocumentStatus), nameof(Document.OriginLocation), nameof(Document.DestinationLocation)]);

            var locationId = SelectedLocation?.Id;

            await _uiThreadHelper.RunOnUIThreadAsync(() =>
            {
                var selectedDocumentId = SelectedDocument?.Id;
                Documents.Clear();

                foreach (var document in documents
                             .Where(d => locationId is null || d.DestinationLocationId == locationId)
                             .OrderByDescending(d => d.Number))
                {
                    Documents.Add(document);
                }

                SelectedDocument = selectedDocumentId is null
                    ? Documents.FirstOrDefault()
                    : Documents.FirstOrDefault(d => d.Id == selectedDocumentId);
            });
        }
        catch (Exception ex)
        {
            _messageDialogService.Show(ex.Message, "Erro - ReprintDocumentViewModel.RefreshDocumentsAsync", MessageDialogButton.OK, MessageDialogIcon.Error);
        }
    }

    [RelayCommand]
    public async Task Refresh()
    {
        await RefreshDocumentsAsync();
    }

    [RelayCommand(CanExecute = nameof(CanPrint))]
    public async Task Print()
    {
        if (SelectedDocument is null)
        {
            return;
        }

        if (NumCopies < 1)
        {
            _messageDialogService.Show("Número de cópias inválido", "Erro validação", MessageDialogButton.OK, MessageDialogIcon.Error);
            return;
        }

        try
        {
            await _documentPrintingService.PrintDocument(SelectedDocument.Id!.Value, _printer, _report, NumCopies, true);
        }
        catch (Exception ex)
        {
            _messageDialogService.Show(ex.Message, "Erro impressão", MessageDialogButton.OK, MessageDialogIcon.Error);
            return;
        }

        RequestClose?.Invoke(true);
    }

    public bool CanPrint()
    {
        return SelectedDocument is not null;
    }

    [RelayCommand]
    public void Cancel()
    {
        RequestClose?.Invoke(false);
    }
}
