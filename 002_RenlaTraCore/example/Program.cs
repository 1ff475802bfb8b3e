/*
 * Command-line example that zips each listed folder in turn, mirrors progress into its item and
 * onto the console, then writes one report for all results. Ctrl+C cancels through a shared token.
 */
using System.IO.Compression;
using RenlaTra.Core.Models;
using RenlaTra.Core.Services;

// Enum.IsDefined rejects numeric strings such as "7", which TryParse accepts even though they name
// no level.
if (args.Length < 4 || !Enum.TryParse(args[2], ignoreCase: true, out CompressionLevel level) || !Enum.IsDefined(level))
{
    Console.Error.WriteLine("usage: <output-dir> <prefix> <Optimal|Fastest|NoCompression|SmallestSize> <folder>...");
    return 1;
}

var (outputDir, prefix) = (args[0], args[1]);
using var cts = new CancellationTokenSource();
// Setting e.Cancel keeps the process running, so cancellation reaches the compression through the
// token instead of ending the process.
Console.CancelKeyPress += (_, e) => { e.Cancel = true; cts.Cancel(); };

var zipService = new ZipService(new FileNameService());
var results = new List<ZipTaskResult>();
foreach (var folder in args[3..])
{
    var item = new ZipTaskItem(folder);
    results.Add(await zipService.CompressAsync(item, prefix, level, outputDir, new ItemProgress(item), cts.Token));
}

var reportPath = await new ReportService().GenerateAsync(outputDir, results, prefix, level.ToString());
foreach (var result in results)
{
    Console.WriteLine($"{result.FolderName}: {result.Status} {result.OutputZipPath}");
}

Console.WriteLine($"Report: {reportPath}");
return 0;

/// <summary>
/// Copies each report into the item and prints it on the compressing thread, so lines keep their order.
/// </summary>
sealed class ItemProgress(ZipTaskItem item) : IProgress<ZipTaskProgress>
{
    public void Report(ZipTaskProgress value)
    {
        item.Status = value.Status;
        item.Progress = value.Progress;
        item.Message = value.Message;
        // A report with a null path leaves the item's previously set path in place.
        if (value.OutputZipPath is not null)
        {
            item.OutputZipPath = value.OutputZipPath;
        }

        Console.WriteLine($"[{item.Status} {item.Progress,3}%] {item.Message}");
    }
}
