/*
 * Switches between dark and light by merging a light overlay dictionary over the base resources,
 * or removing it. It then repaints the native title bar of every open BrireroWindow so the caption
 * matches.
 */
using System;
using System.Linq;
using System.Windows;

namespace Brirero.UI;

public enum AppTheme
{
    Dark,
    Light
}

public static class BrireroTheme
{
    private static ResourceDictionary? _overlay;

    public static AppTheme Current { get; private set; } = AppTheme.Dark;

    public static void Apply(AppTheme theme)
    {
        var merged = Application.Current.Resources.MergedDictionaries;

        // The old overlay is dropped before any new one is added, so at most one is merged. Dark
        // means no overlay at all.
        if (_overlay is not null) { merged.Remove(_overlay); _overlay = null; }

        if (theme == AppTheme.Light)
        {
            _overlay = new ResourceDictionary { Source = new Uri("pack://application:,,,/Brirero.UI;component/Themes/Light.xaml") };
            merged.Add(_overlay);
        }

        Current = theme;

        // Refresh title bar colours/icon on all open windows
        foreach (var w in Application.Current.Windows.OfType<BrireroWindow>())
            w.ApplyThemeToTitleBar();
    }

    public static void Toggle() => Apply(Current == AppTheme.Dark ? AppTheme.Light : AppTheme.Dark);
}
