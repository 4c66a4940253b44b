/*
 * Confirms a supply batch's cracked and dirty egg quantities through the production run service.
 * The quantities start from the batch model, and Confirm is enabled only while both are zero or
 * more. Confirm sends the run, batch and supply batch ids with the quantities. It closes with true
 * only after the call succeeds, and shows any error without closing. Cancel closes with false.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Shared.Common.Models;
using Shared.DI.Infrastructure;
using Shared.Interfaces;
using Shared.Ui.Enums;
using Shared.Ui.Interfaces;

namespace Shared.Client.Wpf.ViewModels;

/// <summary>
/// Confirms a supply's share of a production batch with its cracked and dirty egg quantities.
/// </summary>
public partial class ProductionSupplyBatchConfirmationViewModel : ObservableObject
{
    private readonly IMessageDialogService _messageDialogService;
    private readonly IProductionRunService _productionRunService;

    public event Action<bool>? RequestClose;

    public ProductionRunSupplyBatchModel ProductionRunSupplyBatch { get; }

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(ConfirmCommand))]
    private decimal crackedQuantity;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(ConfirmCommand))]
    private decimal dirtyQuantity;

    public ProductionSupplyBatchConfirmationViewModel(ProductionRunSupplyBatchModel productionRunSupplyBatch)
    {
        _messageDialogService = ServiceLocator.GetRequiredService<IMessageDialogService>();
        _productionRunService = ServiceLocator.GetRequiredService<IProductionRunService>();

        ProductionRunSupplyBatch = productionRunSupplyBatch;
        // The generated backing fields are seeded directly. The constructor needs no change
        // notifications, since nothing is bound yet.
        crackedQuantity = productionRunSupplyBatch.CrackedQuantity;
        dirtyQuantity = productionRunSupplyBatch.DirtyQuantity;
    }

    [RelayCommand(CanExecute = nameof(CanConfirm))]
    private async Task Confirm()
    {
        try
        {
            // Reading .Value on a missing id throws InvalidOperationException. The catch below
            // turns that, like any service failure, into an error dialog, and the window stays
            // open.
            await _productionRunService.ConfirmSupplyBatchAsync(
                ProductionRunSupplyBatch.ProductionRunSupply.ProductionRunId!.Value,
                ProductionRunSupplyBatch.ProductionBatchId!.Value,
                ProductionRunSupplyBatch.Id!.Value,
                CrackedQuantity,
                DirtyQuantity);

            RequestClose?.Invoke(true);
        }
        catch (Exception ex)
        {
            _messageDialogService.Show($"Erro ao confirmar: {ex.Message}", "Erro", MessageDialogButton.OK, MessageDialogIcon.Error);
        }
    }

    private bool CanConfirm()
    {
        // Zero is allowed. A negative value in either field disables Confirm.
        return CrackedQuantity >= 0 && DirtyQuantity >= 0;
    }

    [RelayCommand]
    private void Cancel()
    {
        RequestClose?.Invoke(false);
    }
}
