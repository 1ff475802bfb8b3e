/*
 * Configures Brirero localization from the Strings.pt.xaml pack resource before the rest of
 * application startup runs.
 */
using System;
using System.Windows;
using Brirero.UI;

namespace Brirero.Example;

public partial class App : Application
{
    protected override void OnStartup(StartupEventArgs e)
    {
        BrireroLocalization.Configure(new Uri("pack://application:,,,/Strings.pt.xaml"));
        base.OnStartup(e);
    }
}
