// Stand-in for the commercial grid component GridEvents, written for this project's pages.
using Microsoft.AspNetCore.Components;

namespace Syncfusion.Blazor.Grids;

/// <summary>Event callbacks of the enclosing SfGrid&lt;TValue&gt;. Renders nothing.</summary>
public class GridEvents<TValue> : ComponentBase, IDisposable
{
    [CascadingParameter] internal IGridHost Grid { get; set; }

    /// <summary>Raised when a row is double-clicked, with the row's record.</summary>
    [Parameter] public EventCallback<RecordDoubleClickEventArgs<TValue>> OnRecordDoubleClick { get; set; }

    protected override void OnInitialized() => Grid?.Register(this);

    public void Dispose() => Grid?.Unregister(this);
}
