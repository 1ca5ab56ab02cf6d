/*
 * Code-behind that only loads the settings view's markup.
 */
using System.Windows.Controls;

namespace Evvivia.Modules.Vpn.GeneralSettings.Views;

public partial class GeneralSettingsView : UserControl
{
    public GeneralSettingsView()
    {
        InitializeComponent();
    }
}
