/*
 * Example window with a theme toggle and a yes/no dialog whose answer picks both the text and the
 * style of the toast that follows.
 */
using System.Windows;
using Brirero.UI;

namespace Brirero.Example;

public partial class MainWindow : BrireroWindow
{
    public MainWindow() => InitializeComponent();

    private void ToggleTheme_Click(object sender, RoutedEventArgs e) => BrireroTheme.Toggle();

    /// <summary>
    /// The awaited dialog result is used as a bool, so the first button ("Yes") gives the success
    /// toast.
    /// </summary>
    private async void Ask_Click(object sender, RoutedEventArgs e)
    {
        var yes = await BrireroDialog.ShowAsync("Question", "Do you like this example?", "Yes", "No");
        BrireroToast.Show(yes ? "Glad to hear it." : "Sorry to hear that.",
            yes ? BrireroToastType.Success : BrireroToastType.Error);
    }
}
