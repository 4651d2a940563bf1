// Stand-in for the commercial SfNumericTextBox component, written for this project's pages: an
// <input> that shows the value with Format, parses the typed text with the current culture, keeps
// it within Min/Max and raises ValueChanged. TValue: int, short, double, decimal and their nullables.
using System.Globalization;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace Syncfusion.Blazor.Inputs;

public class SfNumericTextBox<TValue> : ComponentBase
{
    [Parameter] public TValue Value { get; set; }
    [Parameter] public EventCallback<TValue> ValueChanged { get; set; }
    [Parameter] public Expression<Func<TValue>> ValueExpression { get; set; }
    /// <summary>Lower bound; any number (the pages pass 0, 0d, decimal.Zero, (short)1, (int?)0...).</summary>
    [Parameter] public object Min { get; set; }
    /// <summary>Upper bound; any number.</summary>
    [Parameter] public object Max { get; set; }
    /// <summary>.NET numeric format used to show the value (N2, C2, 0000...).</summary>
    [Parameter] public string Format { get; set; }
    [Parameter] public string Placeholder { get; set; }
    [Parameter] public FloatLabelType FloatLabelType { get; set; }
    [Parameter] public bool Enabled { get; set; } = true;
    [Parameter] public string Id { get; set; }
    /// <summary>Accepted; the plain input has no spin buttons.</summary>
    [Parameter] public bool ShowSpinButton { get; set; } = true;
    [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object> HtmlAttributes { get; set; }
    [CascadingParameter] private EditContext EditContext { get; set; }

    private readonly string _autoId = InputSupport.NewId("num");
    private ElementReference _input;
    private string InputId => string.IsNullOrEmpty(Id) ? _autoId : Id;

    private static readonly Type Underlying = Nullable.GetUnderlyingType(typeof(TValue)) ?? typeof(TValue);
    private static readonly bool IsNullable = Nullable.GetUnderlyingType(typeof(TValue)) != null;
    private static readonly bool IsIntegral = Underlying == typeof(int) || Underlying == typeof(short) || Underlying == typeof(long) || Underlying == typeof(byte);

    /// <summary>Moves the keyboard focus to the box (no-op before it is rendered).</summary>
    public async Task FocusAsync()
    {
        if (_input.Context == null) return;
        try { await _input.FocusAsync(); }
        catch (JSException) { }
        catch (InvalidOperationException) { }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "e-numerictextbox e-input-group");
        InputSupport.RenderFloatLabel(builder, 2, FloatLabelType, Placeholder, InputId);
        builder.OpenElement(10, "input");
        builder.AddAttribute(11, "id", InputId);
        builder.AddAttribute(12, "type", "text");
        builder.AddAttribute(13, "inputmode", IsIntegral ? "numeric" : "decimal");
        builder.AddAttribute(14, "class", "e-input form-control");
        builder.AddAttribute(15, "placeholder", Placeholder);
        builder.AddAttribute(16, "disabled", !Enabled);
        builder.AddAttribute(17, "value", FormatValue(Value));
        builder.AddAttribute(18, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChangeAsync));
        builder.SetUpdatesAttributeName("value");
        builder.AddMultipleAttributes(19, HtmlAttributes);
        builder.AddElementReferenceCapture(20, r => _input = r);
        builder.CloseElement();
        builder.CloseElement();
    }

    private string FormatValue(TValue value)
    {
        if (value is not IFormattable formattable) return "";
        var format = Format ?? (IsIntegral ? null : "N2");
        return formattable.ToString(format, CultureInfo.CurrentCulture);
    }

    private async Task OnChangeAsync(ChangeEventArgs e)
    {
        var text = (e.Value?.ToString() ?? "").Trim();
        TValue newValue;
        if (text.Length == 0)
        {
            // An emptied box means null, or the lowest allowed number when the type has no null.
            newValue = IsNullable ? default : FromDecimal(Clamp(0m));
        }
        else
        {
            var culture = CultureInfo.CurrentCulture;
            var cleaned = text.Replace(culture.NumberFormat.CurrencySymbol, "").Replace(culture.NumberFormat.PercentSymbol, "").Trim();
            if (!decimal.TryParse(cleaned, NumberStyles.Number, culture, out var number) || !TryFromDecimal(Clamp(number), out newValue))
            {
                StateHasChanged(); // not a number (or too big for TValue): show the current value again
                return;
            }
        }

        if (EqualityComparer<TValue>.Default.Equals(newValue, Value))
        {
            StateHasChanged(); // e.g. clamped back to the same value: re-show it formatted
            return;
        }
        Value = newValue;
        await ValueChanged.InvokeAsync(newValue);
        InputSupport.NotifyFieldChanged(EditContext, ValueExpression);
    }

    private decimal Clamp(decimal number)
    {
        if (Min != null && number < Convert.ToDecimal(Min, CultureInfo.InvariantCulture)) number = Convert.ToDecimal(Min, CultureInfo.InvariantCulture);
        if (Max != null && number > Convert.ToDecimal(Max, CultureInfo.InvariantCulture)) number = Convert.ToDecimal(Max, CultureInfo.InvariantCulture);
        return number;
    }

    private static TValue FromDecimal(decimal number) =>
        (TValue)Convert.ChangeType(IsIntegral ? Math.Round(number, MidpointRounding.AwayFromZero) : number, Underlying, CultureInfo.InvariantCulture);

    private static bool TryFromDecimal(decimal number, out TValue value)
    {
        try { value = FromDecimal(number); return true; }
        catch (OverflowException) { value = default; return false; }
    }
}
