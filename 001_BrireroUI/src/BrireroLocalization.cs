/*
 * Switches the app language by merging one resource dictionary over the application resources, or
 * removing it. It then raises LanguageChanged so that subscribers such as the shell can relabel.
 * Get reads strings through those same resources.
 */
using System;
using System.Windows;

namespace Brirero.UI;

public enum AppLanguage
{
    English,
    Portuguese
}

public static class BrireroLocalization
{
    private static ResourceDictionary? _overlay;
    private static Uri? _portugueseSource;

    public static event EventHandler? LanguageChanged;

    public static AppLanguage Current { get; private set; } = AppLanguage.English;

    public static void Configure(Uri portugueseSource) => _portugueseSource = portugueseSource;

    public static void Apply(AppLanguage language)
    {
        var merged = Application.Current.Resources.MergedDictionaries;

        // The previous overlay is removed first, so at most one is merged and repeated Apply calls
        // don't stack dictionaries.
        if (_overlay is not null) { merged.Remove(_overlay); _overlay = null; }

        // If Configure was never called, Portuguese merges nothing, so the English strings stay
        // while Current still reports Portuguese.
        if (language == AppLanguage.Portuguese && _portugueseSource is not null)
        {
            _overlay = new ResourceDictionary { Source = _portugueseSource };
            merged.Add(_overlay);
        }

        Current = language;
        LanguageChanged?.Invoke(null, EventArgs.Empty);
    }

    public static void Toggle() =>
        Apply(Current == AppLanguage.English ? AppLanguage.Portuguese : AppLanguage.English);

    /// <summary>
    /// A key that is missing or not a string resolves to the key itself.
    /// </summary>
    public static string Get(string key) =>
        Application.Current.TryFindResource(key) as string ?? key;
}
