// Stand-in support for the commercial dropdown components, written for this project's pages:
// field settings and events children register with their parent through these.
using System.Collections.Concurrent;
using System.Reflection;

namespace Syncfusion.Blazor.DropDowns;

/// <summary>Implemented by SfDropDownList and SfAutoComplete; their field-settings child cascades to it.</summary>
internal interface IDropDownFieldsHost
{
    void SetFields(string valueField, string textField);
}

internal static class ItemFields
{
    private static readonly ConcurrentDictionary<(Type, string), PropertyInfo> Properties = new();

    /// <summary>The named property of the item (read with reflection); the item itself when no name is
    /// given or the item is a string/number.</summary>
    public static object Read(object item, string field)
    {
        if (item == null) return null;
        var type = item.GetType();
        if (string.IsNullOrEmpty(field) || type.IsPrimitive || item is string or decimal) return item;
        var property = Properties.GetOrAdd((type, field), key =>
            key.Item1.GetProperty(key.Item2, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase));
        return property?.GetValue(item);
    }

    public static string ReadText(object item, string field) =>
        Inputs.InputSupport.ToInvariantString(Read(item, field));
}
