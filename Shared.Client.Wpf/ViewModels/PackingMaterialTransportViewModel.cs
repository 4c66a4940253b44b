/*
 * Builds a document with type code "RM" in series "CEN" and saves it. On construction it loads
 * document statuses, types and series, fills Locations and starts a blank document dated now with
 * the "finished" status. The user picks a supplier and edits lines through modal dialogs; EditLine
 * works on a clone and puts the edited line back at the same index. Save validates the model,
 * checks its date against the last document of the same type and series, then sends it to the
 * document service. The cached type, series and status set by InitializeAsync are read by
 * PrepareNewDocument, Validate and Save.
 */
using CloneExtensions;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Shared.Client.Wpf.TerminalDialogs;
using Shared.Common.Entities;
using Shared.Common.Models;
using Shared.Events.Interfaces;
using Shared.Interfaces;
using Shared.Ui.Enums;
using Shared.Ui.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Shared.Client.Wpf.ViewModels
{
    public partial class PackingMaterialTransportViewModel : ObservableObject
    {
        #region private

        private readonly IDocumentService _documentService;
        private readonly IDocumentStatusService _documentStatusService;
        private readonly IDocumentTypeService _documentTypeService;
        private readonly IEntityEventStore _entityEventStore;
        private readonly ILocationService _locationService;
        private readonly IMessageDialogService _messageDialogService;
        private readonly ISeriesService _seriesService;
        private readonly ITerminalService _terminalService;
        private readonly IUOMService _uomService;
        private readonly IUIThreadHelper _uiThreadHelper;

        /// <summary>
        /// The cached status, type and series fields below are set only by InitializeAsync.
        /// </summary>
        private List<DocumentStatus> _documentStatuses;
        private DocumentStatus _closedDocumentStatus;
        private DocumentType _documentType;
        private Series _series;

        #endregion

        #region properties 

        [ObservableProperty]
        private DocumentModel documentModel = new DocumentModel();
        [ObservableProperty]
        private ObservableCollection<Location> locations = new ObservableCollection<Location>();
        /// <summary>
        /// The attributes below re-evaluate CanEditLine and CanDeleteLine whenever the selected
        /// line changes.
        /// </summary>
        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(EditLineCommand))]
        [NotifyCanExecuteChangedFor(nameof(DeleteLineCommand))]
        private DocumentLineModel selectedDocumentLine;

        #endregion

        #region ctor

        public PackingMaterialTransportViewModel(
                IDocumentService documentService,
                IDocumentStatusService documentStatusService,
                IDocumentTypeService documentTypeService,
                IEntityEventStore entityEventStore,
                ILocationService locationService,
                IMessageDialogService messageDialogService,
                ISeriesService seriesService,
                ITerminalService terminalService,
                IUOMService uomService,
                IUIThreadHelper uiThreadHelper
            )
        {
            _documentService = documentService;
            _documentStatusService = documentStatusService;
            _documentTypeService = documentTypeService;
            _locationService = locationService;
            _messageDialogService = messageDialogService;
            _seriesService = seriesService;
            _terminalService = terminalService;
            _uomService = uomService;
            _entityEventStore = entityEventStore;
            _uiThreadHelper = uiThreadHelper;

            // Started without awaiting, so the constructor returns before the lookups and the
            // locations are loaded.
            InitializeAsync();
        }

        #endregion

        #region commands

        [RelayCommand]
        private void SupplierClear()
        {
            // Clearing is allowed here, but Validate rejects a null supplier on save.
            DocumentModel.Supplier = null;
        }

        [RelayCommand]
        private void SupplierSearch()
        {
            var dlg = new SupplierSearchDialog(null, false);

            bool? res = dlg.ShowDialog();

            // Only an explicit true result from the dialog replaces the supplier; closing it any
            // other way keeps the current one.
            if (res.HasValue && res.Value)
            {
                DocumentModel.Supplier = dlg.Result;
            }
        }

        #endregion

        #region data-load

        /// <summary>
        /// Lookup order is statuses, types, series, then locations, then the new document.
        /// </summary>
        private async Task InitializeAsync()
        {
            try
            {
                // load all document statuses
                _documentStatuses = await _documentStatusService.GetAllAsync();

                // First throws when no item matches. The catch below then shows the message and
                // PrepareNewDocument is skipped, leaving the initial empty DocumentModel.
                _closedDocumentStatus = _documentStatuses.First(ds => ds.Code == "finished");

                // find "RM" document type
                var docTypes = await _documentTypeService.GetAllAsync();
                _documentType = docTypes.First(d => d.Code == "RM");

                // load all series
                var series = await _seriesService.GetAllAsync();
                _series = series.First(s => s.Code == "CEN");

                // load data from the api
                await RefreshDataAsync();

                // prepare new document
                PrepareNewDocument();
            }
            catch (Exception ex)
            {
                _messageDialogService.Show(ex.Message, "Erro - SupplierReceiptViewModel.LoadDataAsync", MessageDialogButton.Ok, MessageDialogIcon.None);
            }
        }

        protected async Task RefreshDataAsync()
        {
            // WhenAll currently awaits a single task.
            await Task.WhenAll(RefreshLocations());
        }

        protected async Task RefreshLocations()
        {
            // The whole reload runs on the UI thread because Locations is a bound
            // ObservableCollection.
            await _uiThreadHelper.RunOnUIThreadAsync(async () =>
            {
                var results = await _locationService.GetAllAsync();

                // Keep current selection id
                var selectedLocationId = DocumentModel.DestinationLocation?.Id;

                Locations.Clear();

                foreach (var location in results)
                {
                    Locations.Add(location);
                }

                // clear selected id
                DocumentModel.DestinationLocation = null;

                // look for id in new items
                if (selectedLocationId.HasValue)
                {
                    // Example: if the destination had id 5 and the new results still contain id 5,
                    // that new instance is reassigned; otherwise the destination stays null.
                    DocumentModel.DestinationLocation = results.FirstOrDefault(p => p.Id == selectedLocationId);
                }

            });
        }
        /// <summary>
        /// Replaces the whole model, raising its change notification; depends on the cached type,
        /// series and status being loaded first.
        /// </summary>
        public void PrepareNewDocument()
        {
            DocumentModel = new DocumentModel()
            {
                DocumentType = _documentType,
                Series = _series,
                DocumentStatus = _closedDocumentStatus,
                Date = DateTime.Now
            };
        }

        public async Task LoadDocumentAsync(Guid documentId)
        {
            // Loads the lines and their allocations with the document; if no document matches the
            // id, the current model is left unchanged.
            var entity = await _documentService.FindByIdAsync(documentId, ["DocumentLines", "DocumentLines.DocumentLineAllocations"]);

            if (entity is null)
            {
                return;
            }

            DocumentModel = new DocumentModel(entity);
        }

        #endregion

        #region lines

        [RelayCommand]
        public void AddLine()
        {
            // The dialog receives the document entity and a fresh line; a line is added only when
            // it returns true with a non-null result.
            var documentLineDetailDialog = new DocumentLineDetailDialog(DocumentModel.GetEntity(), new DocumentLine(), null, false);

            if (documentLineDetailDialog.ShowDialog() != true || documentLineDetailDialog.Result is null)
            {
                return;
            }

            DocumentModel.DocumentLines.Add(new DocumentLineModel(documentLineDetailDialog.Result));
        }

        [RelayCommand(CanExecute = nameof(CanEditLine))]
        public void EditLine()
        {
            if (SelectedDocumentLine is null)
            {
                return;
            }

            // Editing a clone means a cancelled dialog leaves the original line untouched.
            DocumentLine clone = SelectedDocumentLine.GetEntity().GetClone();

            var documentLineDetailDialog = new DocumentLineDetailDialog(DocumentModel.GetEntity(), clone, null, false);

            if (documentLineDetailDialog.ShowDialog() != true || documentLineDetailDialog.Result is null)
            {
                return;
            }

            // The index is looked up after the dialog closes; if the line is no longer in the
            // collection, the edited result is discarded.
            int index = DocumentModel.DocumentLines.IndexOf(SelectedDocumentLine);

            if (index < 0)
            {
                return;
            }

            // Remove then insert at the same index keeps line order, replacing the model object
            // rather than mutating it.
            DocumentModel.DocumentLines.RemoveAt(index);

            DocumentModel.DocumentLines.Insert(index, new DocumentLineModel(documentLineDetailDialog.Result));
        }

        public bool CanEditLine()
        {
            return (SelectedDocumentLine != null);
        }

        [RelayCommand(CanExecute = nameof(CanDeleteLine))]
        public async Task DeleteLine()
        {
            if (SelectedDocumentLine is null)
            {
                return;
            }

            // confirmation
            if (_messageDialogService.Show("Tem a certeza que quer apagar esta linha?", "Confirmação", MessageDialogButton.OkCancel, MessageDialogIcon.Question) != MessageDialogResult.Ok)
            {
                return;
            }

            DocumentModel.DocumentLines.Remove(SelectedDocumentLine);

            // Keeps the async Task signature the command expects; there is no real asynchronous
            // work.
            await Task.CompletedTask;
        }
        
        public bool CanDeleteLine()
        {
            return (SelectedDocumentLine != null);
        }
        #endregion


        #region save

        /// <summary>
        /// Checks run in order and stop at the first failure, showing its message and returning
        /// false.
        /// </summary>
        private async Task<bool> Validate()
        {
            if (string.IsNullOrWhiteSpace(DocumentModel.SupplierDocumentReference))
            {
                _messageDialogService.Show("Documento Fornecedor inválido ou vazio", "Erro Validação", MessageDialogButton.Ok, MessageDialogIcon.Error);
                return false;
            }

            if (DocumentModel.Supplier is null)
            {
                _messageDialogService.Show("Fornecedor inválido ou vazio", "Erro Validação", MessageDialogButton.Ok, MessageDialogIcon.Error);
                return false;
            }

            if (DocumentModel.DestinationLocation is null)
            {
                _messageDialogService.Show("Local de Destino inválido ou vazio", "Erro Validação", MessageDialogButton.Ok, MessageDialogIcon.Error);
                return false;
            }

            if (DocumentModel.DocumentLines.Count == 0)
            {
                _messageDialogService.Show("Sem linhas", "Erro Validação", MessageDialogButton.Ok, MessageDialogIcon.Error);
                return false;
            }

            // Compares dates only. Example: if the last document is on the 10th at 18:00, a
            // document on the 10th at 08:00 passes and one on the 9th fails; with no previous
            // document the check is skipped.
            DateTime? lastDateResult = await _documentService.GetLastDateAsync(_documentType.Id, _series.Id);
            
            if (lastDateResult.HasValue)
            {
                if (DocumentModel.Date.Date < lastDateResult.Value.Date)
                {
                    _messageDialogService.Show("Data inferior à data do último documento", "Erro Validação", MessageDialogButton.Ok, MessageDialogIcon.Error);
                    return false;
                }
            }

            return true;
        }

        [RelayCommand]
        public async Task Save()
        {
            if (!await Validate())
            {
                return;
            }

            // Type, status and series ids are overwritten with the cached values whatever the
            // model holds.
            var entity = DocumentModel.GetEntity();

            // ensure doctype, docstatus and series
            entity.DocumentTypeId = _documentType.Id;
            entity.DocumentStatusId = _closedDocumentStatus.Id;
            entity.SeriesId = _series.Id;

            // call the api
            entity = await _documentService.SaveDocumentAsync(entity);

            _messageDialogService.Show("Documento criado", "Sucesso", MessageDialogButton.Ok, MessageDialogIcon.None);


        }

        #endregion
    }
}
