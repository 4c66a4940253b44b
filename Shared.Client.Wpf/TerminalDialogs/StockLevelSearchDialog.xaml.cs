/*
 * Builds its own search view model from the inventory filter; when that view model raises
 * RequestClose, the chosen stock level is stored in Result and DialogResult is set from the flag,
 * ending a ShowDialog call.
 */
using System.Windows;
using Shared.Client.Wpf.ViewModels;
using Shared.Common.Filters;
using Shared.Common.Models;
using Shared.Wpf.Components;

namespace Shared.Client.Wpf.TerminalDialogs;

/// <summary>
/// Search and select dialog for stock levels
/// </summary>
public partial class StockLevelSearchDialog : TerminalDialog
{
    public StockLevel Result;

    public StockLevelSearchDialog(InventoryFilter filter)
    {
        InitializeComponent();
        var viewModel = new StockLevelSearchViewModel(filter);
        DataContext = viewModel;

        viewModel.RequestClose += ViewModel_RequestClose;
    }

    private void ViewModel_RequestClose(bool hasResult, StockLevel result)
    {
        // Result is stored even when hasResult is false, so callers should check DialogResult
        // first.
        Result = result;
        DialogResult = hasResult;
    }
}
