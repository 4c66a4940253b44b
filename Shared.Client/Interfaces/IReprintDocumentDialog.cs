namespace Shared.Client.Interfaces;

/// <summary>The dialog that reprints a document of a <see cref="ViewModels.ReprintDocumentViewModel"/>.</summary>
public interface IReprintDocumentDialog
{
    bool? ShowDialog();
}
