/*
 * Loads one document by id for a preview window, together with the document type whose Code is
 * "EX", and builds a title from that type's description and the document's barcode. The
 * constructor resolves services, subscribes to document-update events and starts loading without
 * awaiting it. When an update for the shown document arrives, the document is reloaded on the UI
 * thread. A load failure during start-up is logged, shown in a dialog and closes the window with
 * false. Cancel and Ship close it with false and true.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.Common.Models;
using Shared.Events.Interfaces;
using Shared.Events;
using Shared.DI.Infrastructure;
using Shared.Interfaces;
using Shared.Ui.Enums;
using Shared.Ui.Interfaces;
using Shared.Util;
using System.Windows;

namespace Shared.Client.Wpf.ViewModels
{
    public partial class DocumentECPreviewViewModel : ObservableObject
    {
        private readonly IDocumentService _documentService;
        private readonly IDocumentTypeService _documentTypeService;
        private readonly IEntityEventStore _entityEventStore;
        private readonly ILogger<DocumentECPreviewViewModel> _logger;
        private readonly IMessageDialogService _messageDialogService;
        private readonly IUIThreadHelper _uiThreadHelper;
        /// <summary>
        /// Set by RefreshData before the first document load; until then DocumentTitle has an empty
        /// description part.
        /// </summary>
        private DocumentType _exDocumentType;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(DocumentTitle))]
        private DocumentModel documentModel = new();

        [ObservableProperty]
        public bool isProductPackaginColumnVisible;

        public event Action<bool> RequestClose;

        public Window Window { get; set; }

        /// <summary>
        /// Re-raised whenever DocumentModel changes; a description "X" and barcode "123" give "X
        /// 123".
        /// </summary>
        public string DocumentTitle => $"{_exDocumentType?.Description} {DocumentModel.Barcode}";

        public DocumentECPreviewViewModel(Guid documentId)
        {
            _documentService = ServiceLocator.GetRequiredService<IDocumentService>();
            _documentTypeService = ServiceLocator.GetRequiredService<IDocumentTypeService>();
            _entityEventStore = ServiceLocator.GetRequiredService<IEntityEventStore>();
            _logger = ServiceLocator.GetRequiredService<ILogger<DocumentECPreviewViewModel>>();
            _messageDialogService = ServiceLocator.GetRequiredService<IMessageDialogService>();
            _uiThreadHelper = ServiceLocator.GetRequiredService<IUIThreadHelper>();

            _entityEventStore.RegisterHandler<EntityUpdatedEvent<Document>>(async (evt) =>
            {
                // Ignores updates for other documents and any that arrive before the first load
                // has set an Id.
                if (DocumentModel.Id == null || DocumentModel.Id != evt.Entity.Id)
                    return;

                await _uiThreadHelper.RunOnUIThreadAsync(async () =>
                {
                    // Runs on the UI thread because the reload replaces properties bound to the
                    // view.
                    await LoadDocumentAsync(DocumentModel.Id.Value);
                });
            });
            // Not awaited, so the constructor returns before any data arrive; errors are handled
            // inside InitializeAsync.
            _ = InitializeAsync(documentId);
        }

        private async Task InitializeAsync(Guid documentId)
        {
            try
            {
                // Types load first so the title already has the EX description when DocumentModel
                // is set.
                await RefreshData();

                await LoadDocumentAsync(documentId);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, nameof(InitializeAsync));

                _messageDialogService.Show(ex.Message, "Erro interno", MessageDialogButton.OK);
                // Closing with false after an error gives the same result as Cancel.
                RequestClose?.Invoke(false);
            }
        }

        protected async Task RefreshData()
        {
            var types = await _documentTypeService.GetAllAsync();
            // First throws when no type has code "EX"; during start-up that is caught and closes
            // the window.
            _exDocumentType = types.First(t => t.Code == "EX");
        }

        public async Task LoadDocumentAsync(Guid documentId)
        {
            var document = await _documentService.FindByIdAsync(documentId, DocumentUtil.DocumentEXIncludes);

            if (document == null)
                throw new Exception("Documento não encontrado");

            // Documents with null lines are rejected before the packaging check below reads the
            // model's lines.
            if (document.DocumentLines == null)
                throw new Exception("Documento sem linhas");

            DocumentModel = new DocumentModel(document);

            // The column shows when at least one line's product type code is "packagedegg"; a null
            // product or type counts as no match.
            IsProductPackaginColumnVisible = DocumentModel.DocumentLines.Any(dl => dl.Product?.ProductType?.Code == "packagedegg");
        }

        [RelayCommand]
        public void Cancel() => RequestClose?.Invoke(false);

        [RelayCommand]
        public void Ship() => RequestClose?.Invoke(true);
    }
}
