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

    protected override void BuildRenderTree(RenderTreeBuilder builder) =>
        CheckInput.Render(builder, this, "e-checkbox-wrapper form-check", Checked is true, Label, HtmlAttributes, OnChangeAsync);

    private async Task OnChangeAsync(ChangeEventArgs e)
    {
        if (!InputSupport.TryConvert(e.Value is bool b ? b : Checked is not true, out TChecked value)) return;
        Checked = value;
        await CheckedChanged.InvokeAsync(value);
        InputSupport.NotifyFieldChanged(EditContext, CheckedExpression);
    }
}

/// <summary>The markup shared by SfCheckBox and SfSwitch: label > input[type=checkbox] + text.</summary>
internal static class CheckInput
{
    public static void Render(RenderTreeBuilder builder, object receiver, string cssClass, bool isChecked, string label,
        Dictionary<string, object> attributes, Func<ChangeEventArgs, Task> onChange, string role = null)
    {
        builder.OpenElement(0, "label");
        builder.AddAttribute(1, "class", cssClass);
        builder.OpenElement(2, "input");
        builder.AddAttribute(3, "type", "checkbox");
        builder.AddAttribute(4, "class", "form-check-input");
        builder.AddAttribute(5, "role", role);
        builder.AddAttribute(6, "checked", isChecked);
        builder.AddAttribute(7, "onchange", EventCallback.Factory.Create(receiver, onChange));
        builder.SetUpdatesAttributeName("checked");
        builder.AddMultipleAttributes(8, attributes);
        builder.CloseElement();
        if (!string.IsNullOrEmpty(label))
        {
            builder.OpenElement(9, "span");
            builder.AddAttribute(10, "class", "e-label form-check-label");
            builder.AddContent(11, label);
            builder.CloseElement();
        }
        builder.CloseElement();
    }
}
