namespace Shared.Ui;

/// <summary>Handed to the command that a picker field runs before it opens its own picker; <see cref="Cancel"/> keeps it closed.</summary>
public class OpenPickerContext
{
    public bool Cancel { get; set; }
}
