namespace RenlaTra.Core.Utils;

public static class IgnoreRules
{
    private static readonly HashSet<string> IgnoredNames = new(StringComparer.OrdinalIgnoreCase)
    {
        ".git", ".vscode", "node_modules", "bin", "obj", "cache", "logs", "temp", "tmp"
    };

    public static bool ShouldIgnore(string path)
    {
        var name = Path.GetFileName(path.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
        return !string.IsNullOrWhiteSpace(name) && IgnoredNames.Contains(name);
    }
}
