using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace RenlaTra.Core.Models;

public sealed class ZipTaskItem : INotifyPropertyChanged
{
    private int _progress;
    private string _status = "Waiting";
    private string _outputZipPath = string.Empty;
    private string _message = string.Empty;

    public ZipTaskItem(string folderPath)
    {
        FolderPath = folderPath;
        FolderName = Path.GetFileName(folderPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
        if (string.IsNullOrWhiteSpace(FolderName))
        {
            FolderName = folderPath;
        }
    }

    public string FolderPath { get; }

    public string FolderName { get; }

    public string Status
    {
        get => _status;
        set => SetField(ref _status, value);
    }

    public int Progress
    {
        get => _progress;
        set => SetField(ref _progress, Math.Clamp(value, 0, 100));
    }

    public string OutputZipPath
    {
        get => _outputZipPath;
        set => SetField(ref _outputZipPath, value);
    }

    public string Message
    {
        get => _message;
        set => SetField(ref _message, value);
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    private void SetField<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value))
        {
            return;
        }

        field = value;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
