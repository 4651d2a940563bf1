// Stand-in plumbing for the commercial grid component SfGrid: the link through which the child
// components (GridColumn, GridEvents, the settings) register with the grid, written for this project's pages.
namespace Syncfusion.Blazor.Grids;

internal interface IGridHost
{
    void Register(object part);
    void Unregister(object part);
}
