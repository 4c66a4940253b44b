/*
 * Button sets, icons and results for message dialogs; Ok, OkCancel, Warn and Stop are aliases
 * sharing their targets' values.
 */
namespace Shared.Ui.Enums;

public enum MessageDialogButton
{
    OK,
    OKCancel,
    YesNo,
    Close,
    Ok = OK,
    OkCancel = OKCancel,
}

public enum MessageDialogIcon
{
    None,
    Information,
    Question,
    Warning,
    Error,
    Warn = Warning,
    Stop = Error,
}

public enum MessageDialogResult
{
    None,
    OK,
    Cancel,
    Yes,
    No,
    Ok = OK,
}
