// Stand-in for the commercial grid enums of the same names (TextAlign, ColumnType, SelectionType,
// SortDirection, FilterType), written for this project's pages: only the members they use.
namespace Syncfusion.Blazor.Grids;

/// <summary>Horizontal alignment of a column's header and cells.</summary>
public enum TextAlign { Left, Right, Center, Justify }

/// <summary>Column kind. CheckBox makes the selection checkbox column; the others are informative.</summary>
public enum ColumnType { None, Double, Decimal, CheckBox }

/// <summary>Whether one or many rows can be selected.</summary>
public enum SelectionType { Single, Multiple }

/// <summary>Sort order of a column.</summary>
public enum SortDirection { Ascending, Descending }

/// <summary>Kind of filter UI; every kind renders the same text box per column here.</summary>
public enum FilterType { Menu, Excel }
