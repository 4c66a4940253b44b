namespace Shared.Wpf.Interfaces;

/// <summary>A view model that takes the text that a scanner (keyboard wedge) types, one code at a time.</summary>
public interface ITextInputHandler
{
    Task HandleTextInputAsync(string text);
}
