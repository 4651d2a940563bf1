// Stand-in for the commercial grid component SfGrid, written for this project's pages.
// It renders a plain HTML table of DataSource with the registered columns, and pages, sorts,
// filters and selects rows itself.
using System.Collections.Concurrent;
using System.Globalization;
using System.Reflection;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Syncfusion.Blazor.Grids;

/// <summary>A data grid over <see cref="DataSource"/>.</summary>
public class SfGrid<TValue> : ComponentBase, IGridHost
{
    private static readonly int[] DefaultPageSizes = { 10, 20, 50, 100 };
    private static readonly ConcurrentDictionary<(Type, string), PropertyInfo> Properties = new();

    private readonly List<GridColumn> columns = new();
    private readonly HashSet<object> selected = new(ReferenceEqualityComparer.Instance);
    private readonly Dictionary<GridColumn, string> filters = new();
    private GridPageSettings pageSettings;
    private GridSelectionSettings selectionSettings;
    private GridFilterSettings filterSettings;
    private GridEvents<TValue> events;
    private string sortField;
    private SortDirection sortDirection;
    private int currentPage = 1;
    private int? chosenPageSize;
    private bool initialized;

    [Parameter] public IEnumerable<TValue> DataSource { get; set; }
    [Parameter] public bool AllowPaging { get; set; }
    [Parameter] public bool AllowSorting { get; set; }
    [Parameter] public bool AllowFiltering { get; set; }
    [Parameter] public bool AllowSelection { get; set; } = true;
    [Parameter] public bool AllowTextWrap { get; set; }
    /// <summary>GridColumns, GridEvents and the settings components.</summary>
    [Parameter] public RenderFragment ChildContent { get; set; }
    /// <summary>Other HTML attributes, put on the outer div.</summary>
    [Parameter(CaptureUnmatchedValues = true)] public IReadOnlyDictionary<string, object> HtmlAttributes { get; set; }

    /// <summary>The selected records that are in DataSource, in DataSource order (on every page when the selection persists).</summary>
    public Task<List<TValue>> GetSelectedRecordsAsync() => Task.FromResult(SelectedRecords);

    /// <summary>The selected records still in DataSource, in its order.</summary>
    public List<TValue> SelectedRecords => Rows().Where(r => r is not null && selected.Contains(r)).ToList();

    /// <summary>Deselects every row.</summary>
    public Task ClearSelectionAsync()
    {
        selected.Clear();
        return RenderAgain();
    }

    /// <summary>Shows DataSource again as it is now; sorting, filters, page and selection are kept.</summary>
    public Task Refresh(bool resetState = false) => RenderAgain();

    /// <summary>Sorts the rows by the value at the given property path.</summary>
    public Task SortColumnAsync(string columnName, SortDirection direction)
    {
        sortField = columnName;
        sortDirection = direction;
        return RenderAgain();
    }

    void IGridHost.Register(object part)
    {
        switch (part)
        {
            case GridColumn c: if (!columns.Contains(c)) columns.Add(c); break;
            case GridPageSettings p: pageSettings = p; break;
            case GridSelectionSettings s: selectionSettings = s; break;
            case GridFilterSettings f: filterSettings = f; break;
            case GridEvents<TValue> e: events = e; break;
        }
        _ = RenderAgain();
    }

    void IGridHost.Unregister(object part)
    {
        if (part is GridColumn c) { columns.Remove(c); filters.Remove(c); }
        if (ReferenceEquals(part, pageSettings)) pageSettings = null;
        if (ReferenceEquals(part, selectionSettings)) selectionSettings = null;
        if (ReferenceEquals(part, filterSettings)) filterSettings = null;
        if (ReferenceEquals(part, events)) events = null;
        _ = RenderAgain();
    }

    protected override void OnInitialized() => initialized = true;

    // A grid created with new() and never rendered has no renderer: calls on it only change state.
    private Task RenderAgain() => initialized ? InvokeAsync(StateHasChanged) : Task.CompletedTask;

    private IEnumerable<TValue> Rows() => DataSource ?? Enumerable.Empty<TValue>();
    private bool Multiple => selectionSettings?.Type == SelectionType.Multiple;
    private bool Persist => selectionSettings?.PersistSelection == true;
    private int PageSize => Math.Max(1, chosenPageSize ?? pageSettings?.PageSize ?? 12);

    private List<TValue> View()
    {
        IEnumerable<TValue> rows = Rows();
        if (AllowFiltering)
        {
            foreach (var (column, text) in filters)
            {
                // Here a non-empty filter keeps rows whose formatted cell text contains the typed
                // text, ignoring case. Syncfusion's filter bar by default matches text columns by
                // starts-with and number columns by equality.
                if (!string.IsNullOrEmpty(text))
                    rows = rows.Where(r => Display(column, r).Contains(text, StringComparison.CurrentCultureIgnoreCase));
            }
        }
        if (!string.IsNullOrEmpty(sortField))
        {
            var field = sortField;
            rows = sortDirection == SortDirection.Descending
                ? rows.OrderByDescending(r => GetValue(r, field), ValueComparer.Instance)
                : rows.OrderBy(r => GetValue(r, field), ValueComparer.Instance);
        }
        return rows.ToList();
    }

    private static object GetValue(object row, string path)
    {
        object value = row;
        foreach (var name in path.Split('.'))
        {
            if (value is null) return null;
            var property = Properties.GetOrAdd((value.GetType(), name),
                key => key.Item1.GetProperty(key.Item2, BindingFlags.Public | BindingFlags.Instance));
            if (property is null) return null;
            value = property.GetValue(value);
        }
        return value;
    }

    private static string Display(GridColumn column, object row)
    {
        if (string.IsNullOrEmpty(column.Field)) return string.Empty;
        var value = GetValue(row, column.Field);
        if (value is IFormattable formattable && !string.IsNullOrEmpty(column.Format))
            return formattable.ToString(column.Format, CultureInfo.CurrentCulture);
        return Convert.ToString(value, CultureInfo.CurrentCulture) ?? string.Empty;
    }

    private string CellStyle(GridColumn column)
    {
        var style = "text-align:" + column.TextAlign.ToString().ToLowerInvariant() + ";";
        return AllowTextWrap ? style + "white-space:normal;overflow-wrap:anywhere;"
                             : style + "white-space:nowrap;overflow:hidden;text-overflow:ellipsis;";
    }

    private static string WidthStyle(GridColumn column)
    {
        if (string.IsNullOrWhiteSpace(column.Width)) return string.Empty;
        var width = column.Width.Trim();
        return "width:" + (double.TryParse(width, NumberStyles.Float, CultureInfo.InvariantCulture, out _) ? width + "px" : width) + ";";
    }

    private void ViewChanged()
    {
        if (!Persist) selected.Clear();
    }

    private void SetSelected(TValue row, bool on)
    {
        if (row is null) return;
        if (on && !Multiple) selected.Clear();
        if (on) selected.Add(row); else selected.Remove(row);
    }

    // A row click selects unless selection is off or only the checkbox column selects.
    private void OnRowClick(TValue row)
    {
        if (!AllowSelection || selectionSettings?.CheckboxOnly == true) return;
        if (Multiple) SetSelected(row, !selected.Contains(row));
        else SetSelected(row, true);
    }

    private Task OnRowDoubleClick(TValue row)
        => events?.OnRecordDoubleClick.InvokeAsync(new RecordDoubleClickEventArgs<TValue> { RowData = row }) ?? Task.CompletedTask;

    private void OnHeaderClick(GridColumn column)
    {
        // In this stub, clicking a header that is already sorted only switches between ascending
        // and descending. Syncfusion's grid by default clears that column's sort on the next click
        // after descending.
        if (sortField == column.Field && sortDirection == SortDirection.Ascending)
            sortDirection = SortDirection.Descending;
        else
        {
            sortField = column.Field;
            sortDirection = SortDirection.Ascending;
        }
        ViewChanged();
    }

    private void OnFilter(GridColumn column, ChangeEventArgs e)
    {
        filters[column] = e.Value?.ToString() ?? string.Empty;
        currentPage = 1;
        ViewChanged();
    }

    private void GoToPage(int page)
    {
        currentPage = page;
        ViewChanged();
    }

    private void OnPageSize(ChangeEventArgs e)
    {
        if (int.TryParse(e.Value?.ToString(), out var size) && size > 0) chosenPageSize = size;
        currentPage = 1;
        ViewChanged();
    }

    private static bool IsChecked(ChangeEventArgs e) => e.Value is bool b ? b : bool.TryParse(e.Value?.ToString(), out var v) && v;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var view = View();
        var total = view.Count;
        var pageCount = AllowPaging ? Math.Max(1, (total + PageSize - 1) / PageSize) : 1;
        currentPage = Math.Clamp(currentPage, 1, pageCount);
        var shown = AllowPaging ? view.Skip((currentPage - 1) * PageSize).Take(PageSize).ToList() : view;
        var cols = columns.ToList();
        var canSelect = AllowSelection;

        builder.OpenElement(0, "div");
        builder.AddMultipleAttributes(1, HtmlAttributes);
        var extraClass = HtmlAttributes != null && HtmlAttributes.TryGetValue("class", out var c) ? " " + c : string.Empty;
        builder.AddAttribute(2, "class", "e-grid" + extraClass);

        builder.OpenComponent<CascadingValue<IGridHost>>(3);
        builder.AddComponentParameter(4, "Value", this);
        builder.AddComponentParameter(5, "IsFixed", true);
        builder.AddComponentParameter(6, "ChildContent", ChildContent);
        builder.CloseComponent();

        builder.OpenElement(10, "table");
        builder.AddAttribute(11, "class", "table table-sm table-hover e-table" + (AllowTextWrap ? " e-wrap" : string.Empty));
        builder.AddAttribute(12, "style", "table-layout:fixed;width:100%;");

        // Header row: titles, sort toggles, select-all checkbox.
        builder.OpenElement(20, "thead");
        builder.OpenElement(21, "tr");
        builder.AddAttribute(22, "class", "e-columnheader");
        foreach (var column in cols)
        {
            var sortable = AllowSorting && column.AllowSorting && !string.IsNullOrEmpty(column.Field) && column.Type != ColumnType.CheckBox;
            var sorted = sortable && sortField == column.Field;
            builder.OpenElement(23, "th");
            builder.AddAttribute(24, "class", "e-headercell"
                + (sortable ? " e-sortable" : string.Empty)
                + (sorted ? (sortDirection == SortDirection.Ascending ? " e-ascending" : " e-descending") : string.Empty));
            builder.AddAttribute(25, "style", WidthStyle(column) + CellStyle(column) + (sortable ? "cursor:pointer;" : string.Empty));
            builder.AddAttribute(26, "data-field", column.Field);
            if (sortable)
            {
                var col = column;
                builder.AddAttribute(27, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnHeaderClick(col)));
            }
            if (column.Type == ColumnType.CheckBox)
            {
                if (canSelect && Multiple)
                {
                    var rows = view;
                    builder.OpenElement(28, "input");
                    builder.AddAttribute(29, "type", "checkbox");
                    builder.AddAttribute(30, "class", "e-checkselectall");
                    builder.AddAttribute(31, "checked", rows.Count > 0 && rows.All(r => r is not null && selected.Contains(r)));
                    builder.AddAttribute(32, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e =>
                    {
                        var on = IsChecked(e);
                        foreach (var r in rows) SetSelected(r, on);
                    }));
                    builder.CloseElement();
                }
            }
            else
            {
                builder.OpenElement(33, "span");
                builder.AddAttribute(34, "class", "e-headertext");
                builder.AddContent(35, column.HeaderText ?? column.Field);
                builder.CloseElement();
                if (sorted)
                {
                    builder.OpenElement(36, "span");
                    builder.AddAttribute(37, "class", "e-sorticon");
                    builder.AddContent(38, sortDirection == SortDirection.Ascending ? " \u25B2" : " \u25BC");
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
        }
        builder.CloseElement();

        // Filter row: one text box per filterable column.
        if (AllowFiltering)
        {
            builder.OpenElement(40, "tr");
            builder.AddAttribute(41, "class", "e-filterbar");
            foreach (var column in cols)
            {
                builder.OpenElement(42, "th");
                builder.AddAttribute(43, "class", "e-filterbarcell");
                if (column.AllowFiltering && !string.IsNullOrEmpty(column.Field) && column.Type != ColumnType.CheckBox)
                {
                    var col = column;
                    var handler = EventCallback.Factory.Create<ChangeEventArgs>(this, e => OnFilter(col, e));
                    builder.OpenElement(44, "input");
                    builder.AddAttribute(45, "type", "text");
                    builder.AddAttribute(46, "class", "form-control form-control-sm e-filtertext");
                    builder.AddAttribute(47, "data-field", column.Field);
                    builder.AddAttribute(48, "placeholder", filterSettings?.Type == FilterType.Excel ? "Filtra..." : "Cerca...");
                    builder.AddAttribute(49, "value", filters.TryGetValue(column, out var text) ? text : string.Empty);
                    // This stub filters on every keystroke, while Syncfusion's filter bar by
                    // default applies the filter only when Enter is pressed.
                    builder.AddAttribute(50, "oninput", handler);
                    builder.AddAttribute(51, "onchange", handler);
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.CloseElement();
        }
        builder.CloseElement(); // thead

        // Body rows.
        builder.OpenElement(60, "tbody");
        if (shown.Count == 0)
        {
            builder.OpenElement(61, "tr");
            builder.AddAttribute(62, "class", "e-emptyrow");
            builder.OpenElement(63, "td");
            builder.AddAttribute(64, "colspan", Math.Max(1, cols.Count));
            // The empty-grid text is fixed here. Syncfusion's grid takes it from its localization
            // resources, which give "No records to display" in English.
            builder.AddContent(65, "Nessun record da visualizzare");
            builder.CloseElement();
            builder.CloseElement();
        }
        foreach (var row in shown)
        {
            var current = row;
            var isSelected = current is not null && selected.Contains(current);
            builder.OpenElement(70, "tr");
            builder.AddAttribute(71, "class", isSelected ? "e-row e-selected" : "e-row");
            builder.AddAttribute(72, "aria-selected", isSelected ? "true" : "false");
            builder.AddAttribute(73, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnRowClick(current)));
            builder.AddAttribute(74, "ondblclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnRowDoubleClick(current)));
            foreach (var column in cols)
            {
                builder.OpenElement(75, "td");
                builder.AddAttribute(76, "class", isSelected ? "e-rowcell e-selectionbackground" : "e-rowcell");
                builder.AddAttribute(77, "style", CellStyle(column));
                if (column.Type == ColumnType.CheckBox)
                {
                    builder.OpenElement(78, "input");
                    builder.AddAttribute(79, "type", "checkbox");
                    builder.AddAttribute(80, "class", "e-checkselect");
                    builder.AddAttribute(81, "checked", isSelected);
                    builder.AddAttribute(82, "disabled", !canSelect);
                    builder.AddAttribute(83, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => SetSelected(current, IsChecked(e))));
                    builder.AddEventStopPropagationAttribute(84, "onclick", true);
                    builder.AddEventStopPropagationAttribute(85, "ondblclick", true);
                    builder.CloseElement();
                }
                else if (column.Template is not null)
                {
                    builder.AddContent(86, column.Template(current));
                }
                else
                {
                    builder.AddContent(87, Display(column, current));
                }
                builder.CloseElement();
            }
            builder.CloseElement();
        }
        builder.CloseElement(); // tbody
        builder.CloseElement(); // table

        // Pager.
        if (AllowPaging)
        {
            builder.OpenElement(100, "div");
            builder.AddAttribute(101, "class", "e-pager d-flex align-items-center gap-1");
            // This pager has only first, previous, next and last buttons and a fixed-text page
            // message. Syncfusion's pager also shows numbered page links and takes its messages
            // from its localization resources.
            PagerButton(builder, "e-first", "\u00AB", "Prima pagina", 1, currentPage > 1);
            PagerButton(builder, "e-prev", "\u2039", "Pagina precedente", currentPage - 1, currentPage > 1);
            builder.OpenElement(110, "span");
            builder.AddAttribute(111, "class", "e-pagecountmsg mx-2");
            builder.AddContent(112, $"Pagina {currentPage} di {pageCount} ({total} elementi)");
            builder.CloseElement();
            PagerButton(builder, "e-next", "\u203A", "Pagina successiva", currentPage + 1, currentPage < pageCount);
            PagerButton(builder, "e-last", "\u00BB", "Ultima pagina", pageCount, currentPage < pageCount);
            if (pageSettings?.PageSizes is true)
            {
                builder.OpenElement(120, "select");
                builder.AddAttribute(121, "class", "form-select form-select-sm w-auto ms-2 e-pagesizes");
                builder.AddAttribute(122, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnPageSize));
                foreach (var size in DefaultPageSizes.Append(PageSize).Distinct().Order())
                {
                    builder.OpenElement(123, "option");
                    builder.AddAttribute(124, "value", size.ToString(CultureInfo.InvariantCulture));
                    builder.AddAttribute(125, "selected", size == PageSize);
                    builder.AddContent(126, size);
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        builder.CloseElement(); // div
    }

    private void PagerButton(RenderTreeBuilder builder, string cssClass, string text, string title, int page, bool enabled)
    {
        builder.OpenElement(200, "button");
        builder.AddAttribute(201, "type", "button");
        builder.AddAttribute(202, "class", "btn btn-sm btn-outline-secondary " + cssClass);
        builder.AddAttribute(203, "title", title);
        builder.AddAttribute(204, "disabled", !enabled);
        builder.AddAttribute(205, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => GoToPage(page)));
        builder.AddContent(206, text);
        builder.CloseElement();
    }

    /// <summary>Orders cell values: nulls first, same-type comparables by their own order, the rest as text.</summary>
    private sealed class ValueComparer : IComparer<object>
    {
        public static readonly ValueComparer Instance = new();

        public int Compare(object x, object y)
        {
            if (x is null) return y is null ? 0 : -1;
            if (y is null) return 1;
            if (x.GetType() == y.GetType() && x is IComparable comparable) return comparable.CompareTo(y);
            return string.Compare(Convert.ToString(x, CultureInfo.CurrentCulture), Convert.ToString(y, CultureInfo.CurrentCulture), StringComparison.CurrentCulture);
        }
    }
}
