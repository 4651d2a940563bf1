// Stand-in for the commercial SfTextBox component, written for this project's pages: an <input>
// bound to a string, committed on change, raising ValueChanged and ValueChange.
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Inputs;

public class SfTextBox : ComponentBase
{
    [Parameter] public string Value { get; set; }
    [Parameter] public EventCallback<string> ValueChanged { get; set; }
    [Parameter] public Expression<Func<string>> ValueExpression { get; set; }
    [Parameter] public EventCallback<ChangedEventArgs> ValueChange { get; set; }
    [Parameter] public string Placeholder { get; set; }
    [Parameter] public FloatLabelType FloatLabelType { get; set; }
    [Parameter] public bool Enabled { get; set; } = true;
    [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object> HtmlAttributes { get; set; }
    [CascadingParameter] private EditContext EditContext { get; set; }

    /// <summary>
    /// The id is always a fresh random one, because this stub declares no ID parameter, unlike
    /// Syncfusion's SfTextBox, which takes the id of its input element from its ID parameter.
    /// </summary>
    private readonly string InputId = InputSupport.NewId("tb");

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "e-textbox e-input-group");
        InputSupport.RenderFloatLabel(builder, 2, FloatLabelType, Placeholder, InputId);
        builder.OpenElement(10, "input");
        builder.AddAttribute(12, "id", InputId);
        builder.AddAttribute(13, "type", "text");
        builder.AddAttribute(14, "class", "e-input form-control");
        builder.AddAttribute(15, "placeholder", Placeholder);
        builder.AddAttribute(16, "disabled", !Enabled);
        builder.AddAttribute(17, "value", Value);
        builder.AddAttribute(18, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChangeAsync));
        builder.SetUpdatesAttributeName("value");
        builder.AddMultipleAttributes(19, HtmlAttributes);
        builder.CloseElement();
        builder.CloseElement();
    }

    private async Task OnChangeAsync(ChangeEventArgs e)
    {
        var previous = Value;
        var text = e.Value?.ToString() ?? "";
        if (text == (previous ?? "")) return;
        Value = text;
        await ValueChanged.InvokeAsync(text);
        InputSupport.NotifyFieldChanged(EditContext, ValueExpression);
        await ValueChange.InvokeAsync(new ChangedEventArgs { Value = text, PreviousValue = previous, IsInteracted = true });
    }
}
