/*
 * Holds a project: its schools, charts (panel models) and their group tree, the tabs that were
 * open at save, user traits and a file name. Its serialized members go through DataContract
 * serialization as references. Each property setter returns early when the value is unchanged, and
 * otherwise raises PropertyChanged for that property and for any property derived from it. The
 * constructor and the OnDeserialized callback both end in Init. Init builds the combined student
 * view and hooks change handlers that forward edits to ModelEvents or to the Prism event
 * aggregator. Trait, class and containment queries are answered by aggregating over every school.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;
using LORVAVEX.Core.Messages;
using LORVAVEX.Core.Utils;

namespace LORVAVEX.Core.Models
{
    /// <summary>
    /// A project.
    /// </summary>
    [DataContract(IsReference = true)]
    public class Project : IModel, INotifyPropertyChanged, IGuid, IStudentSource, IStudentGroup, IModelHelpers
    {
        /// <summary>
        /// Resource strings are read once, when the type is initialized: NewProject is the default
        /// name and AllStudentsStr is the Description.
        /// </summary>
        private static readonly string NewProject = LORVAVEX.Core.Properties.Resources.NewProject;
        private static readonly string ProjectStr = LORVAVEX.Core.Properties.Resources.Project;
        private static readonly string AllStudentsStr = LORVAVEX.Core.Properties.Resources.AllStudents;

        private string name;
        private DateTime created;
        private ObservableCollection<TabData> openTabs;
        private ObservableCollection<School> schools;
        private ObservableCollection<PanelModel> panels;
        private PanelModelGroup panelModelsRoot;
        private List<LORVAVEX.Core.Models.Traits.IStaticTrait> userTraits;
        private string filename;
        private Guid guid;
        private IObservableCollection<Student> allStudentsView;

        /// <summary>
        /// Initializes a new instance of the <see cref="Project"/> class.
        /// </summary>
        /// <param name="name">optional</param>
        public Project(string name = null)
        {
            // Each new project gets a fresh Guid; a deserialized one keeps its stored Guid,
            // because the constructor is not run on that path.
            Guid = Guid.NewGuid();
            if (name == null) {
                name = NewProject;
            }

            Name = name;
            Created = DateTime.Now;
            Schools = new ObservableCollection<School>();
            PanelModels = new ObservableCollection<PanelModel>();
            OpenTabs = new ObservableCollection<TabData>();
            PanelModelGroupsRoot = PanelModelGroup.CreateRootGroup();
            UserTraits = new List<LORVAVEX.Core.Models.Traits.IStaticTrait>();
            // Init must come last, because it hooks handlers onto the Schools and PanelModels
            // collections assigned just above.
            Init();
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        [DataMember(Name = "Name")]
        public string Name
        {
            get { return name; }
            set {
                if (string.Equals(name, value)) {
                    return;
                }

                name = value;
                // Label and GuidName both return Name, so their bindings are notified too.
                OnPropertyChanged("Label");
                OnPropertyChanged("GuidName");
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Gets the time the project was created.
        /// </summary>
        [DataMember]
        public DateTime Created
        {
            get { return created; }
            private set {
                if (DateTime.Equals(created, value)) {
                    return;
                }

                created = value;
                OnPropertyChanged("Created");
            }
        }

        /// <summary>
        /// Gets the tabs that were open on last save.
        /// </summary>
        [DataMember]
        public ObservableCollection<TabData> OpenTabs
        {
            get { return openTabs; }
            private set {
                if (openTabs == value) {
                    return;
                }

                openTabs = value;
                OnPropertyChanged("OpenTabs");
            }
        }

        /// <summary>
        /// Gets a list of the schools in the project.
        /// </summary>
        /// <value>The schools.</value>
        [DataMember]
        public ObservableCollection<School> Schools
        {
            get { return schools; }
            private set {
                if (schools == value) {
                    return;
                }

                schools = value;
                // SchoolTypes is computed from Schools, so replacing the collection also
                // invalidates it.
                OnPropertyChanged("SchoolTypes");
                OnPropertyChanged("Schools");
            }
        }

        /// <summary>
        /// Gets the panel models, or charts.
        /// </summary>
        /// <value>The panel models.</value>
        [DataMember]
        public ObservableCollection<PanelModel> PanelModels
        {
            get { return panels; }
            private set {
                if (panels == value) {
                    return;
                }

                panels = value;
                OnPropertyChanged("PanelModels");
            }
        }

        /// <summary>
        /// Root of the tree that groups panel models; a new project starts with an empty root from
        /// CreateRootGroup.
        /// </summary>
        [DataMember]
        public PanelModelGroup PanelModelGroupsRoot
        {
            get { return panelModelsRoot; }
            private set {
                if (panelModelsRoot == value) {
                    return;
                }

                panelModelsRoot = value;
                OnPropertyChanged("PanelModelGroupsRoot");
            }
        }

        /// <summary>
        /// Carries no DataMember, so it is not written out with the project; the same holds for
        /// Filename.
        /// </summary>
        public List<LORVAVEX.Core.Models.Traits.IStaticTrait> UserTraits
        {
            get { return userTraits; }
            internal set {
                if (userTraits == value) {
                    return;
                }

                userTraits = value;
                OnPropertyChanged("UserTraits");
            }
        }

        /// <summary>
        /// Gets the filename.
        /// </summary>
        /// <value>The filename.</value>
        public string Filename
        {
            get { return filename; }
            set {
                if (string.Equals(filename, value)) {
                    return;
                }

                filename = value;
                OnPropertyChanged("Filename");
            }
        }

        /// <summary>
        /// Gets the unique ID.
        /// </summary>
        [DataMember]
        public Guid Guid
        {
            get { return guid; }
            set {
                if (guid == value) {
                    return;
                }

                guid = value;
                OnPropertyChanged("Guid");
            }
        }

        /// <summary>
        /// Explicit IStudentGroup view of the students, backed by the same AllStudents view.
        /// </summary>
        IEnumerable<Student> IStudentGroup.Students
        {
            get { return AllStudents; }
        }

        public IObservableCollection<Student> AllStudents
        {
            get { return allStudentsView; }
            private set {
                if (allStudentsView == value) {
                    return;
                }

                allStudentsView = value;
                // The explicit interface property is notified under its full interface-qualified
                // name.
                OnPropertyChanged("LORVAVEX.Core.Models.IStudentGroup.Students");
                OnPropertyChanged("StudentCount");
                OnPropertyChanged("AllStudents");
            }
        }

        public string Label
        {
            get { return Name; }
        }

        public string GuidName
        {
            get { return Label; }
        }

        public string Description
        {
            get { return AllStudentsStr; }
        }

        /// <summary>
        /// Each school type appears once: schools of types A, A and B yield A, B.
        /// </summary>
        public IEnumerable<SchoolType> SchoolTypes
        {
            get { return Schools.Select(s => s.Type).Distinct(); }
        }

        public int StudentCount
        {
            // The handler hooked in Init raises StudentCount whenever the view's collection
            // changes.
            get { return AllStudents.Count; }
        }

        /// <summary>
        /// DataContractSerializer does not call the constructor, so anything the constructor sets
        /// up must be repaired here.
        /// </summary>
        [OnDeserialized]
        void Deserialized(StreamingContext ctx)
        {
            // A saved project without a root group gets a new root that contains every panel
            // model, so each chart still belongs to the tree.
            if (PanelModelGroupsRoot == null) {
                PanelModelGroupsRoot = PanelModelGroup.CreateRootGroup();
                foreach (var p in PanelModels) {
                    PanelModelGroupsRoot.Contents.Add(p);
                }
            }

            if (OpenTabs == null) {
                OpenTabs = new ObservableCollection<TabData>();
            }

            // Init also runs on this path, so the student view and event hooks exist after loading
            // just as after construction.
            Init();
        }

        void Init()
        {
            // Assigned before the handlers below, because the last handler subscribes to this view
            // instance's CollectionChanged.
            AllStudents = new ProjectStudentsView(this);
            // Every property notification of the project is also forwarded to ModelEvents as a
            // data change.
            PropertyChanged += (x, y) => ModelEvents.OnDataChanged(this, y);
            Schools.CollectionChanged += (x, y) =>
            {
                ModelEvents.OnDataChanged(this, "Schools", y);
                // The student view sees no change of Schools itself, so it is told to reload.
                ((ProjectStudentsView)AllStudents).ReportCollectionChanged(x, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            };
            PanelModels.CollectionChanged += (x, y) =>
            {
                // Each chart list change is published as a PanelSettingsChangedMsg named
                // PanelModels; when no aggregator is resolved, nothing is published.
                IEventAggregator ev = ServiceLocator.Current.GetInstance<IEventAggregator>();
                if (ev == null) {
                    return;
                }

                ev.GetEvent<PanelSettingsChangedEvent>().Publish(new PanelSettingsChangedMsg(this) { Name = "PanelModels" });
            };

            AllStudents.CollectionChanged += delegate
            {
                // The lambda hooked at the top of Init gives PropertyChanged a subscriber, so it
                // is not null here.
                PropertyChanged(this, new PropertyChangedEventArgs("StudentCount"));
            };
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // The count is formatted with the invariant culture, for example "Project: Demo (2
            // schools)".
            return string.Format("Project: {0} ({1} schools)", Name, Schools.Count.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Sorts the contents of every <see cref="School"/> and <see cref="Class" /> in this project.
        /// </summary>
        public void Sort()
        {
            // Sorting is delegated to each school; the project's own list of schools keeps its
            // order.
            foreach (School s in Schools) {
                s.Sort();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public IEnumerable<LORVAVEX.Core.Models.Traits.IStaticTrait> GetAllTraits()
        {
            // A trait used by several schools is listed once, by the trait's default equality.
            return Schools.SelectMany(x => x.GetAllTraits()).Distinct();
        }

        public bool Contains(IModelHelpers other)
        {
            // True for the project itself or when any school reports containing the other model;
            // false for an empty project unless other is this.
            return this == other || Schools.Any(x => x.Contains(other));
        }

        public IEnumerable<Class> GetAllClasses()
        {
            // Classes are concatenated school by school in list order.
            return Schools.SelectMany(x => x.GetAllClasses());
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot cause a null invocation.
            var handler = PropertyChanged;
            if (handler != null) {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
