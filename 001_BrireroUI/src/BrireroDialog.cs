/*
 * Sends dialog requests to the active shell and returns a task that is true on confirm and false
 * otherwise. With no active shell the task is false at once.
 */
using System.Threading.Tasks;

namespace Brirero.UI;

public static class BrireroDialog
{
    public static Task<bool> ShowAsync(string title, string message,
        string confirmText = "OK", string? cancelText = "Cancelar")
    {
        var shell = BrireroShell.Active;
        if (shell is null) return Task.FromResult(false);
        return shell.ShowDialogAsync(title, message, confirmText, cancelText);
    }

    /// <summary>
    /// Passing null as cancelText collapses the cancel button, so only the OK button remains.
    /// </summary>
    public static Task ShowInfoAsync(string title, string message, string okText = "OK")
        => ShowAsync(title, message, okText, null);
}
