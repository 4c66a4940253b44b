namespace Shared.Client.Interfaces;

/// <summary>Short messages that close by themselves.</summary>
public interface IToastManager
{
    void Show(string message, string title = "", string area = "");

    void ShowError(string message, string title = "", string area = "");
}
