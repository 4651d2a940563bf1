// Stand-in for the commercial SfDropDownList component, written for this project's pages: a
// <select> over DataSource (value/text read from the item properties named by
// DropDownListFieldSettings), an optional filter box, ValueChanged and DropDownListEvents.ValueChange.
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Inputs;

namespace Syncfusion.Blazor.DropDowns;

public class SfDropDownList<TValue, TItem> : ComponentBase, IDropDownFieldsHost
{
    [Parameter] public IEnumerable<TItem> DataSource { get; set; }
    [Parameter] public TValue Value { get; set; }
    [Parameter] public EventCallback<TValue> ValueChanged { get; set; }
    [Parameter] public Expression<Func<TValue>> ValueExpression { get; set; }
    [Parameter] public string Placeholder { get; set; }
    [Parameter] public FloatLabelType FloatLabelType { get; set; }
    [Parameter] public bool Enabled { get; set; } = true;
    /// <summary>Shows a filter box above the list.</summary>
    [Parameter] public bool AllowFiltering { get; set; }
    [Parameter] public FilterType FilterType { get; set; } = FilterType.StartsWith;
    /// <summary>Accepted; the plain list renders all items.</summary>
    [Parameter] public bool EnableVirtualization { get; set; }
    /// <summary>DropDownListFieldSettings and DropDownListEvents.</summary>
    [Parameter] public RenderFragment ChildContent { get; set; }
    [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object> HtmlAttributes { get; set; }
    [CascadingParameter] private EditContext EditContext { get; set; }

    internal DropDownListEvents<TValue, TItem> Events { get; set; }
    private string _valueField, _textField, _filter = "";
    private readonly string _id = InputSupport.NewId("ddl");

    void IDropDownFieldsHost.SetFields(string valueField, string textField)
    {
        if (valueField == _valueField && textField == _textField) return;
        (_valueField, _textField) = (valueField, textField);
        StateHasChanged();
    }

    private string KeyOf(TItem item) => ItemFields.ReadText(item, _valueField);
    private string TextOf(TItem item) => ItemFields.ReadText(item, _textField ?? _valueField);
    private string CurrentKey => Value == null ? "" : InputSupport.ToInvariantString(Value);
    private TItem FindItem(string key) =>
        string.IsNullOrEmpty(key) ? default : (DataSource ?? []).FirstOrDefault(i => i != null && KeyOf(i) == key);

    private bool Matches(TItem item)
    {
        if (string.IsNullOrEmpty(_filter)) return true;
        var text = TextOf(item);
        return FilterType == FilterType.Contains
            ? text.Contains(_filter, StringComparison.CurrentCultureIgnoreCase)
            : text.StartsWith(_filter, StringComparison.CurrentCultureIgnoreCase);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var current = CurrentKey;
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "e-ddl e-input-group");
        InputSupport.RenderFloatLabel(builder, 2, FloatLabelType, Placeholder, _id);
        if (AllowFiltering)
        {
            builder.OpenElement(10, "input");
            builder.AddAttribute(11, "type", "search");
            builder.AddAttribute(12, "class", "e-ddl-filter form-control form-control-sm");
            // The filter box placeholder is fixed text in this stub, while Syncfusion's component
            // takes it from its FilterBarPlaceholder parameter.
            builder.AddAttribute(13, "placeholder", "Filtra...");
            builder.AddAttribute(14, "disabled", !Enabled);
            builder.AddAttribute(15, "value", _filter);
            builder.AddAttribute(16, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, e => _filter = e.Value?.ToString() ?? ""));
            builder.CloseElement();
        }
        builder.OpenElement(20, "select");
        builder.AddAttribute(21, "id", _id);
        builder.AddAttribute(22, "class", "e-dropdownlist form-select");
        builder.AddAttribute(23, "disabled", !Enabled);
        builder.AddAttribute(24, "value", current);
        builder.AddAttribute(25, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChangeAsync));
        builder.AddMultipleAttributes(26, HtmlAttributes);
        builder.OpenElement(27, "option");
        builder.AddAttribute(28, "value", "");
        builder.AddContent(29, Placeholder);
        builder.CloseElement();
        foreach (var item in DataSource ?? [])
        {
            if (item == null) continue;
            var key = KeyOf(item);
            if (key != current && !Matches(item)) continue;
            builder.OpenElement(30, "option");
            builder.AddAttribute(31, "value", key);
            builder.AddAttribute(32, "selected", key == current);
            builder.AddContent(33, TextOf(item));
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.OpenComponent<CascadingValue<IDropDownFieldsHost>>(40);
        builder.AddComponentParameter(41, "Value", this);
        builder.AddComponentParameter(42, "IsFixed", true);
        builder.AddComponentParameter(43, "ChildContent", (RenderFragment)(b =>
        {
            b.OpenComponent<CascadingValue<SfDropDownList<TValue, TItem>>>(0);
            b.AddComponentParameter(1, "Value", this);
            b.AddComponentParameter(2, "IsFixed", true);
            b.AddComponentParameter(3, "ChildContent", ChildContent);
            b.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }

    private async Task OnChangeAsync(ChangeEventArgs e)
    {
        var key = e.Value?.ToString() ?? "";
        var previousValue = Value;
        var previousItem = FindItem(CurrentKey);
        var item = FindItem(key);
        TValue newValue = default;
        if (item != null) InputSupport.TryConvert(ItemFields.Read(item, _valueField), out newValue);
        Value = newValue;
        await ValueChanged.InvokeAsync(newValue);
        InputSupport.NotifyFieldChanged(EditContext, ValueExpression);
        if (Events != null)
            await Events.ValueChange.InvokeAsync(new ChangeEventArgs<TValue, TItem>
            {
                Value = newValue, ItemData = item, PreviousValue = previousValue, PreviousItemData = previousItem, IsInteracted = true
            });
    }
}
