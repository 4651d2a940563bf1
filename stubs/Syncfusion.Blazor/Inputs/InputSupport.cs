// Stand-in support for the commercial input components (SfTextBox, SfNumericTextBox, pickers,
// dropdowns, check boxes), written for this project's pages: the helpers they share.
using System.Globalization;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.Inputs;

internal static class InputSupport
{
    /// <summary>Tells the surrounding form (if any) that the bound field changed, so it re-validates.</summary>
    public static void NotifyFieldChanged<T>(EditContext editContext, Expression<Func<T>> expression)
    {
        if (editContext != null && expression != null)
            editContext.NotifyFieldChanged(FieldIdentifier.Create(expression));
    }

    /// <summary>A float label (Always/Auto) becomes a label above the input; the placeholder stays on the input.</summary>
    public static void RenderFloatLabel(RenderTreeBuilder builder, int sequence, FloatLabelType floatLabelType, string placeholder, string forId)
    {
        if (floatLabelType == FloatLabelType.Never || string.IsNullOrEmpty(placeholder)) return;
        builder.OpenElement(sequence, "label");
        builder.AddAttribute(sequence + 1, "class", "e-float-text form-label");
        builder.AddAttribute(sequence + 2, "for", forId);
        builder.AddContent(sequence + 3, placeholder);
        builder.CloseElement();
    }

    public static string NewId(string prefix) => prefix + Guid.NewGuid().ToString("N")[..8];

    /// <summary>Converts a value read from the page (a string, a number, a model property) to T; false when it cannot.</summary>
    public static bool TryConvert<T>(object value, out T result, IFormatProvider provider = null)
    {
        provider ??= CultureInfo.InvariantCulture;
        result = default;
        if (value is T typed) { result = typed; return true; }
        var target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
        if (value == null || value is string s && s.Length == 0)
            return !typeof(T).IsValueType || Nullable.GetUnderlyingType(typeof(T)) != null || target == typeof(string);
        try
        {
            object converted = target.IsEnum
                ? Enum.Parse(target, Convert.ToString(value, provider))
                : Convert.ChangeType(value, target, provider);
            result = (T)converted;
            return true;
        }
        catch (Exception e) when (e is FormatException or InvalidCastException or OverflowException or ArgumentException)
        {
            return false;
        }
    }

    public static string ToInvariantString(object value) => Convert.ToString(value, CultureInfo.InvariantCulture) ?? "";
}
