/*
 * Copies the given settings into observable fields for editing. Each field change re-evaluates
 * whether Save is enabled. Save passes true and a new ClientSettings with the address trimmed
 * through RequestClose. Cancel passes false and null.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Shared.Client.Interfaces;
using Shared.Client.Settings;

namespace Shared.Client.ViewModels;

/// <summary>Edits a copy of the client settings; <see cref="RequestClose"/> hands back the new settings, or none when cancelled.</summary>
public partial class ConfigurationViewModel : ObservableObject
{
    /// <summary>
    /// Set by the view before showing; while it is null, Save and Cancel do nothing.
    /// </summary>
    public Action<bool, IClientSettings?>? RequestClose { get; set; }

    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(SaveCommand))] private string serverAddress;
    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(SaveCommand))] private int serverPort;
    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(SaveCommand))] private Guid? terminalId;

    public ConfigurationViewModel(IClientSettings settings)
    {
        serverAddress = settings.ServerAddress;
        serverPort = settings.ServerPort;
        terminalId = settings.TerminalId;
    }

    /// <summary>
    /// The port must be 1 to 65535, so 0 or 70000 disables Save. A whitespace-only address or an
    /// absent terminal id also disables it.
    /// </summary>
    private bool CanSave() =>
        !string.IsNullOrWhiteSpace(ServerAddress) && ServerPort is > 0 and <= 65535 && TerminalId.HasValue;

    [RelayCommand(CanExecute = nameof(CanSave))]
    private void Save()
    {
        RequestClose?.Invoke(true, new ClientSettings
        {
            ServerAddress = ServerAddress.Trim(),
            ServerPort = ServerPort,
            TerminalId = TerminalId
        });
    }

    [RelayCommand]
    private void Cancel()
    {
        RequestClose?.Invoke(false, null);
    }
}
