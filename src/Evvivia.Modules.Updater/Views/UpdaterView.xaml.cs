/*
 * Hosts the updater in the app's main-window style and gets its view model from the Unity
 * container.
 */
using Evvivia.Modules.Updater.ViewModels;
using Evvivia.Themes.Windows.Controls;
using Prism.Events;
using System.Windows;
using Unity;

namespace Evvivia.Modules.Updater.Views
{
    /// <summary>
    /// Interaction logic for UpdaterView.xaml
    /// </summary>
    public partial class UpdaterView : EvviviaMainWindow
    {
        private readonly IUnityContainer _unityContainer;

        public UpdaterView(IEventAggregator eventAggregator, IUnityContainer unityContainer)
            : base(eventAggregator)
        {
            _unityContainer = unityContainer;

            InitializeComponent();
        }

        /// <summary>
        /// Each resolve builds a new UpdaterViewModel, whose constructor starts the download
        /// straight away.
        /// </summary>
        protected override object ResolveDataContext()
        {
            return _unityContainer.Resolve<UpdaterViewModel>();
        }
    }
}
