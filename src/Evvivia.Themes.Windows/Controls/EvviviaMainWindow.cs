/*
 * Base for the application's main window. Closing it publishes a shutdown event through Prism's
 * event aggregator, and it can be hidden and later shown again with a freshly resolved data
 * context. A close that a Closing handler cancels publishes nothing.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using Evvivia.Infrastructure.Events;
using Prism.Events;

namespace Evvivia.Themes.Windows.Controls {
    public abstract class EvviviaMainWindow : EvviviaWindow {
        protected readonly IEventAggregator EventAggregator;

        protected EvviviaMainWindow(IEventAggregator eventAggregator) : base() {
            EventAggregator = eventAggregator;
        }

        protected abstract object ResolveDataContext();

        protected override void OnClosing(CancelEventArgs e) {
            base.OnClosing(e);
            if (!e.Cancel) EventAggregator.GetEvent<ShutdownApplicationEvent>().Publish();
        }

        public void HideWindow() {
            // Clears the data context before hiding so the hidden window keeps no bindings to the
            // old one; ShowWindow resolves a new one.
            DataContext = null;
            Hide();
        }

        public void ShowWindow() {
            DataContext = ResolveDataContext();
            Show();
        }
    }
}
