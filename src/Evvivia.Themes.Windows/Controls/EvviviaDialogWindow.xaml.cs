/*
 * Adapts the themed window to Prism's IDialogWindow so that Prism's dialog service can host dialog
 * content in it. Each explicit interface member forwards to the matching inherited Window member.
 * Setting content, owner, data context or style through the interface therefore changes the window
 * itself, and handlers added to Loaded, Closed or Closing attach directly to the window's own
 * events.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Prism.Services.Dialogs;

namespace Evvivia.Themes.Windows.Controls {
    /// <summary>
    ///     EvviviaDialogWindow is outdated. Please use NavigationService.NavigateToPopUpRegionAsync
    /// </summary>
    [Obsolete("EvviviaDialogWindow is outdated. Please use NavigationService.NavigateToPopUpRegionAsync")]
    public partial class EvviviaDialogWindow : EvviviaWindow, IDialogWindow {
        public EvviviaDialogWindow() {
            InitializeComponent();
        }

        /// <summary>
        /// Holds the result for the caller to read once the dialog closes; nothing in this class
        /// assigns it.
        /// </summary>
        public IDialogResult Result { get; set; }

        #region Explicit IDialogWindow interface implementation

        object IDialogWindow.Content {
            get => Content;
            set => Content = value;
        }

        void IDialogWindow.Close() {
            Close();
        }

        Window IDialogWindow.Owner {
            get => Owner;
            set => Owner = value;
        }

        void IDialogWindow.Show() {
            Show();
        }

        /// <summary>
        /// Passes WPF's ShowDialog result through unchanged; the call returns only after the window
        /// closes.
        /// </summary>
        bool? IDialogWindow.ShowDialog() {
            return ShowDialog();
        }

        object IDialogWindow.DataContext {
            get => DataContext;
            set => DataContext = value;
        }

        event RoutedEventHandler IDialogWindow.Loaded {
            add => Loaded += value;
            remove => Loaded -= value;
        }

        event EventHandler IDialogWindow.Closed {
            add => Closed += value;
            remove => Closed -= value;
        }

        event System.ComponentModel.CancelEventHandler IDialogWindow.Closing {
            add => Closing += value;
            remove => Closing -= value;
        }

        Style IDialogWindow.Style {
            get => Style;
            set => Style = value;
        }
        #endregion
    }
}
