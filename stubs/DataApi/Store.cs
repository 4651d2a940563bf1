// Stand-in for the separate data API service: every record lives in memory while it runs.
// Store holds one Table<T> per model type; MapTable maps the plain list / get / add / update /
// delete routes of a table from its key, so the route files only add the special cases.
using System.Globalization;
using System.Text.Json;

namespace DataApi;

public sealed class Store
{
    readonly Dictionary<Type, object> tables = [];

    /// <summary>One lock for all tables; code that reads Rows of several tables holds it.</summary>
    public object Gate { get; } = new();

    public Table<T> Define<T>(Func<T, object[]> key, Action<T>? fill = null) where T : class =>
        (Table<T>)(tables[typeof(T)] = new Table<T>(Gate, key, fill));

    public Table<T> Of<T>() where T : class => (Table<T>)tables[typeof(T)];

    /// <summary>A key value as the callers write it in the URL.</summary>
    public static string Format(object? value) => value switch
    {
        DateTime d => d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
        IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
        _ => value?.ToString() ?? ""
    };
}

/// <summary>
/// Records of one type. Stored records are never changed in place: updates replace them, and
/// every answer is a copy completed by Fill with its linked records (customer, agent, article...).
/// </summary>
public sealed class Table<T>(object gate, Func<T, object[]> key, Action<T>? fill) where T : class
{
    static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web);
    readonly List<T> rows = [];

    /// <summary>Runs under the lock before a new record is stored (e.g. to assign its number).</summary>
    public Action<T>? OnAdd { get; set; }
    /// <summary>Runs under the lock before a record is added or replaced (e.g. to key its lines).</summary>
    public Action<T>? OnWrite { get; set; }

    /// <summary>The stored records themselves; hold the store's Gate while using them.</summary>
    public List<T> Rows => rows;

    public string[] KeyOf(T row) => key(row).Select(Store.Format).ToArray();

    bool Match(T row, string[] k) => KeyOf(row).SequenceEqual(k, StringComparer.OrdinalIgnoreCase);

    public T? Find(params string[] k) { lock (gate) return rows.FirstOrDefault(r => Match(r, k)); }

    public T? Get(params string[] k) { lock (gate) return Find(k) is { } r ? Out(r) : null; }

    public List<T> List(Func<T, bool>? where = null)
    {
        lock (gate) return rows.Where(where ?? (_ => true)).Select(Out).ToList();
    }

    public bool Add(T row)
    {
        lock (gate)
        {
            OnAdd?.Invoke(row);
            OnWrite?.Invoke(row);
            if (Find(KeyOf(row)) is not null) return false;
            rows.Add(row);
            return true;
        }
    }

    public bool Replace(T row)
    {
        lock (gate)
        {
            var i = rows.FindIndex(r => Match(r, KeyOf(row)));
            if (i < 0) return false;
            OnWrite?.Invoke(row);
            rows[i] = row;
            return true;
        }
    }

    public T? Remove(params string[] k)
    {
        lock (gate)
        {
            var i = rows.FindIndex(r => Match(r, k));
            if (i < 0) return null;
            var row = rows[i];
            rows.RemoveAt(i);
            return Out(row);
        }
    }

    public int RemoveAll(Func<T, bool> where) { lock (gate) return rows.RemoveAll(r => where(r)); }

    /// <summary>Next free number for a key the service assigns (1 for an empty table).</summary>
    public int Next(Func<T, int> number) { lock (gate) return rows.Count == 0 ? 1 : rows.Max(number) + 1; }

    /// <summary>A copy of a record for an answer, completed with its linked records.</summary>
    public T Out(T row)
    {
        var copy = Copy(row);
        fill?.Invoke(copy);
        return copy;
    }

    public static T Copy(T row) => JsonSerializer.Deserialize<T>(JsonSerializer.SerializeToUtf8Bytes(row, Json), Json)!;
}

[Flags]
public enum Crud { List = 1, Get = 2, Add = 4, Update = 8, Delete = 16, Keyed = Get | Add | Update | Delete, All = Keyed | List }

public static class Api
{
    /// <summary>
    /// Maps the plain routes of a table: GET prefix (list), GET prefix/keys (the record, or JSON
    /// null when missing: the pages fall back to a new record), POST prefix (409 when the key
    /// exists), PUT prefix/keys (400 when the body has another key, 404 when missing) and
    /// DELETE prefix/keys (the deleted record, 404 when missing).
    /// </summary>
    public static void MapTable<T>(this IEndpointRouteBuilder app, Table<T> table, string prefix, string keyRoute,
        Crud crud = Crud.Keyed, Action<T>? afterDelete = null) where T : class
    {
        var names = keyRoute.Split('/').Select(s => s.Trim('{', '}')).ToArray();
        string[] Key(HttpContext c) => names.Select(n => c.Request.RouteValues[n]?.ToString() ?? "").ToArray();
        var item = $"{prefix}/{keyRoute}";

        if (crud.HasFlag(Crud.List)) app.MapGet(prefix, () => table.List());
        if (crud.HasFlag(Crud.Get)) app.MapGet(item, (HttpContext c) => OrNull(table.Get(Key(c))));
        if (crud.HasFlag(Crud.Add)) app.MapPost(prefix, (T row) => Add(table, row, prefix));
        if (crud.HasFlag(Crud.Update)) app.MapPut(item, (HttpContext c, T row) => Update(table, row, Key(c)));
        if (crud.HasFlag(Crud.Delete))
            app.MapDelete(item, (HttpContext c) =>
            {
                if (table.Remove(Key(c)) is not { } removed) return NotFound;
                afterDelete?.Invoke(removed);
                return Results.Ok(removed);
            });
    }

    public static IResult Add<T>(Table<T> table, T row, string prefix) where T : class =>
        table.Add(row)
            ? Results.Created($"/{prefix}/{string.Join('/', table.KeyOf(row).Select(Uri.EscapeDataString))}", table.Out(row))
            : Results.Conflict("Esiste già un record con la stessa chiave");

    public static IResult Update<T>(Table<T> table, T row, string[] routeKey) where T : class
    {
        if (!table.KeyOf(row).SequenceEqual(routeKey, StringComparer.OrdinalIgnoreCase))
            return Results.BadRequest("La chiave dell'indirizzo non corrisponde a quella del record");
        return table.Replace(row) ? Results.Ok(table.Out(row)) : NotFound;
    }

    public static IResult NotFound => Results.NotFound("Record non trovato");

    /// <summary>The record as JSON, or the JSON literal null (GetFromJsonAsync then gives null).</summary>
    public static IResult OrNull(object? value) =>
        value is null ? Results.Text("null", "application/json") : Results.Json(value);

    /// <summary>"**", "*ALL*" or an empty segment mean "every code" in the list filters.</summary>
    public static bool Any(string? code) => string.IsNullOrEmpty(code) || code is "**" or "*ALL*";

    public static bool Is(string? a, string? b) => string.Equals(a ?? "", b ?? "", StringComparison.OrdinalIgnoreCase);

    /// <summary>A yyyy-MM-dd filter value; a bad one throws FormatException, answered with 400.</summary>
    public static DateTime Day(string s) => DateTime.ParseExact(s, "yyyy-MM-dd", CultureInfo.InvariantCulture);

    public static bool Within(DateTime d, DateTime from, DateTime to) => d.Date >= from.Date && d.Date <= to.Date;

    /// <summary>Highest numeric document number among the given ones, 0 when there is none.</summary>
    public static int LastNumber(IEnumerable<string> numbers) =>
        numbers.Select(n => int.TryParse(n, out var v) ? v : 0).DefaultIfEmpty(0).Max();
}
