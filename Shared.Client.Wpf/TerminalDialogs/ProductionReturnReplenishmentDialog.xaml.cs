/*
 * Lets the user choose the location a stock level's quantity is returned to. The location the
 * stock came from is preselected. The constructor shows that location alone at first, so Confirm
 * works right away. InitializeAsync, started without awaiting, then replaces the list with the
 * locations that hold stock, minus the stock level's own location, and reselects the previous
 * location there. If the previous location is not in that list, it is put back at the top. Confirm
 * returns the chosen destination with the quantity passed in unchanged. Cancel leaves Result null.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Shared.Common.Entities;
using Shared.Common.Filters;
using Shared.Common.Models;
using Shared.DI.Infrastructure;
using Shared.Interfaces;
using Shared.Ui.Enums;
using Shared.Ui.Interfaces;
using Shared.Wpf.Components;
using System.Collections.ObjectModel;

namespace Shared.Client.Wpf.TerminalDialogs;

/// <summary>
/// Chooses where a replenished stock level goes back to, starting from the location it came from.
/// </summary>
[ObservableObject]
public partial class ProductionReturnReplenishmentDialog : TerminalDialog
{
    private readonly ILocationService _locationService;
    private readonly IMessageDialogService _messageDialogService;
    private readonly IUIThreadHelper _uiThreadHelper;

    private readonly Location _previousLocation;

    public (Location Destination, decimal Quantity)? Result { get; private set; }

    public StockLevel StockLevel { get; }

    public decimal Quantity { get; }

    [ObservableProperty]
    private ObservableCollection<Location> destinationLocations = [];

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(ConfirmCommand))]
    private Location? selectedDestinationLocation;

    public ProductionReturnReplenishmentDialog(StockLevel stockLevel, Location previousLocation, decimal quantity)
    {
        InitializeComponent();

        _locationService = ServiceLocator.GetRequiredService<ILocationService>();
        _messageDialogService = ServiceLocator.GetRequiredService<IMessageDialogService>();
        _uiThreadHelper = ServiceLocator.GetRequiredService<IUIThreadHelper>();

        _previousLocation = previousLocation;
        StockLevel = stockLevel;
        Quantity = quantity;

        // Seeding the list and the selection before the load means the dialog is usable at once,
        // even if the load fails or is slow.
        DestinationLocations.Add(previousLocation);
        SelectedDestinationLocation = previousLocation;

        DataContext = this;

        _ = InitializeAsync();
    }

    private async Task InitializeAsync()
    {
        try
        {
            List<Location> locations = await _locationService.GetAllAsync(new LocationFilter
            {
                HasStock = true
            });

            // The service result is applied through the UI thread helper, because the bound
            // ObservableCollection and the selection must change on the UI thread.
            _uiThreadHelper.RunOnUIThread(() =>
            {
                DestinationLocations.Clear();
                foreach (Location location in locations.Where(l => l.Id != StockLevel.Location?.Id))
                {
                    DestinationLocations.Add(location);
                }

                // The match is by Id, because the loaded list holds new instances and not the
                // object passed in.
                SelectedDestinationLocation = DestinationLocations.FirstOrDefault(l => l.Id == _previousLocation.Id);
                // For example, the previous location is missing when it holds no stock or is the
                // stock level's own location. It is then inserted first and selected, so the
                // default choice survives the reload.
                if (SelectedDestinationLocation == null)
                {
                    DestinationLocations.Insert(0, _previousLocation);
                    SelectedDestinationLocation = _previousLocation;
                }
            });
        }
        catch (Exception ex)
        {
            _messageDialogService.Show($"Erro ao inicializar: {ex.Message}", "Erro", MessageDialogButton.OK, MessageDialogIcon.Error);
        }
    }

    [RelayCommand(CanExecute = nameof(CanConfirm))]
    private void Confirm()
    {
        // CanConfirm ensures the selection is not null here.
        Result = (SelectedDestinationLocation!, Quantity);
        DialogResult = true;
    }

    private bool CanConfirm()
    {
        return SelectedDestinationLocation != null;
    }

    [RelayCommand]
    private void Cancel()
    {
        DialogResult = false;
    }
}
