using System.Drawing;
using System.Reflection;
using System.Text.RegularExpressions;
using DocumentServer.Windows.Services;
using Xunit;

namespace DocumentServer.Windows.Tests;

public class LocalizationAndFlagTests
{
    private readonly LocalizationService _localization = new();

    [Fact]
    public void TextsFallBackToRussianThenToTheKey()
    {
        Assert.NotEqual(_localization.T("ru", "button_start"), _localization.T("en", "button_start"));
        Assert.Equal(_localization.T("ru", "button_start"), _localization.T("xx", "button_start"));
        Assert.Equal("no_such_key", _localization.T("en", "no_such_key"));
    }

    [Fact]
    public void EveryKeyTheWindowUsesHasRussianAndEnglishTexts()
    {
        var tables = (Dictionary<string, Dictionary<string, string>>)typeof(LocalizationService)
            .GetFields(BindingFlags.NonPublic | BindingFlags.Static)
            .Single(x => x.FieldType == typeof(Dictionary<string, Dictionary<string, string>>))
            .GetValue(null)!;
        var mainForm = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "..", "src", "MainForm.cs"));
        var usedKeys = Regex.Matches(mainForm, "(?:T|ByKey)\\(\"([a-z_]+)\"\\)|\"(status_[a-z_]+)\"").Cast<Match>()
            .Select(match => match.Groups[1].Success ? match.Groups[1].Value : match.Groups[2].Value)
            .Distinct();

        Assert.Equal(56, usedKeys.Count());
        Assert.Empty(usedKeys.Except(tables["ru"].Keys));
        Assert.Empty(tables["ru"].Keys.Except(tables["en"].Keys));
        Assert.Contains("{0}", tables["en"]["msg_port_busy"]);
    }

    [Fact]
    public void RussianFlagHasItsThreeStripes()
    {
        using var flag = (Bitmap)SvgFlagImageService.Load("ru.svg", new Size(32, 24));

        Assert.Equal(Color.White.ToArgb(), flag.GetPixel(16, 3).ToArgb());
        Assert.Equal(ColorTranslator.FromHtml("#0039a6").ToArgb(), flag.GetPixel(16, 12).ToArgb());
        Assert.Equal(ColorTranslator.FromHtml("#d52b1e").ToArgb(), flag.GetPixel(16, 20).ToArgb());
    }

    [Fact]
    public void MissingFlagGivesPlaceholderAndPathsAreDrawnInPlace()
    {
        using var placeholder = (Bitmap)SvgFlagImageService.Load("missing.svg", new Size(32, 24));
        Assert.Equal(Color.Silver.ToArgb(), placeholder.GetPixel(0, 0).ToArgb());
        Assert.Equal(Color.WhiteSmoke.ToArgb(), placeholder.GetPixel(16, 12).ToArgb());

        using var flag = (Bitmap)SvgFlagImageService.Load("en.svg", new Size(64, 48));
        Assert.Equal(ColorTranslator.FromHtml("#c8102e").ToArgb(), flag.GetPixel(8, 6).ToArgb());

        // After z the pen is back at the subpath's start, so the relative move lands at (16,12).
        File.WriteAllText(Path.Combine(AppContext.BaseDirectory, "flags", "closed-path.svg"),
            "<svg><path fill=\"#000000\" d=\"M0 0 h16 v12 h-16 z m16 12 h16 v12 h-16 z\"/></svg>");
        using var squares = (Bitmap)SvgFlagImageService.Load("closed-path.svg", new Size(32, 24));
        Assert.Equal(Color.Black.ToArgb(), squares.GetPixel(24, 18).ToArgb());
    }
}
