// Stand-in for the commercial grid component GridColumns, written for this project's pages.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Grids;

/// <summary>Holds the GridColumn children of an SfGrid; renders nothing of its own.</summary>
public class GridColumns : ComponentBase
{
    [Parameter] public RenderFragment ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder) => builder.AddContent(0, ChildContent);
}
