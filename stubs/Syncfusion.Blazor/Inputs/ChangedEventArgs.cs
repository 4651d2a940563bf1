// Stand-in for the commercial ChangedEventArgs of SfTextBox, written for this project's pages.
namespace Syncfusion.Blazor.Inputs;

/// <summary>Raised by SfTextBox.ValueChange after the text was committed (change event).</summary>
public class ChangedEventArgs
{
    public string Value { get; set; }
    public string PreviousValue { get; set; }
    public bool IsInteracted { get; set; }
}
