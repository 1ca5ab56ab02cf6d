/*
 * Code-behind for the shortcut list screen; it only loads the XAML.
 */
using System.Windows.Controls;

namespace Evvivia.Modules.Vpn.KeyboardShortcuts.Views
{
    public partial class KeyboardShortcutsView : UserControl
    {
        public KeyboardShortcutsView()
        {
            InitializeComponent();
        }
    }
}
