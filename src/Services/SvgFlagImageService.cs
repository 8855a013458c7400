/*
 * Renders a small subset of SVG flag files from the app's flags folder into GDI+ bitmaps. Load
 * parses the file as XML, scales a 32 by 24 viewbox to the requested size, and passes each rect,
 * circle, polygon and path element to DrawElement in document order, so later shapes paint over
 * earlier ones. Colours are looked up through ancestor elements, and numbers are parsed with the
 * invariant culture. Path data becomes straight-line subpaths built from M, L, H, V and Z
 * commands. A missing file yields a bordered grey placeholder instead.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace DocumentServer.Windows.Services;

public static class SvgFlagImageService
{
    /// <summary>
    /// These are the drawing units every flag is assumed to use; Load scales them to the target
    /// size, and DrawRect falls back to them when width or height is missing.
    /// </summary>
    private const float ViewBoxWidth = 32;
    private const float ViewBoxHeight = 24;

    public static Image Load(string fileName, Size size)
    {
        var path = Path.Combine(AppContext.BaseDirectory, "flags", fileName);
        if (!File.Exists(path))
        {
            return CreatePlaceholder(size);
        }

        var document = XDocument.Load(path);
        var bitmap = new Bitmap(size.Width, size.Height);
        using var graphics = Graphics.FromImage(bitmap);
        graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
        graphics.Clear(Color.Transparent);
        // Shapes are drawn in viewbox units: for a 64 by 48 target the scale is 2 on both axes, so
        // a rect at x 16 lands at pixel 32. Stroke widths scale the same way.
        graphics.ScaleTransform(size.Width / ViewBoxWidth, size.Height / ViewBoxHeight);

        foreach (var element in document.Descendants().Where(x => x.Name.LocalName is "rect" or "circle" or "polygon" or "path"))
        {
            DrawElement(graphics, element);
        }

        // The caller owns the returned bitmap and must dispose it.
        return bitmap;
    }

    private static void DrawElement(Graphics graphics, XElement element)
    {
        var fill = ReadInheritedColor(element, "fill");
        var stroke = ReadInheritedColor(element, "stroke");
        // Unlike fill and stroke, stroke width is read from the element itself, not its ancestors,
        // and defaults to 1 viewbox unit.
        var strokeWidth = ReadFloat(element.Attribute("stroke-width")?.Value, 1);

        switch (element.Name.LocalName)
        {
            case "rect":
                DrawRect(graphics, element, fill);
                break;
            case "circle":
                DrawCircle(graphics, element, fill);
                break;
            case "polygon":
                DrawPolygon(graphics, element, fill);
                break;
            case "path":
                DrawPath(graphics, element, fill, stroke, strokeWidth);
                break;
        }
    }

    private static void DrawRect(Graphics graphics, XElement element, Color? fill)
    {
        if (fill == null)
        {
            return;
        }

        var x = ReadFloat(element.Attribute("x")?.Value);
        var y = ReadFloat(element.Attribute("y")?.Value);
        // A rect without width or height covers the whole viewbox, which suits a full-flag
        // background; x and y default to 0.
        var width = ReadFloat(element.Attribute("width")?.Value, ViewBoxWidth);
        var height = ReadFloat(element.Attribute("height")?.Value, ViewBoxHeight);

        using var brush = new SolidBrush(fill.Value);
        graphics.FillRectangle(brush, x, y, width, height);
    }

    private static void DrawCircle(Graphics graphics, XElement element, Color? fill)
    {
        if (fill == null)
        {
            return;
        }

        var cx = ReadFloat(element.Attribute("cx")?.Value);
        var cy = ReadFloat(element.Attribute("cy")?.Value);
        // A missing radius reads as 0, which gives an empty ellipse.
        var r = ReadFloat(element.Attribute("r")?.Value);

        using var brush = new SolidBrush(fill.Value);
        graphics.FillEllipse(brush, cx - r, cy - r, r * 2, r * 2);
    }

    private static void DrawPolygon(Graphics graphics, XElement element, Color? fill)
    {
        if (fill == null)
        {
            return;
        }

        var points = ReadPoints(element.Attribute("points")?.Value);
        // Fewer than three points cannot enclose an area, so nothing is drawn.
        if (points.Length < 3)
        {
            return;
        }

        using var brush = new SolidBrush(fill.Value);
        graphics.FillPolygon(brush, points);
    }

    private static void DrawPath(Graphics graphics, XElement element, Color? fill, Color? stroke, float strokeWidth)
    {
        var subpaths = ReadPathSubpaths(element.Attribute("d")?.Value);
        if (subpaths.Count == 0)
        {
            return;
        }

        // A path with a stroke is only outlined, even if it also has a fill; only paths without a
        // stroke are filled.
        if (stroke != null)
        {
            using var pen = new Pen(stroke.Value, strokeWidth) { StartCap = System.Drawing.Drawing2D.LineCap.Round, EndCap = System.Drawing.Drawing2D.LineCap.Round };
            foreach (var subpath in subpaths)
            {
                // DrawLines needs at least two points, so a lone move-to is skipped.
                if (subpath.Count > 1)
                {
                    graphics.DrawLines(pen, subpath.ToArray());
                }
            }

            return;
        }

        if (fill == null)
        {
            return;
        }

        using var brush = new SolidBrush(fill.Value);
        foreach (var subpath in subpaths)
        {
            // Filling needs three points, and each subpath is filled as its own polygon.
            if (subpath.Count > 2)
            {
                graphics.FillPolygon(brush, subpath.ToArray());
            }
        }
    }

    private static PointF[] ReadPoints(string? value)
    {
        var numbers = ReadNumbers(value).ToArray();
        var points = new List<PointF>();
        // Numbers are paired in order, so "0,0 32,0 16,24" gives three points; an odd trailing
        // number is dropped.
        for (var i = 0; i + 1 < numbers.Length; i += 2)
        {
            points.Add(new PointF(numbers[i], numbers[i + 1]));
        }

        return points.ToArray();
    }

    private static IEnumerable<float> ReadNumbers(string? value)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            yield break;
        }

        // Commas and spaces are never matched, so any separator works; "-1.5", ".5" and "10" each
        // count as one number.
        foreach (Match match in NumberRegex().Matches(value))
        {
            yield return ReadFloat(match.Value);
        }
    }

    private static List<List<PointF>> ReadPathSubpaths(string? value)
    {
        var subpaths = new List<List<PointF>>();
        if (string.IsNullOrWhiteSpace(value))
        {
            return subpaths;
        }

        // Tokens are single letters or numbers: "M2 3h4" yields M, 2, 3, h and 4.
        var tokens = PathTokenRegex().Matches(value).Cast<Match>().Select(x => x.Value).ToArray();
        var index = 0;
        var command = ' ';
        var current = PointF.Empty;
        List<PointF>? currentSubpath = null;

        while (index < tokens.Length)
        {
            // A number with no command token before it reuses the last command, which is how
            // repeated coordinates continue a line.
            if (IsCommand(tokens[index]))
            {
                command = tokens[index++][0];
            }

            switch (command)
            {
                case 'M':
                case 'm':
                    if (!TryReadPoint(tokens, ref index, out var moveTo))
                    {
                        // A command missing its coordinates ends parsing and keeps the subpaths
                        // read so far.
                        return subpaths;
                    }

                    if (command == 'm')
                    {
                        // At the start, current is (0,0), so a leading m acts like M.
                        moveTo = new PointF(current.X + moveTo.X, current.Y + moveTo.Y);
                    }

                    current = moveTo;
                    currentSubpath = [current];
                    subpaths.Add(currentSubpath);
                    // Extra coordinate pairs after a move-to are treated as line-tos that keep the
                    // move's relative or absolute form: "m 1 1 2 2" moves to (1,1) and then lines
                    // to (3,3).
                    command = command == 'm' ? 'l' : 'L';
                    break;

                case 'L':
                case 'l':
                    if (!TryReadPoint(tokens, ref index, out var lineTo))
                    {
                        return subpaths;
                    }

                    if (command == 'l')
                    {
                        lineTo = new PointF(current.X + lineTo.X, current.Y + lineTo.Y);
                    }

                    current = lineTo;
                    (currentSubpath ??= []).Add(current);
                    break;

                case 'H':
                case 'h':
                    if (!TryReadNumber(tokens, ref index, out var x))
                    {
                        return subpaths;
                    }

                    // For "M2 3 h4 v5 z", M gives (2,3), h4 gives (6,3), v5 gives (6,8) and z
                    // appends (2,3), so the subpath holds four points.
                    current = new PointF(command == 'h' ? current.X + x : x, current.Y);
                    (currentSubpath ??= []).Add(current);
                    break;

                case 'V':
                case 'v':
                    if (!TryReadNumber(tokens, ref index, out var y))
                    {
                        return subpaths;
                    }

                    current = new PointF(current.X, command == 'v' ? current.Y + y : y);
                    (currentSubpath ??= []).Add(current);
                    break;

                case 'Z':
                case 'z':
                    if (currentSubpath != null && currentSubpath.Count > 0)
                    {
                        // Closing repeats the first point so DrawLines strokes the final edge back
                        // to the start, and relative commands that follow start from there.
                        currentSubpath.Add(currentSubpath[0]);
                        current = currentSubpath[0];
                    }

                    break;

                default:
                    // Before any command, or after an unsupported one such as a curve, tokens are
                    // skipped one at a time until a known command appears.
                    index++;
                    break;
            }
        }

        return subpaths;
    }

    private static bool TryReadPoint(string[] tokens, ref int index, out PointF point)
    {
        point = PointF.Empty;
        // The reads go x then y. If y is missing, the method fails and the caller stops parsing,
        // so the advanced index is not used again.
        if (!TryReadNumber(tokens, ref index, out var x) || !TryReadNumber(tokens, ref index, out var y))
        {
            return false;
        }

        point = new PointF(x, y);
        return true;
    }

    private static bool TryReadNumber(string[] tokens, ref int index, out float number)
    {
        number = 0;
        // Stopping at a command token without consuming it lets the main loop read that command
        // next.
        if (index >= tokens.Length || IsCommand(tokens[index]))
        {
            return false;
        }

        number = ReadFloat(tokens[index++]);
        return true;
    }

    private static bool IsCommand(string token)
    {
        // Tokens come from PathTokenRegex, so a one-letter token is always a command and anything
        // else is a number.
        return token.Length == 1 && char.IsLetter(token[0]);
    }

    private static Color? ReadInheritedColor(XElement element, string attributeName)
    {
        for (XElement? current = element; current != null; current = current.Parent)
        {
            var value = current.Attribute(attributeName)?.Value;
            if (!string.IsNullOrWhiteSpace(value))
            {
                // "none" stops the search, so a child can switch off a colour set on its group.
                if (value.Equals("none", StringComparison.OrdinalIgnoreCase))
                {
                    return null;
                }

                return ColorTranslator.FromHtml(value);
            }
        }

        // When nothing is set anywhere, fill falls back to black and stroke to none, so unstyled
        // shapes are filled but not outlined.
        return attributeName.Equals("fill", StringComparison.OrdinalIgnoreCase) ? Color.Black : null;
    }

    private static float ReadFloat(string? value, float defaultValue = 0)
    {
        // The invariant culture keeps "0.5" parsing the same under a comma-decimal locale; null or
        // unparseable input gives the default.
        return float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var result)
            ? result
            : defaultValue;
    }

    private static Image CreatePlaceholder(Size size)
    {
        var bitmap = new Bitmap(size.Width, size.Height);
        using var graphics = Graphics.FromImage(bitmap);
        graphics.Clear(Color.WhiteSmoke);
        using var pen = new Pen(Color.Silver);
        // The border is drawn one pixel in from the right and bottom edges because a rectangle
        // outline extends one pixel past its width and height.
        graphics.DrawRectangle(pen, 0, 0, size.Width - 1, size.Height - 1);
        return bitmap;
    }

    private static Regex NumberRegex() => new("[-+]?(?:\\d*\\.)?\\d+");

    private static Regex PathTokenRegex() => new("[A-Za-z]|[-+]?(?:\\d*\\.)?\\d+");
}
