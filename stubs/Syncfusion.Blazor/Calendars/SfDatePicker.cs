// Stand-in for the commercial SfDatePicker component, written for this project's pages: an
// <input type="date"> bound to a DateTime, DateTime?, DateOnly or DateOnly? Value.
using System.Globalization;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Inputs;

namespace Syncfusion.Blazor.Calendars;

public class SfDatePicker<TValue> : ComponentBase
{
    [Parameter] public TValue Value { get; set; }
    [Parameter] public EventCallback<TValue> ValueChanged { get; set; }
    [Parameter] public Expression<Func<TValue>> ValueExpression { get; set; }
    [Parameter] public bool Enabled { get; set; } = true;
    [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object> HtmlAttributes { get; set; }
    [CascadingParameter] private EditContext EditContext { get; set; }

    private static readonly Type Underlying = Nullable.GetUnderlyingType(typeof(TValue)) ?? typeof(TValue);
    private static readonly bool IsNullable = Nullable.GetUnderlyingType(typeof(TValue)) != null;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "input");
        builder.AddAttribute(1, "type", "date");
        builder.AddAttribute(2, "class", "e-datepicker e-input form-control");
        builder.AddAttribute(3, "disabled", !Enabled);
        builder.AddAttribute(4, "value", Value switch
        {
            DateTime d => d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
            DateOnly d => d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
            _ => ""
        });
        builder.AddAttribute(5, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChangeAsync));
        builder.SetUpdatesAttributeName("value");
        builder.AddMultipleAttributes(6, HtmlAttributes);
        builder.CloseElement();
    }

    private async Task OnChangeAsync(ChangeEventArgs e)
    {
        var text = e.Value?.ToString() ?? "";
        TValue newValue;
        if (DateTime.TryParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
            newValue = (TValue)(Underlying == typeof(DateOnly) ? DateOnly.FromDateTime(date) : (object)date);
        else if (text.Length == 0 && IsNullable)
            newValue = default;
        else
        {
            StateHasChanged(); // a non-nullable date cannot be emptied: show the current one again
            return;
        }
        if (EqualityComparer<TValue>.Default.Equals(newValue, Value)) return;
        Value = newValue;
        await ValueChanged.InvokeAsync(newValue);
        InputSupport.NotifyFieldChanged(EditContext, ValueExpression);
    }
}
