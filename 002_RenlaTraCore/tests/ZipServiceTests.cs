/*
 * Tests ZipService, FileNameService and ReportService against real files under a temporary root
 * that Dispose deletes. MakeFolder builds input trees where each file's text is its relative path.
 * EntryNames reads zip entries back in sorted order. Recorder keeps every progress report and can
 * react to one, for example to cancel mid-run.
 */
using System.IO.Compression;
using RenlaTra.Core.Models;
using RenlaTra.Core.Services;

namespace RenlaTra.Core.Tests;

public sealed class ZipServiceTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance for each test, so every test gets its own root directory.
    /// </summary>
    private readonly string _root = Directory.CreateTempSubdirectory("renlatra-").FullName;
    private readonly ZipService _zipService = new(new FileNameService());

    /// <summary>
    /// Not created here; the services create it when they write output.
    /// </summary>
    private string Output => Path.Combine(_root, "out");

    public void Dispose() => Directory.Delete(_root, recursive: true);

    private string MakeFolder(string name, params string[] files)
    {
        var folder = Path.Combine(_root, name);
        Directory.CreateDirectory(folder);
        foreach (var file in files)
        {
            var path = Path.Combine(folder, file);
            Directory.CreateDirectory(Path.GetDirectoryName(path)!);
            File.WriteAllText(path, file);
        }

        return folder;
    }

    private static string[] EntryNames(string zipPath)
    {
        using var archive = ZipFile.OpenRead(zipPath);
        // The ordinal sort makes the assertions independent of entry order in the archive and of
        // culture.
        return archive.Entries.Select(entry => entry.FullName).Order(StringComparer.Ordinal).ToArray();
    }

    [Fact]
    public async Task CompressesFolderSkippingIgnoredAndReportsIntoTheItem()
    {
        // Four files are created, but node_modules/x.js and the file sub/cache are expected to be
        // skipped, leaving a.txt and sub/b.txt.
        var folder = MakeFolder("Proj", "a.txt", Path.Combine("sub", "b.txt"), Path.Combine("node_modules", "x.js"), Path.Combine("sub", "cache"));
        // The trailing separator checks that the folder name still resolves to Proj.
        var item = new ZipTaskItem(folder + Path.DirectorySeparatorChar);
        var reports = new Recorder(report =>
        {
            item.Status = report.Status;
            item.Progress = report.Progress;
            item.Message = report.Message;
            // Like Program's ItemProgress, a null path keeps the earlier value.
            item.OutputZipPath = report.OutputZipPath ?? item.OutputZipPath;
        });

        var result = await _zipService.CompressAsync(item, "my app", CompressionLevel.Fastest, Output, reports);

        Assert.Equal("Done", result.Status);
        Assert.True(result.Succeeded);
        // The prefix "my app" becomes MY_APP, followed by the folder name and today's date.
        Assert.Equal(Path.Combine(Output, $"MY_APP_Proj_{DateTime.Today:yyyy-MM-dd}.zip"), result.OutputZipPath);
        // Entry names use forward slashes on every OS.
        Assert.Equal(new[] { "a.txt", "sub/b.txt" }, EntryNames(result.OutputZipPath));
        Assert.Equal("Scanning", reports.Reports[0].Status);
        // The "2/2" count shows that ignored files are not counted in the total.
        Assert.Contains(reports.Reports, report => report.Message.StartsWith("Added 2/2", StringComparison.Ordinal));
        Assert.Equal(("Done", 100), (item.Status, item.Progress));
        Assert.Equal(result.OutputZipPath, item.OutputZipPath);
    }

    [Fact]
    public async Task SameFolderTwiceOnOneDayGetsNumberedName()
    {
        var item = new ZipTaskItem(MakeFolder("Proj", "a.txt"));

        await _zipService.CompressAsync(item, "p", CompressionLevel.Fastest, Output);
        // The same folder, prefix and day again must produce a name with the _001 suffix instead
        // of overwriting the first zip.
        var second = await _zipService.CompressAsync(item, "p", CompressionLevel.Fastest, Output);

        Assert.EndsWith($"P_Proj_{DateTime.Today:yyyy-MM-dd}_001.zip", second.OutputZipPath);
        Assert.True(File.Exists(second.OutputZipPath));
    }

    [Fact]
    public async Task EmptyFolderGetsEmptyMarkerEntry()
    {
        var result = await _zipService.CompressAsync(new ZipTaskItem(MakeFolder("Empty")), "p", CompressionLevel.Optimal, Output);

        // An empty folder still yields a zip with a single ".empty" entry.
        Assert.Equal(new[] { ".empty" }, EntryNames(result.OutputZipPath));
    }

    [Fact]
    public async Task MissingFolderFailsWithoutZip()
    {
        var result = await _zipService.CompressAsync(new ZipTaskItem(Path.Combine(_root, "missing")), "p", CompressionLevel.Optimal, Output);

        Assert.Equal("Failed", result.Status);
        Assert.False(result.Succeeded);
        Assert.Contains("Folder not found", result.ErrorMessage);
        // Passes whether Output was never created or exists with no files in it.
        Assert.False(Directory.Exists(Output) && Directory.EnumerateFiles(Output).Any());
    }

    [Fact]
    public async Task CancelAfterFirstFileDeletesPartialZip()
    {
        var item = new ZipTaskItem(MakeFolder("Proj", "a.txt", "b.txt", "c.txt"));
        using var cts = new CancellationTokenSource();
        var reports = new Recorder(report =>
        {
            // Cancels from inside the progress callback right after the first of three files is
            // added, so cancellation arrives while the archive is being written.
            if (report.Message.StartsWith("Added 1/", StringComparison.Ordinal)) cts.Cancel();
        });

        var result = await _zipService.CompressAsync(item, "p", CompressionLevel.Optimal, Output, reports, cts.Token);

        Assert.Equal("Canceled", result.Status);
        Assert.Equal("Canceled", reports.Reports[^1].Status);
        // The partially written zip must be removed, not left behind.
        Assert.False(File.Exists(result.OutputZipPath));
        Assert.Empty(Directory.EnumerateFiles(Output));
    }

    [Fact]
    public void SanitizeSegmentCollapsesInvalidCharactersAndFallsBack()
    {
        var names = new FileNameService();

        // Runs of invalid characters and whitespace collapse into a single underscore.
        Assert.Equal("a_b_c", names.SanitizeSegment("a<>b  \tc", "F"));
        // Leading and trailing spaces, dots and underscores are trimmed.
        Assert.Equal("x", names.SanitizeSegment(" ._x_. ", "F"));
        // When nothing usable remains, the fallback is returned.
        Assert.Equal("F", names.SanitizeSegment("   ", "F"));
        Assert.Equal("F", names.SanitizeSegment("*?|", "F"));
    }

    [Fact]
    public async Task ReportCountsResultsAndNamesTheError()
    {
        var now = DateTimeOffset.Now;
        // One success and one failure should give the counts 1 and 1, plus an Error line for the
        // failure.
        var results = new[]
        {
            new ZipTaskResult("/a", "a", "Done", "/out/a.zip", now, now, null),
            new ZipTaskResult("/b", "b", "Failed", "", now, now, "Folder not found: /b"),
        };

        var reportPath = await new ReportService().GenerateAsync(Output, results, "P", "Optimal");

        Assert.Equal(Output, Path.GetDirectoryName(reportPath));
        // The report name is report_ followed by a date and time stamp, in the output directory.
        Assert.Matches(@"^report_\d{4}-\d{2}-\d{2}_\d{2}-\d{2}-\d{2}\.txt$", Path.GetFileName(reportPath));
        var lines = File.ReadAllLines(reportPath);
        Assert.Contains("Prefix: P", lines);
        Assert.Contains("Compression level: Optimal", lines);
        Assert.Contains("Total items: 2", lines);
        Assert.Contains("Succeeded: 1", lines);
        Assert.Contains("Failed: 1", lines);
        Assert.Contains("Error: Folder not found: /b", lines);
    }

    private sealed class Recorder(Action<ZipTaskProgress>? onReport = null) : IProgress<ZipTaskProgress>
    {
        public List<ZipTaskProgress> Reports { get; } = new();

        public void Report(ZipTaskProgress value)
        {
            Reports.Add(value);
            onReport?.Invoke(value);
        }
    }
}
