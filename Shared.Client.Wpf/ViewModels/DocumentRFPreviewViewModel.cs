using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Shared.Common.Entities;
using Shared.Common.Models;
using Shared.DI.Infrastructure;
using Shared.Events;
using Shared.Events.Interfaces;
using Shared.Interfaces;
using Shared.Ui.Enums;
using Shared.Ui.Interfaces;
using Shared.Util;
using System.Windows;

namespace Shared.Client.Wpf.ViewModels;

public partial class DocumentRFPreviewViewModel : ObservableObject {
    public Window? Window { get; set; }

    private readonly IDocumentService _documentService;
    private readonly IDocumentTypeService _documentTypeService;
    private readonly IEntityEventStore _entityEventStore;
    private readonly ILogger<DocumentRFPreviewViewModel> _logger;
    private readonly IMessageDialogService _messageDialogService;
    private readonly IUIThreadHelper _uiThreadHelper;
    private DocumentType? _rfDocumentType;

    public event Action<bool>? RequestClose;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(DocumentTitle))]
    private DocumentModel documentModel = new();

    /// <summary>
    /// Recomputed whenever DocumentModel is replaced. Until RefreshData finishes, the type
    /// description part is empty.
    /// </summary>
    public string DocumentTitle => $"{_rfDocumentType?.Description} {DocumentModel.Barcode}";

    [ObservableProperty]
    public bool isProductPackaginColumnVisible;

    public DocumentRFPreviewViewModel(Guid documentId) {

        _documentService = ServiceLocator.GetRequiredService<IDocumentService>();
        _documentTypeService = ServiceLocator.GetRequiredService<IDocumentTypeService>();
        _entityEventStore = ServiceLocator.GetRequiredService<IEntityEventStore>();
        _logger = ServiceLocator.GetRequiredService<ILogger<DocumentRFPreviewViewModel>>();
        _messageDialogService = ServiceLocator.GetRequiredService<IMessageDialogService>();
        _uiThreadHelper = ServiceLocator.GetRequiredService<IUIThreadHelper>();

        // Events are ignored until a document has been loaded and then only match its id. The
        // reload runs on the UI thread because it replaces bound properties.
        _entityEventStore.RegisterHandler<EntityUpdatedEvent<Document>>(async (evt) => {
            if (DocumentModel.Id == null) {
                return;
            }

            if (DocumentModel.Id != evt.Entity.Id) {
                return;
            }

            await _uiThreadHelper.RunOnUIThreadAsync(async () => {
                await LoadDocumentAsync(DocumentModel.Id.Value);
            });
        });

        // Runs without being awaited. Failures are handled inside InitializeAsync rather than by
        // the caller.
        InitializeAsync(documentId);
    }

    private async Task InitializeAsync(Guid documentId) {
        try {
            // The type must be loaded before the document so the title is complete once
            // DocumentModel is set.
            await RefreshData();
            await LoadDocumentAsync(documentId);
        } catch (Exception error) {
            _logger.LogError(error, nameof(InitializeAsync));
            _messageDialogService.Show(error.Message, "Erro interno", MessageDialogButton.OK, MessageDialogIcon.Error);
            // A failed load closes the view as not shipped, since there is nothing to preview.
            RequestClose?.Invoke(false);
        }
    }

    protected async Task RefreshData() {
        var documentTypes = await _documentTypeService.GetAllAsync();
        // First throws when no type has this code, and InitializeAsync turns that into the error
        // dialog.
        _rfDocumentType = documentTypes.First(t => t.Code == "RF");
    }

    public async Task LoadDocumentAsync(Guid documentId) {
        var document = await _documentService.FindByIdAsync(documentId, DocumentUtil.DocumentRFIncludes);

        if (document is null) {
            throw new Exception("Documento não encontrado");
        }

        if (document.DocumentLines is null) {
            throw new Exception("Documento sem linhas");
        }

        DocumentModel = new DocumentModel(document);

        // Null products or product types count as not matching, so the column shows only when at
        // least one line has that product type code.
        IsProductPackaginColumnVisible = DocumentModel.DocumentLines.Any(dl => dl.Product?.ProductType?.Code == "packagedegg");
    }

    [RelayCommand]
    public void Cancel() {
        RequestClose?.Invoke(false);
    }

    [RelayCommand]
    public void Ship() {
        RequestClose?.Invoke(true);
    }

}
