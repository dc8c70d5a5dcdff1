/*
 * Backs the analyses tab. The open, copy and remove commands each publish an event carrying the
 * PanelModel passed as the command parameter. The create command turns a PanelInfo into a new
 * panel context by calling CreateContext and publishes that. PanelTypes gathers the PanelInfos of
 * every registered IPanelProvider and groups them by Category, and it is rebuilt on each read.
 * Each instance gets a new Guid; Name and Panels are set by the creator.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using LORVAVEX.Core.Messages;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Workspace;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;

namespace LORVAVEX.Modules.Workspace.Workspace.PanelSelection
{
    /// <summary>
    /// The analyses tab: the project's panels, to open, copy or remove, and the panel types of all
    /// panel providers, to create a new analysis from.
    /// </summary>
    public class PanelsDirectory : IGuid
    {
        public PanelsDirectory()
        {
            Guid = Guid.NewGuid();
            OpenPanel = new DelegateCommand<PanelModel>(panel =>
                EventAggregator.GetEvent<OpenDocumentEvent>().Publish(new DocumentMsg { Document = panel }));
            CopyPanel = new DelegateCommand<PanelModel>(panel =>
                EventAggregator.GetEvent<PanelCopiedEvent>().Publish(new PanelCopiedMsg { Panel = panel }));
            // Only the remove message sets ShowDialog, to true; the other messages carry just the
            // panel.
            RemovePanel = new DelegateCommand<PanelModel>(panel =>
                EventAggregator.GetEvent<PanelRemovedEvent>().Publish(new PanelRemovedMsg { Panel = panel, ShowDialog = true }));
            // CreateContext is called before publishing, so info must not be null, and an
            // exception from it stops the publish.
            CreatePanel = new DelegateCommand<PanelInfo>(info =>
                EventAggregator.GetEvent<PanelCreatedEvent>().Publish(new PanelCreatedMsg { Panel = info.CreateContext() }));
        }

        public Guid Guid { get; set; }

        public string Name { get; set; }

        public ObservableCollection<PanelModel> Panels { get; set; }

        public DelegateCommand<PanelModel> OpenPanel { get; private set; }

        public DelegateCommand<PanelModel> CopyPanel { get; private set; }

        public DelegateCommand<PanelModel> RemovePanel { get; private set; }

        /// <summary>
        /// The panel types the providers offer, grouped by category.
        /// </summary>
        public IEnumerable<IGrouping<Category, PanelInfo>> PanelTypes
        {
            // Every provider is asked on each read; with no providers the result is empty. Groups
            // follow the order in which categories first appear, and ToList fixes the result so a
            // binding enumerates it only once.
            get { return ServiceLocator.Current.GetAllInstances<IPanelProvider>().SelectMany(p => p.PanelInfos).GroupBy(p => p.Category).ToList(); }
        }

        public DelegateCommand<PanelInfo> CreatePanel { get; private set; }

        private static IEventAggregator EventAggregator
        {
            get { return ServiceLocator.Current.GetInstance<IEventAggregator>(); }
        }
    }
}
