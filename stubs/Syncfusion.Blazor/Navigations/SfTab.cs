// Stand-in for the commercial SfTab component, written for this project's pages: a row of header
// buttons (one per TabItem, text from its TabHeader) above the content of the selected TabItem;
// the first tab is selected at start and clicking a header switches.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Navigations;

public class SfTab : ComponentBase
{
    /// <summary>TabAnimationSettings and TabItems.</summary>
    [Parameter] public RenderFragment ChildContent { get; set; }
    [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object> HtmlAttributes { get; set; }

    private readonly List<TabItem> _items = new();
    private int _selected;

    internal void Register(TabItem item)
    {
        if (_items.Contains(item)) return;
        _items.Add(item);
        StateHasChanged();
    }

    internal void Unregister(TabItem item)
    {
        if (_items.Remove(item)) StateHasChanged();
    }

    internal void HeaderChanged() => StateHasChanged();

    internal bool IsSelected(TabItem item)
    {
        var index = _items.IndexOf(item);
        return index >= 0 && index == Math.Min(_selected, _items.Count - 1);
    }

    /// <summary>
    /// A header click switches tabs at once and raises no event. Syncfusion's SfTab instead raises
    /// Selecting, whose handler can cancel the switch, and then Selected.
    /// </summary>
    private void Select(int index)
    {
        if (index == _selected) return;
        _selected = index;
        StateHasChanged();
        foreach (var item in _items) item.Refresh();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "e-tab");
        builder.AddMultipleAttributes(2, HtmlAttributes);
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "e-tab-header nav nav-tabs");
        builder.AddAttribute(5, "role", "tablist");
        for (var i = 0; i < _items.Count; i++)
        {
            var index = i;
            var selected = IsSelected(_items[i]);
            builder.OpenElement(6, "button");
            builder.SetKey(_items[i]);
            builder.AddAttribute(7, "type", "button");
            builder.AddAttribute(8, "role", "tab");
            builder.AddAttribute(9, "class", selected ? "e-tab-text nav-link active" : "e-tab-text nav-link");
            builder.AddAttribute(10, "aria-selected", selected ? "true" : "false");
            builder.AddAttribute(11, "onclick", EventCallback.Factory.Create(this, () => Select(index)));
            builder.AddContent(12, _items[i].HeaderText);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "e-content tab-content");
        builder.OpenComponent<CascadingValue<SfTab>>(15);
        builder.AddComponentParameter(16, "Value", this);
        builder.AddComponentParameter(17, "IsFixed", true);
        builder.AddComponentParameter(18, "ChildContent", ChildContent);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
    }
}
