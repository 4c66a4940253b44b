/*
 * Declares modal messages with an optional caption, button set and icon, plus an error shortcut,
 * each returning a MessageDialogResult.
 */
using Shared.Ui.Enums;

namespace Shared.Ui.Interfaces;

/// <summary>Modal messages and questions to the user.</summary>
public interface IMessageDialogService
{
    MessageDialogResult Show(string message, string caption = "", MessageDialogButton button = MessageDialogButton.OK, MessageDialogIcon icon = MessageDialogIcon.None);

    MessageDialogResult ShowError(string message, string caption = "");
}
