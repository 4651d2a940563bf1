// Stand-in for the commercial grid event-args types of the same names (RecordClickEventArgs,
// RecordDoubleClickEventArgs), written for this project's pages.
namespace Syncfusion.Blazor.Grids;

/// <summary>Data of a click on a grid row.</summary>
public class RecordClickEventArgs<T>
{
    /// <summary>The record shown in the row.</summary>
    public T RowData { get; set; }
}

/// <summary>Data of a double-click on a grid row.</summary>
public class RecordDoubleClickEventArgs<T> : RecordClickEventArgs<T>
{
}
