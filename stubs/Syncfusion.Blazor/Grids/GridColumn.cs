// Stand-in for the commercial grid component GridColumn, written for this project's pages.
using Microsoft.AspNetCore.Components;

namespace Syncfusion.Blazor.Grids;

/// <summary>One column of the enclosing SfGrid. It renders nothing; the grid reads these values.</summary>
public class GridColumn : ComponentBase, IDisposable
{
    [CascadingParameter] internal IGridHost Grid { get; set; }

    /// <summary>Property path of the value shown, dotted for nested objects ("Agente.RagioneSociale").</summary>
    [Parameter] public string Field { get; set; }
    [Parameter] public string HeaderText { get; set; }
    /// <summary>.NET format string applied with the current culture ("C2", "N2", "d", "dd/MM/yyyy").</summary>
    [Parameter] public string Format { get; set; }
    [Parameter] public TextAlign TextAlign { get; set; }
    [Parameter] public ColumnType Type { get; set; }
    /// <summary>CSS width; a bare number means pixels.</summary>
    [Parameter] public string Width { get; set; }
    /// <summary>Cell content; the context is the row's record.</summary>
    [Parameter] public RenderFragment<object> Template { get; set; }
    [Parameter] public bool AllowFiltering { get; set; } = true;
    [Parameter] public bool AllowSorting { get; set; } = true;

    protected override void OnInitialized() => Grid?.Register(this);

    public void Dispose() => Grid?.Unregister(this);
}
