using System.Text;
using System.Text.RegularExpressions;

namespace RenlaTra.Core.Services;

public sealed class FileNameService
{
    private static readonly Regex MultiUnderscoreRegex = new("_+", RegexOptions.Compiled);

    public string BuildZipFileName(string prefix, string folderName, DateOnly date)
    {
        var safePrefix = SanitizeSegment(prefix, "BACKUP").ToUpperInvariant();
        var safeFolder = SanitizeSegment(folderName, "Folder");
        return $"{safePrefix}_{safeFolder}_{date:yyyy-MM-dd}.zip";
    }

    public string EnsureUniquePath(string outputDirectory, string fileName)
    {
        Directory.CreateDirectory(outputDirectory);
        var path = Path.Combine(outputDirectory, fileName);
        if (!File.Exists(path))
        {
            return path;
        }

        var baseName = Path.GetFileNameWithoutExtension(fileName);
        var extension = Path.GetExtension(fileName);
        for (var i = 1; i < 1000; i++)
        {
            path = Path.Combine(outputDirectory, $"{baseName}_{i:000}{extension}");
            if (!File.Exists(path))
            {
                return path;
            }
        }

        throw new IOException($"Could not create a unique output file for {fileName}.");
    }

    public string SanitizeSegment(string value, string fallback)
    {
        var raw = string.IsNullOrWhiteSpace(value) ? fallback : value.Trim();
        var invalid = Path.GetInvalidFileNameChars().Concat(new[] { '<', '>', ':', '"', '/', '\\', '|', '?', '*' }).ToHashSet();
        var builder = new StringBuilder(raw.Length);
        foreach (var ch in raw)
        {
            builder.Append(invalid.Contains(ch) || char.IsControl(ch) || char.IsWhiteSpace(ch) ? '_' : ch);
        }

        var safe = MultiUnderscoreRegex.Replace(builder.ToString(), "_").Trim('_', '.', ' ');
        return string.IsNullOrWhiteSpace(safe) ? fallback : safe;
    }
}
