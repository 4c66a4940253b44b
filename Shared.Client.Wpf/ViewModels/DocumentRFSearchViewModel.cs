/*
 * Lists confirmed documents of the RF type, optionally limited to one supplier, sorted newest
 * CreatedAt first, so the user can pick one. The constructor sets up the sorted view, assigns the
 * initial supplier and then loads product types and documents without awaiting. Each supplier
 * change, whether from the search dialog or from clearing, re-queries the documents. A version
 * counter drops results from queries that a newer one has replaced. Confirm, or a preview that
 * ends with true, closes with true and the chosen entity; Cancel closes with false and null.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Shared.Client.Wpf.TerminalDialogs;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.Common.Models;
using Shared.DI.Infrastructure;
using Shared.Events;
using Shared.Events.Interfaces;
using Shared.Interfaces;
using Shared.Ui.Interfaces;
using Shared.Util;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Data;

namespace Shared.Client.Wpf.ViewModels
{
    public partial class DocumentRFSearchViewModel : ObservableObject
    {
        private readonly IEntityEventStore _entityEventStore;
        private readonly IDocumentService _documentService;
        private readonly IMessageDialogService _messageDialogService;
        private readonly IProductTypeService _productTypeService;
        private readonly IUIThreadHelper _uiThreadHelper;
        /// <summary>
        /// Incremented by every RefreshDocuments call; a result is applied only if no newer call
        /// started in the meantime. For example, if calls 1 and 2 overlap and call 1 finishes last,
        /// its version 1 differs from 2 and is discarded.
        /// </summary>
        private int _refreshVersion;

        /// <summary>
        /// Sorting is applied to this default view, so the Documents collection keeps its insertion
        /// order.
        /// </summary>
        public ICollectionView DocumentsView { get; }

        [ObservableProperty]
        private string searchQuery = string.Empty;

        private List<ProductType> _productTypes = new();
        public ObservableCollection<DocumentModel> Documents { get; } = new();

        [ObservableProperty]
        private Supplier selectedSupplier;

        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(ConfirmCommand), nameof(PreviewCommand))]
        private DocumentModel selectedDocument;

        public event Action<bool, Document> RequestClose;

        public DocumentRFSearchViewModel(Supplier supplier = null)
        {
            _documentService = ServiceLocator.GetRequiredService<IDocumentService>();
            _entityEventStore = ServiceLocator.GetRequiredService<IEntityEventStore>();
            _messageDialogService = ServiceLocator.GetRequiredService<IMessageDialogService>();
            _productTypeService = ServiceLocator.GetRequiredService<IProductTypeService>();
            _uiThreadHelper = ServiceLocator.GetRequiredService<IUIThreadHelper>();

            DocumentsView = CollectionViewSource.GetDefaultView(Documents);

            DocumentsView.SortDescriptions.Add(new SortDescription(nameof(DocumentModel.CreatedAt), ListSortDirection.Descending));

            // Live sorting re-sorts items whose CreatedAt changes, and is turned on only when the
            // view supports it.
            if (DocumentsView is ICollectionViewLiveShaping liveView)
            {
                liveView.IsLiveSorting = true;
                liveView.LiveSortingProperties.Add(nameof(DocumentModel.CreatedAt));
            }

            // A non-null supplier raises OnSelectedSupplierChanged and starts a refresh; null
            // equals the default value and raises nothing.
            SelectedSupplier = supplier;

            _ = InitializeAsync();
        }

        partial void OnSelectedSupplierChanged(Supplier oldValue, Supplier newValue)
        {
            // Not awaited; RefreshDocuments shows its own errors.
            _ = RefreshDocuments();
        }

        private async Task InitializeAsync()
        {
            try
            {
                await RefreshDataAsync();
            }
            catch (Exception ex)
            {
                _messageDialogService.Show(ex.Message, "Erro - DocumentRFSearchViewModel.InitializeAsync");
            }
        }

        private async Task RefreshDataAsync()
        {
            // Product types load first because SupplierSearch builds its filter from them.
            await RefreshProductTypes();
            await RefreshDocuments();
        }

        private async Task RefreshProductTypes()
        {
            _productTypes = await _productTypeService.GetAllAsync();
        }

        private async Task RefreshDocuments()
        {
            var version = ++_refreshVersion;
            try
            {
                // The supplier filter uses SelectedSupplier as it is when the query starts.
                var filters = new DocumentFilter() { DocumentTypeId = DocumentType.RFId, SupplierId = SelectedSupplier?.Id, DocumentStatusIds = [DocumentStatus.ConfirmedId] };
                var datasource = await _documentService.GetAllAsync(filters, DocumentUtil.DocumentRFIncludes);
                // Stale results are dropped here, before they touch the UI collection.
                if (version != _refreshVersion) return;
                _uiThreadHelper.RunOnUIThread(() =>
                {
                    // The id is kept so the selection can move to the new model with the same Id
                    // after Clear, or become null if that document is gone.
                    var selectedDocumentId = SelectedDocument?.Id;
                    Documents.Clear();

                    foreach (Document document in datasource)
                    {
                        Documents.Add(new DocumentModel(document));
                    }

                    // Assigning a new model instance re-evaluates Confirm and Preview through
                    // NotifyCanExecuteChangedFor.
                    SelectedDocument = selectedDocumentId == null ? null : Documents.FirstOrDefault(s => s.Id == selectedDocumentId);
                });
            }
            catch (Exception ex)
            {
                _messageDialogService.Show(ex.Message, "Erro - DocumentRFSearchViewModel.RefreshDocuments");
            }
        }

        [RelayCommand]
        public void SupplierSearch()
        {
            // Limits the search to active suppliers of the loaded product types; Id!.Value throws
            // for a type with a null Id.
            var filters = new SupplierFilter() { Active = true, ProductTypeIds = _productTypes.Select(pt => pt.Id!.Value).ToList() };
            var dialog = new SupplierSearchDialog(filters, false);
            var dialogResult = dialog.ShowDialog();

            // A dialog closed without a choice leaves the current supplier unchanged.
            if (dialogResult == null || dialog.Result == null)
                return;

            SelectedSupplier = dialog.Result;
        }

        [RelayCommand]
        public void SupplierClear()
        {
            SelectedSupplier = null;
        }

        [RelayCommand(CanExecute = nameof(CanPreview))]
        public void Preview()
        {
            if (SelectedDocument == null)
                return;

            // Id.Value assumes the selected model has an id.
            var dialog = new DocumentRFPreviewDialog(SelectedDocument.Id.Value);

            // Only a true result from the preview dialog closes this search.
            if (dialog.ShowDialog() != true)
                return;

            // Accepting the preview has the same result as Confirm.
            RequestClose?.Invoke(true, SelectedDocument.GetEntity());
        }

        private bool CanPreview()
        {
            // CanPreview and CanConfirm both require only a selected document.
            if (SelectedDocument == null)
                return false;

            return true;
        }

        [RelayCommand]
        public void Cancel() => RequestClose?.Invoke(false, null);

        [RelayCommand(CanExecute = nameof(CanConfirm))]
        public void Confirm()
        {
            // Covers direct calls that bypass CanExecute.
            if (SelectedDocument == null)
                return;

            RequestClose?.Invoke(true, SelectedDocument.GetEntity());
        }

        private bool CanConfirm()
        {
            if (SelectedDocument == null)
                return false;

            return true;
        }
    }
}
