/*
 * Pop-up view for recording a new shortcut. Whichever object provides the dialog's result also
 * becomes the view's DataContext, so the XAML bindings and the result callback always reach the
 * same view model.
 */
using System.Windows.Controls;
using Evvivia.Modules.Vpn.KeyboardShortcuts.ViewModels;
using Evvivia.Themes.Dialogs.Interfaces;
using Unity;

namespace Evvivia.Modules.Vpn.KeyboardShortcuts.Views
{
    public partial class RecordNewShortcutView : UserControl, IHaveResultObject<object>
    {
        private readonly IUnityContainer _unityContainer;

        public IHaveResult<object> HaveResult { get; set; }

        public RecordNewShortcutView(IUnityContainer unityContainer)
        {
            _unityContainer = unityContainer;

            InitializeComponent();
        }
        
        public void ResolveHaveResult()
        {
            // Each call builds a new view model from the container and replaces any earlier one.
            var recordNewShortcutViewModel = _unityContainer.Resolve<RecordNewShortcutViewModel>();
            
            HaveResult = recordNewShortcutViewModel;
            DataContext = recordNewShortcutViewModel;
        }

        /// <summary>
        /// Lets the caller supply an existing result object instead of resolving one.
        /// </summary>
        public void SetHaveResult(IHaveResult<object> haveResult)
        {
            HaveResult = haveResult;
            DataContext = haveResult;
        }
    }
}
