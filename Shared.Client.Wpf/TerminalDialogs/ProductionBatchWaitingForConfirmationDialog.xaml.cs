/*
 * A WPF terminal dialog that waits until one production batch has both its byproducts and its
 * finished goods confirmed, then closes itself with a true result. The constructor resolves
 * services, binds the view to the dialog itself, and subscribes to production-run update events so
 * that each update reloads the batch. It then starts two tasks without awaiting them: the first
 * load, and a 30-second timer that enables force close. Cancel closes with false, and force close
 * closes with true.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Shared.Common.Entities;
using Shared.Common.Models;
using Shared.DI.Infrastructure;
using Shared.Events;
using Shared.Events.Interfaces;
using Shared.Interfaces;
using Shared.Ui.Interfaces;
using Shared.Util;
using Shared.Wpf.Components;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Shared.Client.Wpf.TerminalDialogs;

[ObservableObject]
public partial class ProductionBatchWaitingForConfirmationDialog : TerminalDialog
{
    /// <summary>
    /// Resolved from the service locator in the constructor, so these stay null when the
    /// constructor exits early in design mode.
    /// </summary>
    private readonly IEntityEventStore _entityEventStore;
    private readonly IMessageDialogService _messageDialogService;
    private readonly IProductionBatchService _productionBatchService;
    private readonly IProductionRunService _productionRunService;
    private readonly IUIThreadHelper _uiThreadHelper;

    /// <summary>
    /// Fixed at construction and used by every refresh to find the run and the batch inside it.
    /// </summary>
    private readonly Guid _productionRunId;
    private readonly Guid _productionBatchId;

    [ObservableProperty]
    private ProductionRunModel productionRunModel;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(ConfirmByproductsCommand))]
    private ProductionBatchModel productionBatchModel;

    /// <summary>
    /// Stays false until StartForceCloseDelayAsync finishes, and each change re-evaluates
    /// CanForceClose.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(ForceCloseCommand))]
    private bool isForceCloseEnabled = false;

    /// <summary>
    /// Initializes the dialog for a specific production batch.
    /// </summary>
    /// <param name="productionRunId">The production run identifier.</param>
    /// <param name="productionBatchId">The production batch identifier.</param>
    public ProductionBatchWaitingForConfirmationDialog(Guid productionRunId, Guid productionBatchId)
    {
        InitializeComponent();

        // In the designer nothing is resolved, subscribed or loaded.
        if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(new System.Windows.DependencyObject()))
        {
            // return if in design mode
            return;
        }

        _entityEventStore = ServiceLocator.GetRequiredService<IEntityEventStore>();
        _messageDialogService = ServiceLocator.GetRequiredService<IMessageDialogService>();
        _productionBatchService = ServiceLocator.GetRequiredService<IProductionBatchService>();
        _productionRunService = ServiceLocator.GetRequiredService<IProductionRunService>();
        _uiThreadHelper = ServiceLocator.GetRequiredService<IUIThreadHelper>();

        _productionRunId = productionRunId;
        _productionBatchId = productionBatchId;

        DataContext = this;

        // The handler is not filtered by run id, so an update to any production run reloads this
        // batch. A failed reload shows a message but leaves the dialog open.
        var productionRunUpdatedHandler = _entityEventStore.RegisterHandler<EntityUpdatedEvent<ProductionRun>>(
        async (evt) =>
        {
            try
            {
                await RefreshProductionBatchAsync();
            }
            catch (Exception ex)
            {
                _messageDialogService.Show(ex.Message, "Erro - ProductionBatchWaitingForConfirmationDialog.RefreshProductionBatchAsync");
            }
        });
        // Disposing on Closed stops reloads for a window that is already gone.
        Closed += (_, _) => productionRunUpdatedHandler.Dispose();

        // Neither task is awaited. InitializeAsync catches its own failures and closes the dialog
        // with false.
        StartForceCloseDelayAsync();
        InitializeAsync();
    }

    #region Private methods
    /// <summary>
    /// Initializes the dialog by loading production batch information.
    /// </summary>
    private async Task InitializeAsync()
    {
        try
        {
            await RefreshProductionBatchAsync();
        }
        catch (Exception ex)
        {
            _messageDialogService.Show(
                $"Error ao inicializar: {ex.Message}",
                "Erro",
                Shared.Ui.Enums.MessageDialogButton.OK,
                Shared.Ui.Enums.MessageDialogIcon.Error);
            DialogResult = false;
        }
    }

    /// <summary>
    /// Starts the delay for enabling force close after a timeout.
    /// </summary>
    private async Task StartForceCloseDelayAsync()
    {
        await Task.Delay(TimeSpan.FromSeconds(30));
        IsForceCloseEnabled = true;
    }

    /// <summary>
    /// Refreshes the production batch model with current data.
    /// </summary>
    private async Task RefreshProductionBatchAsync()
    {
        // Throws when the run is missing, so both callers report the error through their catch
        // blocks.
        var productionRun = await _productionRunService.FindByIdAsync(_productionRunId, ProductionRunUtil.Includes);

        if (productionRun == null)
        {
            throw new Exception("Produção não encontrada.");
        }

        var productionRunModel = new ProductionRunModel(productionRun);
        // Builds a new model on every refresh and picks the batch from the run's batches by id.
        var productionBatchModel = productionRunModel.ProductionBatches.FirstOrDefault(pb => pb.Id == _productionBatchId);

        if (productionBatchModel == null)
        {
            throw new Exception("Lote de produção não encontrado.");
        }

        // The bound property and DialogResult belong to the window, so they are set on the UI
        // thread even when the refresh comes from an event.
        _uiThreadHelper.RunOnUIThread(() =>
        {
            ProductionBatchModel = productionBatchModel;

            // Auto-close if confirmations are complete
            if (ProductionBatchModel.ByproductsConfirmed && ProductionBatchModel.FinishedGoodsConfirmed)
            {
                // Closes with true only when both flags are set. Otherwise the dialog keeps
                // waiting for the next update.
                DialogResult = true;
            }
        });
    }

    [RelayCommand(CanExecute = nameof(CanConfirmByproducts))]
    private async Task ConfirmByproducts()
    {
        if (ProductionBatchModel == null)
        {
            return;
        }

        try
        {
            // The model is not updated here. A new state appears only when an update event
            // triggers RefreshProductionBatchAsync.
            await _productionRunService.ConfirmBatchByproductsAsync(
                ProductionBatchModel.ProductionRunId!.Value,
                ProductionBatchModel.Id!.Value);
        }
        catch (Exception ex)
        {
            _messageDialogService.Show(
                $"Erro: {ex.Message}",
                "Erro",
                Shared.Ui.Enums.MessageDialogButton.OK,
                Shared.Ui.Enums.MessageDialogIcon.Error);
        }
    }

    /// <summary>
    /// True whenever a batch is loaded, even if its byproducts are already confirmed. The command
    /// is re-checked each time ProductionBatchModel is assigned.
    /// </summary>
    private bool CanConfirmByproducts()
    {
        if (ProductionBatchModel == null)
        {
            return false;
        }

        return true;
    }

    [RelayCommand()]
    private void Cancel()
    {
        DialogResult = false;
    }

    [RelayCommand(CanExecute = nameof(CanForceClose))]
    private void ForceClose()
    {
        // Gives the same true result as auto-close, even while confirmations are still incomplete.
        DialogResult = true;
    }

    private bool CanForceClose()
    {
        if (IsForceCloseEnabled == false)
        {
            return false;
        }

        return true;
    }
    #endregion
}
