// Stand-in for the commercial SfRadioButton component, written for this project's pages: a radio
// input with Name, Value (text) and Label, checked when the bound Checked equals Value; choosing it
// sets Checked to Value converted to TChecked (string, double?, ...).
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Inputs;

namespace Syncfusion.Blazor.Buttons;

public class SfRadioButton<TChecked> : ComponentBase
{
    [Parameter] public TChecked Checked { get; set; }
    [Parameter] public EventCallback<TChecked> CheckedChanged { get; set; }
    [Parameter] public Expression<Func<TChecked>> CheckedExpression { get; set; }
    /// <summary>What the compiled markup of the pages passes instead of CheckedExpression.</summary>
    [Parameter] public Expression<Func<TChecked>> ValueExpression { get; set; }
    [Parameter] public string Name { get; set; }
    [Parameter] public string Value { get; set; }
    [Parameter] public string Label { get; set; }
    [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object> HtmlAttributes { get; set; }
    [CascadingParameter] private EditContext EditContext { get; set; }

    private bool IsChecked => Checked != null && InputSupport.ToInvariantString(Checked) == (Value ?? "");

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "label");
        builder.AddAttribute(1, "class", "e-radio-wrapper form-check form-check-inline");
        builder.OpenElement(2, "input");
        builder.AddAttribute(3, "type", "radio");
        builder.AddAttribute(4, "class", "form-check-input");
        builder.AddAttribute(5, "name", Name);
        builder.AddAttribute(6, "value", Value);
        builder.AddAttribute(7, "checked", IsChecked);
        builder.AddAttribute(8, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChangeAsync));
        builder.AddMultipleAttributes(9, HtmlAttributes);
        builder.CloseElement();
        if (!string.IsNullOrEmpty(Label))
        {
            builder.OpenElement(10, "span");
            builder.AddAttribute(11, "class", "e-label form-check-label");
            builder.AddContent(12, Label);
            builder.CloseElement();
        }
        builder.CloseElement();
    }

    private async Task OnChangeAsync(ChangeEventArgs e)
    {
        if (!InputSupport.TryConvert(Value, out TChecked value)) return;
        Checked = value;
        await CheckedChanged.InvokeAsync(value);
        InputSupport.NotifyFieldChanged(EditContext, CheckedExpression ?? ValueExpression);
    }
}
