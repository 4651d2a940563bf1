// Stand-in for the commercial SfTimePicker component, written for this project's pages: an
// <input type="time"> bound to a TimeOnly or TimeOnly? Value.
using System.Globalization;

namespace Syncfusion.Blazor.Calendars;

public class SfTimePicker<TValue> : PickerBase<TValue>
{
    private protected override string InputType => "time";

    private protected override string Format(TValue value) => value is TimeOnly time ? time.ToString("HH:mm", CultureInfo.InvariantCulture) : "";

    private protected override bool TryParse(string text, out TValue value)
    {
        var ok = TimeOnly.TryParseExact(text, ["HH:mm", "HH:mm:ss", "HH:mm:ss.fff"], CultureInfo.InvariantCulture, DateTimeStyles.None, out var time);
        value = ok ? (TValue)(object)time : default;
        return ok;
    }
}
