namespace SolmeRo.Helpers;

public static class MapHelper
{
    /// <summary>Copies every readable property of source onto the writable property of the same name and type on destination.</summary>
    public static void CopyPropertiesTo<TSource, TDest>(this TSource source, TDest destination)
    {
        foreach (var from in typeof(TSource).GetProperties().Where(p => p.CanRead))
        {
            var to = typeof(TDest).GetProperty(from.Name);
            if (to != null && to.CanWrite && to.PropertyType.IsAssignableFrom(from.PropertyType))
                to.SetValue(destination, from.GetValue(source));
        }
    }
}
