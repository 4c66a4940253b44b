namespace Shared.Client.Interfaces;

/// <summary>The dialog that reprints the pallet labels of a <see cref="ViewModels.ReprintLabelsViewModel"/>.</summary>
public interface IReprintLabelsDialog
{
    bool? ShowDialog();
}
