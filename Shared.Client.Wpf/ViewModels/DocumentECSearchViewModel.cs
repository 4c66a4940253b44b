/*
 * Backs a dialog for choosing a confirmed EC document, optionally limited to one customer. The
 * constructor resolves its services, sorts the documents view newest first by CreatedAt, applies
 * the initial customer and starts a load. Every later customer change, whether from the search
 * dialog or from clearing, reloads the list through OnSelectedCustomerChanged. Each reload is
 * versioned, so only the newest query replaces Documents, and the previous selection is restored
 * by Id. Confirm and a confirmed Preview report the chosen entity through RequestClose, while
 * Cancel reports false with null.
 */
#pragma warning disable RenameFieldsWithPrefix

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Shared.Client.Wpf.TerminalDialogs;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.Common.Models;
using Shared.DI.Infrastructure;
using Shared.Events.Interfaces;
using Shared.Interfaces;
using Shared.Ui.Interfaces;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Data;

namespace Shared.Client.Wpf.ViewModels
{
    /// <summary>
    /// ViewModel for searching documents of the EC document type.
    /// </summary>
    public partial class DocumentECSearchViewModel : ObservableObject
    {
        private readonly ICustomerService _customerService;
        private readonly IEntityEventStore _entityEventStore;
        private readonly IDocumentService _documentService;
        private readonly IMessageDialogService _messageDialogService;
        private readonly IUIThreadHelper _uiThreadHelper;
        /// <summary>
        /// Incremented by each RefreshDocuments call; a load applies its results only if no newer
        /// call has started since. For example, if loads 1 and 2 overlap and load 1 finishes last,
        /// it sees 2 and returns without touching Documents.
        /// </summary>
        private int _refreshVersion;

        #region ObservableProperty

        /// <summary>
        /// Collection of customers.
        /// </summary>
        public ObservableCollection<Customer> Customers { get; } = new ObservableCollection<Customer>();

        /// <summary>
        /// Collection of documents.
        /// </summary>
        public ObservableCollection<DocumentModel> Documents { get; } = new ObservableCollection<DocumentModel>();

        /// <summary>
        /// Collection view for documents with sorting.
        /// </summary>
        public ICollectionView DocumentsView { get; }
        /// <summary>
        /// Search query.
        /// </summary>
        [ObservableProperty] private string searchQuery = string.Empty;
        /// <summary>
        /// Selected customer filter (cascading filter).
        /// </summary>
        [ObservableProperty] private Customer selectedCustomer;
        /// <summary>
        /// Selected document.
        /// </summary>
        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(PreviewCommand))]
        [NotifyCanExecuteChangedFor(nameof(ConfirmCommand))]
        private DocumentModel selectedDocument;

        #endregion

        #region Events

        /// <summary>
        /// Event invoked to request closing the window/dialog.
        /// </summary>
        public event Action<bool, Document> RequestClose;

        #endregion

        public DocumentECSearchViewModel(Customer customer = null)
        {
            _customerService = ServiceLocator.GetRequiredService<ICustomerService>();
            _documentService = ServiceLocator.GetRequiredService<IDocumentService>();
            _entityEventStore = ServiceLocator.GetRequiredService<IEntityEventStore>();
            _messageDialogService = ServiceLocator.GetRequiredService<IMessageDialogService>();
            _uiThreadHelper = ServiceLocator.GetRequiredService<IUIThreadHelper>();

            // The sort is applied to the collection's default view, so controls that bind to
            // Documents through that view show this ordering.
            DocumentsView = CollectionViewSource.GetDefaultView(Documents);

            // Set custom sorting for documents
            DocumentsView.SortDescriptions.Add(new SortDescription(nameof(DocumentModel.CreatedAt),
                ListSortDirection.Descending));
            // Live sorting is enabled only when the view supports it; it re-sorts an item when its
            // CreatedAt change is notified.
            if (DocumentsView is ICollectionViewLiveShaping liveView)
            {
                liveView.IsLiveSorting = true;
                liveView.LiveSortingProperties.Add(nameof(DocumentModel.CreatedAt));
            }

            // The generated setter calls OnSelectedCustomerChanged only when the value differs
            // from the current null. With a customer passed in, that starts load 1 and
            // InitializeAsync starts load 2, so load 1's results are discarded. With null, only
            // the initial load runs.
            SelectedCustomer = customer;

            // Initialize data
            _ = InitializeAsync();
        }

        #region DataInitialization

        private async Task InitializeAsync()
        {
            // The task is discarded by the constructor, which is why RefreshDocuments catches and
            // shows its own errors.
            await RefreshDataAsync();
        }

        /// <summary>
        /// Refreshes all data sources.
        /// </summary>
        private async Task RefreshDataAsync()
        {
            await RefreshDocuments();
        }

        #endregion

        #region DataRefresh

        /// <summary>
        /// Refreshes documents independently.
        /// </summary>
        private async Task RefreshDocuments()
        {
            // The version is taken before the await so the result can be compared with any refresh
            // that started while the query ran.
            var version = ++_refreshVersion;
            try
            {
                string[] documentIncludes =
                [
                    nameof(Document.Customer),
                    nameof(Document.DeliveryCustomerAddress),
                    nameof(Document.DocumentStatus)
                ];

                // Document type and confirmed status are fixed here; CustomerId is null when no
                // customer is selected.
                var documentFilter = new DocumentFilter
                {
                    DocumentTypeId = DocumentType.ECId,
                    CustomerId = SelectedCustomer?.Id,
                    DocumentStatusIds = [DocumentStatus.ConfirmedId]
                };

                var documents = await _documentService.GetAllAsync(documentFilter, documentIncludes);
                if (version != _refreshVersion) return;

                // Documents is bound to the UI, so it is cleared and refilled on the UI thread.
                _uiThreadHelper.RunOnUIThread(() =>
                {
                    // The Id is captured before Clear because new DocumentModel instances replace
                    // the old ones, so the selection has to be found again by Id, not by
                    // reference.
                    var selectedDocumentId = SelectedDocument?.Id;
                    Documents.Clear();

                    foreach (var document in documents)
                    {
                        Documents.Add(new DocumentModel(document));
                    }

                    // If the previous document is no longer in the results, the selection becomes
                    // null, which disables Preview and Confirm.
                    SelectedDocument = selectedDocumentId is null
                        ? null
                        : Documents.FirstOrDefault(s => s.Id == selectedDocumentId);
                });
            }
            catch (Exception ex)
            {
                // When the query fails, the error is shown and Documents keeps its previous
                // contents.
                _messageDialogService.Show(ex.Message, "Erro - DocumentECSearchViewModel.RefreshDocuments");
            }
        }

        /// <summary>
        /// Runs only on an actual change, so clearing an already empty filter does not reload.
        /// </summary>
        partial void OnSelectedCustomerChanged(Customer oldValue, Customer newValue)
        {
            _ = RefreshDocuments();
        }

        #endregion


        #region CustomerFilter

        /// <summary>
        /// Opens customer search dialog.
        /// </summary>
        [RelayCommand]
        public void CustomerSearch()
        {
            // Only active customers are offered for selection.
            CustomerFilter filter = new()
            {
                Active = true
            };

            var dialog = new CustomerSearchDialog(filter);
            var result = dialog.ShowDialog();

            // The filter is left unchanged when the dialog returns no result or no customer;
            // otherwise the assignment below triggers a reload.
            if (result is null || dialog.Result is null) return;
            
            SelectedCustomer = dialog.Result;
        }

        /// <summary>
        /// Clears the customer filter.
        /// </summary>
        [RelayCommand]
        public void CustomerClear()
        {
            SelectedCustomer = null;
        }

        #endregion
        #region Commands

        /// <summary>
        /// Cancels the operation and closes the window.
        /// </summary>
        [RelayCommand]
        public void Cancel()
        {
            // False with a null document tells the listener that nothing was chosen.
            RequestClose?.Invoke(false, null);
        }

        /// <summary>
        /// Opens preview dialog for selected document.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanPreview))]
        public void Preview()
        {
            if (SelectedDocument is null) return;

            // The dialog stays open unless the preview returns true. Id is assumed to have a value
            // for any listed document.
            if (new DocumentECPreviewDialog(SelectedDocument.Id!.Value).ShowDialog() != true) return;

            RequestClose?.Invoke(true, SelectedDocument.GetEntity());
        }

        private bool CanPreview()
        {
            // Reevaluated whenever SelectedDocument changes, because of the
            // NotifyCanExecuteChangedFor attributes on that field.
            return SelectedDocument is not null;
        }

        /// <summary>
        /// Confirms selection and closes window with DialogResult true.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanConfirm))]
        public void Confirm()
        {
            // Repeats the CanConfirm check for callers that execute the method directly.
            if (SelectedDocument is null) return;
            RequestClose?.Invoke(true, SelectedDocument.GetEntity());
        }

        private bool CanConfirm()
        {
            // Reevaluated whenever SelectedDocument changes, so Confirm is enabled only while a
            // document is selected.
            return SelectedDocument is not null;
        }

        #endregion
    }
}
