// Stand-in for the commercial dropdown ChangeEventArgs, written for this project's pages.
namespace Syncfusion.Blazor.DropDowns;

/// <summary>Raised by the dropdown list and the autocomplete (ValueChange) when the user picks a value.</summary>
public class ChangeEventArgs<TValue, TItem>
{
    /// <summary>The new value (default when the selection was cleared).</summary>
    public TValue Value { get; set; }
    /// <summary>The DataSource item of the new value; null when none matches.</summary>
    public TItem ItemData { get; set; }
    public TValue PreviousValue { get; set; }
    public TItem PreviousItemData { get; set; }
    public bool IsInteracted { get; set; }
}
