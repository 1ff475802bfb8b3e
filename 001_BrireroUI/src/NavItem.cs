/*
 * Navigation entry whose Label raises PropertyChanged only when its value actually changes.
 * LabelKey and Page are plain auto-properties that raise no notification.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Brirero.UI;

public sealed class NavItem : INotifyPropertyChanged
{
    private string _label = string.Empty;

    public string Label
    {
        get => _label;
        set => SetField(ref _label, value);
    }

    public string LabelKey { get; set; } = string.Empty;

    public object? Page { get; set; }

    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// CallerMemberName supplies the calling property's name, so a call from the Label setter
    /// raises the event for "Label". Assigning an equal value returns early without notifying.
    /// </summary>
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
