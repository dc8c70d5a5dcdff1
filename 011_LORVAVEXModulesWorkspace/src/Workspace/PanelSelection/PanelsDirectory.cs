using System;
using System.Collections.ObjectModel;
using LORVAVEX.Core.Messages;
using LORVAVEX.Core.Models;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;

namespace LORVAVEX.Modules.Workspace.Workspace.PanelSelection
{
    /// <summary>
    /// The analyses tab: the project's panels, to open, copy or remove.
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
            RemovePanel = new DelegateCommand<PanelModel>(panel =>
                EventAggregator.GetEvent<PanelRemovedEvent>().Publish(new PanelRemovedMsg { Panel = panel, ShowDialog = true }));
        }

        public Guid Guid { get; set; }

        public string Name { get; set; }

        public ObservableCollection<PanelModel> Panels { get; set; }

        public DelegateCommand<PanelModel> OpenPanel { get; private set; }

        public DelegateCommand<PanelModel> CopyPanel { get; private set; }

        public DelegateCommand<PanelModel> RemovePanel { get; private set; }

        private static IEventAggregator EventAggregator
        {
            get { return ServiceLocator.Current.GetInstance<IEventAggregator>(); }
        }
    }
}
