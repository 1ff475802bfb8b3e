using System.Text;
using RenlaTra.Core.Models;

namespace RenlaTra.Core.Services;

public sealed class ReportService
{
    public async Task<string> GenerateAsync(
        string outputDirectory,
        IReadOnlyCollection<ZipTaskResult> results,
        string prefix,
        string compressionProfile,
        CancellationToken cancellationToken = default)
    {
        Directory.CreateDirectory(outputDirectory);
        var now = DateTimeOffset.Now;
        var reportPath = Path.Combine(outputDirectory, $"report_{now:yyyy-MM-dd_HH-mm-ss}.txt");

        var sb = new StringBuilder();
        sb.AppendLine("RenlaTra - Final Report");
        sb.AppendLine($"Generated at: {now:yyyy-MM-dd HH:mm:ss zzz}");
        sb.AppendLine($"Prefix: {prefix}");
        sb.AppendLine($"Compression level: {compressionProfile}");
        sb.AppendLine($"Total items: {results.Count}");
        sb.AppendLine($"Succeeded: {results.Count(result => result.Succeeded)}");
        sb.AppendLine($"Failed: {results.Count(result => !result.Succeeded)}");
        sb.AppendLine(new string('-', 80));

        foreach (var result in results)
        {
            sb.AppendLine($"Folder: {result.FolderName}");
            sb.AppendLine($"Source: {result.FolderPath}");
            sb.AppendLine($"Status: {result.Status}");
            sb.AppendLine($"Started: {result.StartedAt:yyyy-MM-dd HH:mm:ss zzz}");
            sb.AppendLine($"Finished: {result.FinishedAt:yyyy-MM-dd HH:mm:ss zzz}");
            sb.AppendLine($"Output: {result.OutputZipPath}");
            if (!string.IsNullOrWhiteSpace(result.ErrorMessage))
            {
                sb.AppendLine($"Error: {result.ErrorMessage}");
            }
            sb.AppendLine(new string('-', 80));
        }

        await File.WriteAllTextAsync(reportPath, sb.ToString(), Encoding.UTF8, cancellationToken);
        return reportPath;
    }
}
