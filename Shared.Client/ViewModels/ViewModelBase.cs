using CommunityToolkit.Mvvm.ComponentModel;

namespace Shared.Client.ViewModels;

/// <summary>Base of the terminal screens: the view calls <see cref="EnsureInitializedAsync"/> once it shows the screen.</summary>
public abstract partial class ViewModelBase : ObservableObject, IDisposable
{
    [ObservableProperty]
    private bool isBusy;

    public bool IsInitialized { get; private set; }

    public async Task EnsureInitializedAsync()
    {
        if (IsInitialized)
        {
            return;
        }

        await InitializeAsync();
        IsInitialized = true;
    }

    protected virtual Task InitializeAsync() => Task.CompletedTask;

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
    }
}
