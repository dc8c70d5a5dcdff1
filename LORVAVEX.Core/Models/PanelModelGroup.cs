/*
 * Stores a named, serializable folder of panel models and nested groups, forming a tree. Init
 * attaches handlers that publish a PanelSettingsChangedEvent through the event aggregator on any
 * property or Contents change. Those handlers also set the Folder back-reference on each
 * PanelModel added to the group. After deserialization the back-references are restored and the
 * handlers are attached again. AllGroupsDFS and ContentsDFS walk the nested groups depth-first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using LORVAVEX.Core.Messages;
using LORVAVEX.Core.Utils;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;

namespace LORVAVEX.Core.Models {

    /// <summary>
    /// These KnownType attributes let the serializer handle Contents entries, which are declared
    /// only as IModel.
    /// </summary>
    [KnownType(typeof (PanelModel))]
    [KnownType(typeof (PanelModelGroup))]
    [DataContract(IsReference = true)]
    public class PanelModelGroup : IModel, INotifyPropertyChanged, IGuid {

        private ObservableCollection<IModel> _contents;
        private string _name;
        private Guid _guid;

        [DataMember]
        public ObservableCollection<IModel> Contents {
            get { return _contents; }
            set {
                if (_contents == value) return;
                _contents = value;
                OnPropertyChanged("Contents");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [DataMember]
        [Localizable(true)]
        public string Name {
            get { return _name; }
            set {
                // string.Equals compares ordinally and treats two nulls as equal, so it also works
                // for the initial null name.
                if (string.Equals(_name, value)) return;
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        [DataMember]
        public Guid Guid {
            get { return _guid; }
            private set {
                if (_guid == value) return;
                _guid = value;
                OnPropertyChanged("Guid");
            }
        }

        public PanelModelGroup() {
            Guid = Guid.NewGuid();
            Contents = new ObservableCollection<IModel>();
            Init();
        }

        [OnDeserialized]
        protected void OnDeserialized(StreamingContext sc) {
            foreach (var p in Contents.OfType<PanelModel>())
                p.Folder = this;
            Init();
        }

        private void Init() {
            PropertyChanged += (e, a) => {
                var ea = ServiceLocator.Current.GetInstance<IEventAggregator>();
                // If no aggregator is resolved, the change is simply not published.
                if (ea == null)
                    return;
                ea.GetEvent<PanelSettingsChangedEvent>().Publish(
                    new PanelSettingsChangedMsg(this) {Name = a.PropertyName});
            };
            Contents.CollectionChanged += (e, a) => {
                // For Add and Move, NewItems holds the inserted or moved items. PanelModels among
                // them are pointed at this group, and nested groups are left alone.
                if (a.Action == NotifyCollectionChangedAction.Add ||
                    a.Action == NotifyCollectionChangedAction.Move)
                    foreach (var pm in a.NewItems.OfType<PanelModel>()) {
                        pm.Folder = this;
                    }
                // The "Contents" message is published for every kind of change, including Remove
                // and Reset.
                var ea = ServiceLocator.Current.GetInstance<IEventAggregator>();
                if (ea == null)
                    return;
                ea.GetEvent<PanelSettingsChangedEvent>().Publish(
                    new PanelSettingsChangedMsg(this) {Name = "Contents"});
            };
        }

        /// <summary>
        /// Pre-order traversal. For a root holding G1, which contains G2, followed by G3, the
        /// result is root, G1, G2, G3. PanelModels are not yielded.
        /// </summary>
        public IEnumerable<PanelModelGroup> AllGroupsDFS() {
            yield return this;
            foreach (var e in ContentsDFS()) yield return e;
        }

        public IEnumerable<PanelModelGroup> ContentsDFS() {
            return Contents.OfType<PanelModelGroup>().SelectMany(e => e.AllGroupsDFS());
        }

        internal static PanelModelGroup CreateRootGroup() {
            // The fixed name marks the top of the tree.
            return new PanelModelGroup() { Name = "---root---" };
        }

        public virtual void OnPropertyChanged(string propertyName) {
            var handler = PropertyChanged;
            if (handler != null) {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

    }
}
