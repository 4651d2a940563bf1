// Stand-in for the commercial SfDatePicker component, written for this project's pages: an
// <input type="date"> bound to a DateTime or DateTime? Value (midnight of the chosen day).
using System.Globalization;

namespace Syncfusion.Blazor.Calendars;

public class SfDatePicker<TValue> : PickerBase<TValue>
{
    private protected override string InputType => "date";

    private protected override string Format(TValue value) => value is DateTime date ? date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) : "";

    private protected override bool TryParse(string text, out TValue value)
    {
        var ok = DateTime.TryParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date);
        value = ok ? (TValue)(object)date : default;
        return ok;
    }
}
