// Stand-in for the commercial SfAutoComplete component, written for this project's pages: an
// <input> with a <datalist> of the DataSource items' Value field (AutoCompleteFieldSettings); the
// committed text becomes Value, raising ValueChanged and AutoCompleteEvents.ValueChange with the
// matching item.
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Inputs;

namespace Syncfusion.Blazor.DropDowns;

public class SfAutoComplete<TValue, TItem> : ComponentBase, IDropDownFieldsHost
{
    [Parameter] public IEnumerable<TItem> DataSource { get; set; }
    [Parameter] public TValue Value { get; set; }
    [Parameter] public EventCallback<TValue> ValueChanged { get; set; }
    [Parameter] public Expression<Func<TValue>> ValueExpression { get; set; }
    [Parameter] public string Placeholder { get; set; }
    [Parameter] public FloatLabelType FloatLabelType { get; set; }
    [Parameter] public bool Enabled { get; set; } = true;
    /// <summary>Accepted; the browser filters the suggestions as the user types.</summary>
    [Parameter] public bool AllowFiltering { get; set; }
    /// <summary>Accepted; the plain list renders all suggestions.</summary>
    [Parameter] public bool EnableVirtualization { get; set; }
    /// <summary>AutoCompleteFieldSettings and AutoCompleteEvents.</summary>
    [Parameter] public RenderFragment ChildContent { get; set; }
    [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object> HtmlAttributes { get; set; }
    [CascadingParameter] private EditContext EditContext { get; set; }

    internal AutoCompleteEvents<TValue, TItem> Events { get; set; }
    private string _valueField;
    private readonly string _id = InputSupport.NewId("ac");

    void IDropDownFieldsHost.SetFields(string valueField, string textField)
    {
        if (valueField == _valueField) return;
        _valueField = valueField;
        StateHasChanged();
    }

    private string TextOf(TItem item) => ItemFields.ReadText(item, _valueField);

    private TItem FindItem(string text)
    {
        if (string.IsNullOrEmpty(text)) return default;
        var items = (DataSource ?? []).Where(i => i != null).ToList();
        var exact = items.FirstOrDefault(i => TextOf(i) == text);
        return exact != null ? exact : items.FirstOrDefault(i => string.Equals(TextOf(i), text, StringComparison.CurrentCultureIgnoreCase));
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var listId = _id + "-list";
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "e-autocomplete e-input-group");
        InputSupport.RenderFloatLabel(builder, 2, FloatLabelType, Placeholder, _id);
        builder.OpenElement(10, "input");
        builder.AddAttribute(11, "id", _id);
        builder.AddAttribute(12, "type", "text");
        builder.AddAttribute(13, "class", "e-input form-control");
        builder.AddAttribute(14, "list", listId);
        builder.AddAttribute(15, "autocomplete", "off");
        builder.AddAttribute(16, "placeholder", Placeholder);
        builder.AddAttribute(17, "disabled", !Enabled);
        builder.AddAttribute(18, "value", Value == null ? "" : InputSupport.ToInvariantString(Value));
        builder.AddAttribute(19, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChangeAsync));
        builder.SetUpdatesAttributeName("value");
        builder.AddMultipleAttributes(20, HtmlAttributes);
        builder.CloseElement();
        // Syncfusion's SfAutoComplete shows its suggestions in a popup list it draws itself. This
        // stub hands them to the browser as a datalist, so how the list looks and when it opens
        // are up to the browser. Blank texts are left out, and repeated texts appear only once.
        builder.OpenElement(21, "datalist");
        builder.AddAttribute(22, "id", listId);
        foreach (var text in (DataSource ?? []).Where(i => i != null).Select(TextOf).Where(t => t.Length > 0).Distinct())
        {
            builder.OpenElement(23, "option");
            builder.AddAttribute(24, "value", text);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.OpenComponent<CascadingValue<IDropDownFieldsHost>>(30);
        builder.AddComponentParameter(31, "Value", this);
        builder.AddComponentParameter(32, "IsFixed", true);
        builder.AddComponentParameter(33, "ChildContent", (RenderFragment)(b =>
        {
            b.OpenComponent<CascadingValue<SfAutoComplete<TValue, TItem>>>(0);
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
        var text = e.Value?.ToString() ?? "";
        var previousValue = Value;
        var previousItem = FindItem(previousValue == null ? "" : InputSupport.ToInvariantString(previousValue));
        var item = FindItem(text);
        // A chosen suggestion takes the item's own text (its exact case); free text is kept as typed.
        var source = item != null ? ItemFields.Read(item, _valueField) : text;
        if (!InputSupport.TryConvert(source, out TValue newValue))
        {
            StateHasChanged();
            return;
        }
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
