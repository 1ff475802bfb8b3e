using System.IO.Compression;
using RenlaTra.Core.Models;
using RenlaTra.Core.Utils;

namespace RenlaTra.Core.Services;

public sealed class ZipService
{
    private readonly FileNameService _fileNameService;

    public ZipService(FileNameService fileNameService)
    {
        _fileNameService = fileNameService;
    }

    public Task<ZipTaskResult> CompressAsync(
        ZipTaskItem item,
        string prefix,
        CompressionLevel compressionLevel,
        string outputDirectory,
        IProgress<ZipTaskProgress>? progress = null,
        CancellationToken cancellationToken = default)
    {
        return Task.Run(() => CompressCore(item, prefix, compressionLevel, outputDirectory, progress, cancellationToken), cancellationToken);
    }

    private ZipTaskResult CompressCore(
        ZipTaskItem item,
        string prefix,
        CompressionLevel compressionLevel,
        string outputDirectory,
        IProgress<ZipTaskProgress>? progress,
        CancellationToken cancellationToken)
    {
        var startedAt = DateTimeOffset.Now;
        var outputPath = string.Empty;

        try
        {
            if (!Directory.Exists(item.FolderPath))
            {
                throw new DirectoryNotFoundException($"Folder not found: {item.FolderPath}");
            }

            var fileName = _fileNameService.BuildZipFileName(prefix, item.FolderName, DateOnly.FromDateTime(DateTime.Today));
            outputPath = _fileNameService.EnsureUniquePath(outputDirectory, fileName);
            progress?.Report(new ZipTaskProgress("Scanning", 0, $"Scanning {item.FolderName}...", outputPath));
            var skippedFolders = new List<string>();
            var files = EnumerateIncludedFiles(item.FolderPath, skippedFolders, cancellationToken).ToArray();
            var total = files.Length;
            progress?.Report(new ZipTaskProgress("Compressing", 0, $"Compressing {item.FolderName} ({total} files)...", outputPath));

            using (var stream = new FileStream(outputPath, FileMode.CreateNew, FileAccess.Write, FileShare.None, 1024 * 128))
            using (var archive = new ZipArchive(stream, ZipArchiveMode.Create))
            {
                if (total == 0)
                {
                    archive.CreateEntry(".empty");
                }

                for (var index = 0; index < files.Length; index++)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    var sourceFile = files[index];
                    var relativePath = Path.GetRelativePath(item.FolderPath, sourceFile).Replace(Path.DirectorySeparatorChar, '/');
                    archive.CreateEntryFromFile(sourceFile, relativePath, compressionLevel);

                    var itemProgress = total == 0 ? 100 : (int)Math.Round((index + 1d) / total * 100d);
                    progress?.Report(new ZipTaskProgress("Compressing", itemProgress, $"Added {index + 1}/{total}: {relativePath}", outputPath));
                }

                var warning = skippedFolders.Count == 0 ? null : $"Skipped unreadable folders: {string.Join(", ", skippedFolders)}";
                progress?.Report(new ZipTaskProgress("Done", 100, warning is null ? $"Done: {item.FolderName}" : $"Done: {item.FolderName} - {warning}", outputPath));
                return new ZipTaskResult(item.FolderPath, item.FolderName, "Done", outputPath, startedAt, DateTimeOffset.Now, warning);
            }
        }
        catch (OperationCanceledException)
        {
            TryDeletePartial(outputPath);
            progress?.Report(new ZipTaskProgress("Canceled", 0, $"Canceled: {item.FolderName}", outputPath));
            return new ZipTaskResult(item.FolderPath, item.FolderName, "Canceled", outputPath, startedAt, DateTimeOffset.Now, "Operation canceled by user.");
        }
        catch (Exception ex)
        {
            TryDeletePartial(outputPath);
            progress?.Report(new ZipTaskProgress("Failed", 0, $"Failed: {item.FolderName} - {ex.Message}", outputPath));
            return new ZipTaskResult(item.FolderPath, item.FolderName, "Failed", outputPath, startedAt, DateTimeOffset.Now, ex.Message);
        }
    }

    private static IEnumerable<string> EnumerateIncludedFiles(string rootPath, List<string> skippedFolders, CancellationToken cancellationToken)
    {
        var pending = new Stack<string>();
        pending.Push(rootPath);

        while (pending.Count > 0)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var directory = pending.Pop();
            if (!string.Equals(directory, rootPath, StringComparison.OrdinalIgnoreCase) && IgnoreRules.ShouldIgnore(directory))
            {
                continue;
            }

            IEnumerable<string> subdirectories;
            IEnumerable<string> files;
            try
            {
                subdirectories = Directory.EnumerateDirectories(directory);
                files = Directory.EnumerateFiles(directory);
            }
            catch (UnauthorizedAccessException)
            {
                skippedFolders.Add(directory);
                continue;
            }
            catch (IOException)
            {
                skippedFolders.Add(directory);
                continue;
            }

            foreach (var subdirectory in subdirectories)
            {
                if (!IgnoreRules.ShouldIgnore(subdirectory))
                {
                    pending.Push(subdirectory);
                }
            }

            foreach (var file in files)
            {
                if (!IgnoreRules.ShouldIgnore(file))
                {
                    yield return file;
                }
            }
        }
    }

    private static void TryDeletePartial(string path)
    {
        if (string.IsNullOrWhiteSpace(path) || !File.Exists(path))
        {
            return;
        }

        try
        {
            File.Delete(path);
        }
        catch
        {
            // Ignore cleanup failures; the original result already explains the issue.
        }
    }
}
