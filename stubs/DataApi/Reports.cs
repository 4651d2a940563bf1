// Stand-in for the separate data API service: the one PDF layout every report uses (PDFsharp).
// A report is a title, the filter it was asked with and one table (column headers + rows), paged
// onto new A4 pages when full; the answer is the PDF as base64 text, which the page hands
// unchanged to saveAsFile (a data:application/octet-stream;base64 link).
using System.Globalization;
using System.Text.RegularExpressions;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace DataApi;

public static partial class Reports
{
    const double Margin = 36, RowHeight = 13;
    static readonly NumberFormatInfo It = new() { NumberDecimalSeparator = ",", NumberGroupSeparator = "." };

    static Reports()
    {
        if (GlobalFontSettings.FontResolver is null) GlobalFontSettings.FontResolver = new FileFontResolver();
    }

    /// <summary>Amount or quantity as printed: Italian separators, fixed decimals.</summary>
    public static string N(double value, int decimals = 2) => value.ToString("N" + decimals, It);
    public static string N(decimal value, int decimals = 2) => value.ToString("N" + decimals, It);
    public static string D(DateTime value) => value.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);

    /// <summary>The report as the pages want it: base64 text of the PDF bytes.</summary>
    public static IResult Pdf(string title, string filter, string[] headers, IEnumerable<string?[]> rows)
    {
        try { return Results.Text(Convert.ToBase64String(Render(title, filter, headers, rows.ToList())), "text/plain"); }
        catch (FileNotFoundException e) { return Results.Text(e.Message, statusCode: StatusCodes.Status500InternalServerError); }
    }

    [GeneratedRegex(@"^-?[\d.]+(,\d+)?%?$")]
    private static partial Regex Numeric();

    public static byte[] Render(string title, string filter, string[] headers, List<string?[]> rows)
    {
        // Columns as wide as their longest text (capped), shrunk with the font when the table is
        // wider than a landscape page; numeric columns are right-aligned.
        var headFont = new XFont("Report", 8.5, XFontStyleEx.Bold);
        var cellFont = new XFont("Report", 8.5);
        double[] widths;
        using (var measure = XGraphics.CreateMeasureContext(new XSize(2000, 2000), XGraphicsUnit.Point, XPageDirection.Downwards))
            widths = headers.Select((h, i) => Math.Min(220, rows.Select(r => measure.MeasureString(r.ElementAtOrDefault(i) ?? "", cellFont).Width)
                .Append(measure.MeasureString(h, headFont).Width).Max()) + 6).ToArray();
        var right = headers.Select((_, i) => rows.Any(r => !string.IsNullOrEmpty(r.ElementAtOrDefault(i)))
            && rows.All(r => string.IsNullOrEmpty(r.ElementAtOrDefault(i)) || Numeric().IsMatch(r[i]!))).ToArray();
        var landscape = widths.Sum() > 595 - 2 * Margin;
        var (pageW, pageH) = landscape ? (842.0, 595.0) : (595.0, 842.0);
        var scale = Math.Max(0.6, Math.Min(1, (pageW - 2 * Margin) / widths.Sum()));
        widths = widths.Select(w => w * scale).ToArray();
        if (scale < 1) (headFont, cellFont) = (new XFont("Report", 8.5 * scale, XFontStyleEx.Bold), new XFont("Report", 8.5 * scale));

        var titleFont = new XFont("Report", 14, XFontStyleEx.Bold);
        var textFont = new XFont("Report", 9);

        using var doc = new PdfDocument();
        doc.Info.Title = title;
        XGraphics? g = null;
        double y = 0;
        var pages = 0;

        void Row(string?[] cells, XFont font)
        {
            var x = Margin;
            for (var i = 0; i < widths.Length; i++)
            {
                var text = Fit(g!, cells.ElementAtOrDefault(i) ?? "", font, widths[i] - 3);
                g!.DrawString(text, font, XBrushes.Black, new XRect(x + 1.5, y, widths[i] - 3, RowHeight),
                    right[i] ? XStringFormats.CenterRight : XStringFormats.CenterLeft);
                x += widths[i];
            }
            y += RowHeight;
        }

        void NewPage()
        {
            g?.Dispose();
            var page = doc.AddPage();
            page.Width = XUnit.FromPoint(pageW);
            page.Height = XUnit.FromPoint(pageH);
            g = XGraphics.FromPdfPage(page);
            y = Margin;
            g.DrawString($"Pagina {++pages}", textFont, XBrushes.Gray,
                new XRect(Margin, pageH - Margin + 8, pageW - 2 * Margin, 12), XStringFormats.CenterRight);
            if (pages == 1)
            {
                g.DrawString(title, titleFont, XBrushes.Black, new XRect(Margin, y, pageW - 2 * Margin, 18), XStringFormats.CenterLeft);
                y += 20;
                foreach (var line in filter.Split('\n'))
                {
                    g.DrawString(line, textFont, XBrushes.Black, new XRect(Margin, y, pageW - 2 * Margin, 12), XStringFormats.CenterLeft);
                    y += 12;
                }
                g.DrawString($"Stampato il {DateTime.Now:dd/MM/yyyy HH:mm}", textFont, XBrushes.Gray,
                    new XRect(Margin, y, pageW - 2 * Margin, 12), XStringFormats.CenterLeft);
                y += 18;
            }
            Row(headers, headFont);
            g.DrawLine(XPens.Black, Margin, y, Margin + widths.Sum(), y);
            y += 2;
        }

        NewPage();
        if (rows.Count == 0) Row(["Nessun dato"], cellFont);
        foreach (var r in rows)
        {
            if (y + RowHeight > pageH - Margin) NewPage();
            Row(r, cellFont);
        }
        g?.Dispose();

        using var stream = new MemoryStream();
        doc.Save(stream, false);
        return stream.ToArray();
    }

    /// <summary>The text cut (with "…") to the width of its column.</summary>
    static string Fit(XGraphics g, string text, XFont font, double width)
    {
        if (g.MeasureString(text, font).Width <= width) return text;
        while (text.Length > 1 && g.MeasureString(text + "…", font).Width > width) text = text[..^1];
        return text + "…";
    }
}

/// <summary>
/// PDFsharp 6 finds no fonts by itself on Linux: every family is served from one TrueType file
/// found on the machine (DejaVuSans from fonts-dejavu-core when present, else any .ttf), with its
/// bold face when one lies beside it, else simulated bold.
/// </summary>
sealed class FileFontResolver : IFontResolver
{
    readonly Lazy<(string Regular, string? Bold)> files = new(Find);

    static (string, string?) Find()
    {
        var roots = new[] { "/usr/share/fonts", "/usr/local/share/fonts",
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".fonts"),
                Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "/Library/Fonts", "/System/Library/Fonts" }
            .Where(d => d != "" && Directory.Exists(d));
        var all = roots.SelectMany(d => Directory.EnumerateFiles(d, "*.ttf", SearchOption.AllDirectories)).ToList();
        string? Named(string name) => all.FirstOrDefault(f => Path.GetFileName(f).Equals(name, StringComparison.OrdinalIgnoreCase));
        var regular = Named("DejaVuSans.ttf") ?? Named("arial.ttf") ?? Named("LiberationSans-Regular.ttf")
            ?? all.OrderBy(f => Regex.IsMatch(Path.GetFileName(f), "bold|italic|oblique", RegexOptions.IgnoreCase)).FirstOrDefault()
            ?? throw new FileNotFoundException("Nessun font TrueType trovato (installare fonts-dejavu-core)");
        var bold = Named("DejaVuSans-Bold.ttf") ?? Named("arialbd.ttf") ?? Named("LiberationSans-Bold.ttf");
        return (regular, bold);
    }

    public FontResolverInfo? ResolveTypeface(string familyName, bool bold, bool italic) =>
        bold && files.Value.Bold is not null ? new FontResolverInfo("bold", false, italic)
            : new FontResolverInfo("regular", bold, italic);

    public byte[]? GetFont(string faceName) =>
        File.ReadAllBytes(faceName == "bold" ? files.Value.Bold! : files.Value.Regular);
}
