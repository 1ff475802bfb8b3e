/*
 * Declares an attached Glyph string property that defaults to empty, with the static get and set
 * accessors that WPF needs to use it in XAML.
 */
using System.Windows;

namespace Brirero.UI;

public static class BrireroIcon
{
    public static readonly DependencyProperty GlyphProperty =
        DependencyProperty.RegisterAttached("Glyph", typeof(string), typeof(BrireroIcon), new PropertyMetadata(""));

    public static string GetGlyph(DependencyObject o) => (string)o.GetValue(GlyphProperty);

    public static void SetGlyph(DependencyObject o, string value) => o.SetValue(GlyphProperty, value);
}
