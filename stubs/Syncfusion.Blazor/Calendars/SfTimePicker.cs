// Stand-in for the commercial SfTimePicker component, written for this project's pages: an
// <input type="time"> bound to a TimeOnly, TimeSpan or DateTime Value (or their nullables).
using System.Globalization;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Inputs;

namespace Syncfusion.Blazor.Calendars;

public class SfTimePicker<TValue> : ComponentBase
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
        builder.AddAttribute(1, "type", "time");
        builder.AddAttribute(2, "class", "e-timepicker e-input form-control");
        builder.AddAttribute(3, "disabled", !Enabled);
        builder.AddAttribute(4, "value", Value switch
        {
            TimeOnly t => t.ToString("HH:mm", CultureInfo.InvariantCulture),
            TimeSpan t => t.ToString(@"hh\:mm", CultureInfo.InvariantCulture),
            DateTime d => d.ToString("HH:mm", CultureInfo.InvariantCulture),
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
        if (TimeOnly.TryParseExact(text, ["HH:mm", "HH:mm:ss", "HH:mm:ss.fff"], CultureInfo.InvariantCulture, DateTimeStyles.None, out var time))
        {
            object boxed = Underlying == typeof(TimeSpan) ? time.ToTimeSpan()
                : Underlying == typeof(DateTime) ? (Value is DateTime d ? d.Date : DateTime.Today).Add(time.ToTimeSpan())
                : time;
            newValue = (TValue)boxed;
        }
        else if (text.Length == 0 && IsNullable)
            newValue = default;
        else
        {
            StateHasChanged(); // a non-nullable time cannot be emptied: show the current one again
            return;
        }
        if (EqualityComparer<TValue>.Default.Equals(newValue, Value)) return;
        Value = newValue;
        await ValueChanged.InvokeAsync(newValue);
        InputSupport.NotifyFieldChanged(EditContext, ValueExpression);
    }
}
