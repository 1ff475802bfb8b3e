/*
 * Checks the theme XAML dictionaries against resource keys scraped from the library sources as
 * text. Source finds the src folder, KeysOf collects every x:Key in one dictionary, and the test
 * compares these sets with the regex matches.
 */
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Brirero.UI.Tests;

/// <summary>
/// WPF does not run here, so the theme dictionaries are read as XML against the keys the
/// Brirero.UI sources look up by name.
/// </summary>
public sealed class ThemeDictionaryTests
{
    private static readonly XNamespace Xaml = "http://schemas.microsoft.com/winfx/2006/xaml";

    /// <summary>
    /// CallerFilePath is filled in at compile time with this file's path, so src is found as a
    /// sibling of the tests folder whatever the working directory.
    /// </summary>
    private static string Source([CallerFilePath] string here = "") =>
        Path.GetFullPath(Path.Combine(Path.GetDirectoryName(here)!, "..", "src"));

    private static HashSet<string> KeysOf(string dictionary) =>
        XDocument.Load(Path.Combine(Source(), "Themes", dictionary))
            .Descendants().Select(element => (string?)element.Attribute(Xaml + "Key"))
            .OfType<string>().ToHashSet();

    [Fact]
    public void EveryLookedUpKeyIsInDarkAndEveryBrushInLight()
    {
        // Group 1 captures a quoted key passed to FindResource or given as the second argument of
        // SetResourceReference; group 2 captures the bare name after DynamicResource.
        var lookup = new Regex(@"(?:FindResource\(|SetResourceReference\([^,]+,\s*)""(\w+)""|DynamicResource (\w+)");
        var used = Directory.EnumerateFiles(Source(), "*.*")
            .Where(file => file.EndsWith(".cs") || file.EndsWith(".xaml"))
            .SelectMany(file => lookup.Matches(File.ReadAllText(file)))
            .Select(match => match.Groups[1].Success ? match.Groups[1].Value : match.Groups[2].Value)
            .ToHashSet();
        var dark = KeysOf("Dark.xaml");
        var light = KeysOf("Light.xaml");

        // Guards the regex itself: the scraped keys must still include these seven known names.
        Assert.Superset(new HashSet<string> { "BrireroAccentBrush", "BrireroFontUi", "BrireroFontBody", "BrireroToastCard", "BrireroTextPrimaryBrush", "BrireroSurfaceBrush", "BrireroTextMutedBrush" }, used);
        // Every scraped key must exist in Dark.xaml, but Light.xaml only has to define the keys
        // ending in Brush.
        Assert.Subset(dark, used);
        Assert.Subset(light, used.Where(key => key.EndsWith("Brush")).ToHashSet());
    }
}
