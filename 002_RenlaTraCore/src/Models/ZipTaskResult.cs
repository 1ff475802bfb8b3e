namespace RenlaTra.Core.Models;

public sealed record ZipTaskResult(
    string FolderPath,
    string FolderName,
    string Status,
    string OutputZipPath,
    DateTimeOffset StartedAt,
    DateTimeOffset FinishedAt,
    string? ErrorMessage)
{
    public bool Succeeded => string.Equals(Status, "Done", StringComparison.OrdinalIgnoreCase);
}
