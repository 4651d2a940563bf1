// Stand-in for the commercial SfCheckBox component, written for this project's pages: a
// checkbox with its Label, bound to a bool or bool? Checked through CheckedChanged.
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Inputs;

namespace Syncfusion.Blazor.Buttons;

public class SfCheckBox<TChecked> : ComponentBase
{
    [Parameter] public TChecked Checked { get; set; }
    [Parameter] public EventCallback<TChecked> CheckedChanged { get; set; }
    [Parameter] public Expression<Func<TChecked>> CheckedExpression { get; set; }
    [Parameter] public string Label { get; set; }
    [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object> HtmlAttributes { get; set; }
    [CascadingParameter] private EditContext EditContext { get; set; }

    /// <summary>The wrapper's classes and the input's role: SfSwitch styles the same input as a switch.</summary>
    private protected virtual (string CssClass, string Role) Look => ("e-checkbox-wrapper form-check", null);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "label");
        builder.AddAttribute(1, "class", Look.CssClass);
        // Syncfusion's SfCheckBox draws its own box in a span beside the input, but this stub
        // shows the browser's native checkbox, styled only by the form-check classes.
        builder.OpenElement(2, "input");
        builder.AddAttribute(3, "type", "checkbox");
        builder.AddAttribute(4, "class", "form-check-input");
        builder.AddAttribute(5, "role", Look.Role);
        builder.AddAttribute(6, "checked", Checked is true);
        builder.AddAttribute(7, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChangeAsync));
        builder.SetUpdatesAttributeName("checked");
        builder.AddMultipleAttributes(8, HtmlAttributes);
        builder.CloseElement();
        if (!string.IsNullOrEmpty(Label))
        {
            builder.OpenElement(9, "span");
            builder.AddAttribute(10, "class", "e-label form-check-label");
            builder.AddContent(11, Label);
            builder.CloseElement();
        }
        builder.CloseElement();
    }

    private async Task OnChangeAsync(ChangeEventArgs e)
    {
        if (!InputSupport.TryConvert(e.Value is bool b ? b : Checked is not true, out TChecked value)) return;
        Checked = value;
        await CheckedChanged.InvokeAsync(value);
        InputSupport.NotifyFieldChanged(EditContext, CheckedExpression);
    }
}
