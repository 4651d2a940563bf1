// Stand-in for the commercial grid components GridFilterSettings, GridPageSettings and
// GridSelectionSettings, written for this project's pages. They render nothing; the grid reads them.
using Microsoft.AspNetCore.Components;

namespace Syncfusion.Blazor.Grids;

/// <summary>Filter settings of the enclosing SfGrid.</summary>
public class GridFilterSettings : ComponentBase, IDisposable
{
    [CascadingParameter] internal IGridHost Grid { get; set; }

    [Parameter] public FilterType Type { get; set; }

    protected override void OnInitialized() => Grid?.Register(this);

    public void Dispose() => Grid?.Unregister(this);
}

/// <summary>Pager settings of the enclosing SfGrid.</summary>
public class GridPageSettings : ComponentBase, IDisposable
{
    [CascadingParameter] internal IGridHost Grid { get; set; }

    [Parameter] public int PageSize { get; set; } = 12;
    /// <summary>true shows a page-size dropdown in the pager.</summary>
    [Parameter] public object PageSizes { get; set; }

    protected override void OnInitialized() => Grid?.Register(this);

    public void Dispose() => Grid?.Unregister(this);
}

/// <summary>Selection settings of the enclosing SfGrid.</summary>
public class GridSelectionSettings : ComponentBase, IDisposable
{
    [CascadingParameter] internal IGridHost Grid { get; set; }

    [Parameter] public SelectionType Type { get; set; }
    /// <summary>Rows are selected only through the checkbox column, not by clicking the row.</summary>
    [Parameter] public bool CheckboxOnly { get; set; }
    /// <summary>Selection survives paging, sorting and filtering.</summary>
    [Parameter] public bool PersistSelection { get; set; }

    protected override void OnInitialized() => Grid?.Register(this);

    public void Dispose() => Grid?.Unregister(this);
}
