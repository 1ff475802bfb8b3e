namespace RenlaTra.Core.Models;

public sealed record ZipTaskProgress(string Status, int Progress, string Message, string? OutputZipPath = null);
