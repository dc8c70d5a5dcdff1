/*
 * A dialog view model for picking a trait from Traits into SelectedTrait. Its command closes the
 * given window and then publishes ShowTraitCreatorEvent through the event aggregator, so a
 * listener can open the trait creator. Closing is never blocked, and nothing is cleaned up on
 * close.
 */
using System.Collections.Generic;
using System.Windows;
using LORVAVEX.Core;
using LORVAVEX.Core.Messages;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Models.Traits;
using LORVAVEX.Core.Services;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;

namespace LORVAVEX.Common.DynamicGrid
{
    public class TraitPickerViewModel : IDialogViewModel
    {
        private readonly IEventAggregator _eventAggregator;

        public TraitPickerViewModel()
        {
            CreateNewTrait = new DelegateCommand<Window>(OnCreateNewTrait);
            // The event aggregator is resolved at construction, so ServiceLocator must be
            // configured before this view model is created.
            _eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
        }

        public DelegateCommand<Window> CreateNewTrait { get; set; }
        public List<IStaticTrait> Traits
        {
            get; set;
        }
        public IStaticTrait SelectedTrait { get; set; }

        private void OnCreateNewTrait(Window w)
        {
            // The picker window is closed before the event is published, so the creator appears in
            // place of the picker and not on top of it.
            w.Close();
            _eventAggregator.GetEvent<ShowTraitCreatorEvent>().Publish(new ShowCreatorEventMsg());
        }

        public bool CanClose()
        {
            // The dialog can always be closed, and Close has nothing to release.
            return true;
        }

        public void Close()
        {

        }
    }
}
