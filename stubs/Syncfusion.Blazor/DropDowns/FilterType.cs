// Stand-in for the commercial dropdown FilterType enum, written for this project's pages.
namespace Syncfusion.Blazor.DropDowns;

/// <summary>How the filter box of SfDropDownList matches the typed text against the item texts.</summary>
public enum FilterType
{
    StartsWith,
    Contains
}
