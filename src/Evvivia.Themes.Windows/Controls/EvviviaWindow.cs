/*
 * Base themed window that handles WPF's standard minimize, maximize and close system commands
 * itself, so title-bar buttons in a template can bind to them. The constructor routes each command
 * to a handler that calls the matching SystemCommands helper on this window, with maximize
 * toggling to restore.
 */
using System.Windows;
using System.Windows.Input;

namespace Evvivia.Themes.Windows.Controls {
    public class EvviviaWindow : Window {
        /// <summary>
        /// Both switches default to true. This class only stores them, so any effect depends on
        /// whatever binds to them.
        /// </summary>
        public static readonly DependencyProperty CanMinimizeWindowProperty = DependencyProperty.Register("CanMinimizeWindow", typeof(bool), typeof(EvviviaWindow), new PropertyMetadata(true));
        public static readonly DependencyProperty CanMaximizeWindowProperty = DependencyProperty.Register("CanMaximizeWindow", typeof(bool), typeof(EvviviaWindow), new PropertyMetadata(true));

        public EvviviaWindow() {
            CommandBindings.Add(new CommandBinding(SystemCommands.MinimizeWindowCommand, Minimize));
            CommandBindings.Add(new CommandBinding(SystemCommands.MaximizeWindowCommand, Maximize));
            CommandBindings.Add(new CommandBinding(SystemCommands.CloseWindowCommand, Close));
        }

        public bool CanMinimizeWindow {
            get => (bool)GetValue(CanMinimizeWindowProperty);
            set => SetValue(CanMinimizeWindowProperty, value);
        }

        public bool CanMaximizeWindow {
            get => (bool)GetValue(CanMaximizeWindowProperty);
            set => SetValue(CanMaximizeWindowProperty, value);
        }

        private void Minimize(object sender, ExecutedRoutedEventArgs e) {
            SystemCommands.MinimizeWindow(this);
        }

        private void Close(object sender, ExecutedRoutedEventArgs e) {
            SystemCommands.CloseWindow(this);
        }

        /// <summary>
        /// Virtual so subclasses can change the toggle. A maximized window is restored; any other
        /// state, including minimized, is maximized.
        /// </summary>
        protected virtual void Maximize(object sender, ExecutedRoutedEventArgs e) {
            if(WindowState == WindowState.Maximized)
                SystemCommands.RestoreWindow(this);
            else
                SystemCommands.MaximizeWindow(this);
        }
    }
}
