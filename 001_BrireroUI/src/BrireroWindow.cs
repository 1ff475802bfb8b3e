using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Brirero.UI;

/// <summary>
/// Base window that paints the native Windows title bar to match the app
/// theme — required for light themes so the caption bar stops rendering in
/// the system dark colours.
/// </summary>
public class BrireroWindow : Window
{
    /// <summary>
    /// DWM attribute ids passed to DwmSetWindowAttribute; the value for each is a 4-byte int.
    /// </summary>
    private const int DWMWA_USE_IMMERSIVE_DARK_MODE = 20;
    private const int DWMWA_CAPTION_COLOR           = 35;
    private const int DWMWA_TEXT_COLOR              = 36;

    [DllImport("dwmapi.dll", PreserveSig = true)]
    private static extern int DwmSetWindowAttribute(IntPtr hwnd, int attr, ref int value, int size);

    public BrireroWindow()
    {
        // Display formatting with grayscale rendering, plus layout rounding, keep text and edges
        // snapped to whole pixels.
        TextOptions.SetTextFormattingMode(this, TextFormattingMode.Display);
        TextOptions.SetTextRenderingMode(this, TextRenderingMode.Grayscale);
        UseLayoutRounding = true;
        try
        {
            Icon = new BitmapImage(new Uri("pack://application:,,,/Brirero.UI;component/Assets/BrireroSymbol.png"));
        }
        catch { /* top-level window remains without an icon */ }
    }

    /// <summary>
    /// The native handle exists only from here, so earlier calls cannot reach the title bar.
    /// </summary>
    protected override void OnSourceInitialized(EventArgs e)
    {
        base.OnSourceInitialized(e);
        ApplyThemeToTitleBar();
    }

    public void ApplyThemeToTitleBar()
    {
        var hwnd = new WindowInteropHelper(this).Handle;
        // Before the handle exists there is nothing to paint; OnSourceInitialized calls again
        // later.
        if (hwnd == IntPtr.Zero) return;

        bool isLight = BrireroTheme.Current == AppTheme.Light;

        try
        {
            // The light theme gets the dark symbol and the dark theme the plain one, so the icon
            // contrasts with the caption bar.
            var iconPath = isLight ? "BrireroSymbol.Dark.png" : "BrireroSymbol.png";
            Icon = new BitmapImage(new Uri($"pack://application:,,,/Brirero.UI;component/Assets/{iconPath}"));
        }
        catch { }

        // Dark mode attribute drives button hover/highlight colours
        int darkMode = isLight ? 0 : 1;
        // The HRESULT is ignored, so where Windows rejects an attribute the default caption stays.
        DwmSetWindowAttribute(hwnd, DWMWA_USE_IMMERSIVE_DARK_MODE, ref darkMode, sizeof(int));

        // Caption bar background
        int caption = isLight ? 0x00F5F4F4 : 0x00181818;
        // DWM reads colours as 0x00BBGGRR, blue in the low-order byte.
        DwmSetWindowAttribute(hwnd, DWMWA_CAPTION_COLOR, ref caption, sizeof(int));

        // Caption text (BGR)
        int text = isLight ? 0x001A1A1A : 0x00F5F5F5;
        DwmSetWindowAttribute(hwnd, DWMWA_TEXT_COLOR, ref text, sizeof(int));
    }
}
