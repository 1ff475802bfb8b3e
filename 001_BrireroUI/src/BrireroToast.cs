/*
 * Shows a toast on the active shell. Does nothing when no shell is loaded.
 */
namespace Brirero.UI;

public enum BrireroToastType
{
    Info,
    Success,
    Error
}

public static class BrireroToast
{
    public static void Show(string message, BrireroToastType type = BrireroToastType.Info, int durationMs = 3000)
    {
        BrireroShell.Active?.ShowToast(message, type, durationMs);
    }
}
