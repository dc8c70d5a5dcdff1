/*
 * Prism module found through its MEF export. When Prism initializes it, it registers three views
 * with their view models in the dialog service, which it takes from the global service locator.
 */
using LORVAVEX.Common.DynamicGrid;
using LORVAVEX.Core.Services;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.ServiceLocation;

namespace LORVAVEX.Common
{
    [ModuleExport(typeof(CommonModule))]
    public class CommonModule : Microsoft.Practices.Prism.Modularity.IModule
    {
        private readonly IEventAggregator _eventAggregator;

        public CommonModule()
        {
        }

        #region IModule Members

        public void Initialize()
        {
            // The locator must already hold an IDialogService; otherwise GetInstance throws and no
            // view is registered.
            var ds = ServiceLocator.Current.GetInstance<IDialogService>();

            ds.RegisterView<ClassPicker, ClassPickerViewModel>();
            ds.RegisterView<TraitPicker, TraitPickerViewModel>();
            ds.RegisterView<TraitCreator, TraitCreatorViewModel>();
        }

        #endregion
    }
}
