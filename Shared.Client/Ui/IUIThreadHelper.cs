namespace Shared.Ui.Interfaces;

/// <summary>Runs work on the user interface thread.</summary>
public interface IUIThreadHelper
{
    void RunOnUIThread(Action action);

    Task RunOnUIThreadAsync(Action action);

    Task RunOnUIThreadAsync(Func<Task> action);
}
