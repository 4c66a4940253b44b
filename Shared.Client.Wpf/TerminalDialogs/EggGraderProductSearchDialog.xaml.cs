/*
 * Picks an egg grader product through a modal search. The view model, built with optional
 * includes, is set as DataContext before the XAML loads. Its RequestClose result fills Result and
 * DialogResult.
 */
using EntityEggGraderProduct = Shared.Common.Entities.EggGraderProduct;
using Shared.Wpf.Components;
using Shared.Client.ViewModels;

namespace Shared.Client.Wpf.TerminalDialogs;


public partial class EggGraderProductSearchDialog : TerminalDialog
{

    public EntityEggGraderProduct? Result = null;

    public EggGraderProductSearchDialog(string[]? includes = null)
    {
        var viewModel = new EggGraderProductSearchViewModel(includes);
        DataContext = viewModel;
        viewModel.RequestClose += (hasResult, result) => ViewModel_RequestClose(hasResult, result);
        // Ties the view model's disposal to the window's Closed event.
        Closed += (_, _) => viewModel.Dispose();

        InitializeComponent();
    }

    private void ViewModel_RequestClose(bool hasResult, EntityEggGraderProduct? result)
    {
        Result = result;
        DialogResult = hasResult;
    }

}
