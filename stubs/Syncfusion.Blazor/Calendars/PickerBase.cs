// Stand-in for the commercial date and time pickers, written for this project's pages: the
// <input> they share, bound to Value through ValueChanged; each picker gives its input type and
// how its value is written and read.
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Inputs;

namespace Syncfusion.Blazor.Calendars;

public abstract class PickerBase<TValue> : ComponentBase
{
    [Parameter] public TValue Value { get; set; }
    [Parameter] public EventCallback<TValue> ValueChanged { get; set; }
    [Parameter] public Expression<Func<TValue>> ValueExpression { get; set; }
    [Parameter] public bool Enabled { get; set; } = true;
    [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object> HtmlAttributes { get; set; }
    [CascadingParameter] private EditContext EditContext { get; set; }

    private static readonly bool IsNullable = Nullable.GetUnderlyingType(typeof(TValue)) != null;

    private protected abstract string InputType { get; }
    private protected abstract string Format(TValue value);
    private protected abstract bool TryParse(string text, out TValue value);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "input");
        builder.AddAttribute(1, "type", InputType);
        builder.AddAttribute(2, "class", $"e-{InputType}picker e-input form-control");
        builder.AddAttribute(3, "disabled", !Enabled);
        builder.AddAttribute(4, "value", Value is null ? "" : Format(Value));
        builder.AddAttribute(5, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChangeAsync));
        builder.SetUpdatesAttributeName("value");
        builder.AddMultipleAttributes(6, HtmlAttributes);
        builder.CloseElement();
    }

    private async Task OnChangeAsync(ChangeEventArgs e)
    {
        var text = e.Value?.ToString() ?? "";
        if (!TryParse(text, out var newValue) && !(text.Length == 0 && IsNullable))
        {
            StateHasChanged(); // a value that cannot be emptied: show the current one again
            return;
        }
        if (EqualityComparer<TValue>.Default.Equals(newValue, Value)) return;
        Value = newValue;
        await ValueChanged.InvokeAsync(newValue);
        InputSupport.NotifyFieldChanged(EditContext, ValueExpression);
    }
}
