/*
 * Holds the state of a student grouping control: source groups, filters, separated groups, display
 * flags and the grouping currently being edited. It is serializable as a data contract and raises
 * PropertyChanged only when a stored value actually changes. The current grouping is not itself a
 * data member; its name is copied into CurrentStudentGroupingName, which is serialized in its
 * place. Clone returns a copy with its own collections and no event subscribers. Filters, groups
 * and SourceStudentGroup sources are cloned item by item, while other sources and the current
 * grouping are shared by reference.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using LORVAVEX.Common.StudentGroupingControl.Filters;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Models.Traits;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using SchoolYear = LORVAVEX.Core.Models.SchoolYear;
using Project = LORVAVEX.Core.Models.Project;
using School = LORVAVEX.Core.Models.School;
using Class = LORVAVEX.Core.Models.Class;
namespace LORVAVEX.Common.StudentGroupingControl
{
    /// <summary>
    /// Data context for the student grouping control.
    /// </summary>
    [DataContract]
    [KnownType(typeof(SchoolYear))]
    [KnownType(typeof(School))]
    [KnownType(typeof(Class))]
    [KnownType(typeof(Project))]
    [KnownType(typeof(SourceStudentGroup))]
    public class StudentGroupingControlModel : INotifyPropertyChanged, ICloneable
    {
        public event PropertyChangedEventHandler PropertyChanged;


        private IStudentGrouping _currentStudentGrouping;

        /// <summary>
        /// Indicates the separation method used to organize student group filters.
        /// </summary>
        [DataMember(Name = "IsSeparate")]
        public Boolean? IsSeparate
        {
            get { return _isSeparate; }
            set
            {
                // Because the type is Boolean?, null is a third state; == treats null as equal
                // only to null, so switching between null and false still raises the notification.
                if (_isSeparate == value) return;
                _isSeparate = value;
                OnPropertyChanged("IsSeparate");
            }
        }
        private Boolean? _isSeparate;

        /// <summary>
        /// List of groups that represent the source of the student groupings.
        /// </summary>
        [DataMember]
        public ObservableCollection<IStudentGroup> Sources
        {
            get { return _sources; }
            set
            {
                // Collections are compared by reference, so assigning a new instance notifies even
                // when its contents match. Adding or removing items raises only the collection's
                // own events, not this PropertyChanged.
                if (_sources == value) return;
                _sources = value;
                OnPropertyChanged("Sources");
            }
        }
        private ObservableCollection<IStudentGroup> _sources;

        /// <summary>
        /// Filter components for the student grouping.
        /// </summary>
        [DataMember]
        public ObservableCollection<AbstractFilter> Filters  
        {
            get { return _filters; }
            set
            {
                if (_filters == value) return;
                _filters = value;
                OnPropertyChanged("Filters");
            }
        }
        private ObservableCollection<AbstractFilter> _filters;

        /// <summary>
        /// Separated groups within the grouping.
        /// </summary>
        [DataMember]
        public ObservableCollection<GroupModel> Groups
        {
            get { return _groups; }
            set
            {
                if (_groups == value) return;
                _groups = value;
                OnPropertyChanged("Groups");
            }
        }
        private ObservableCollection<GroupModel> _groups;


        /// <summary>
        /// Current student group being manipulated.
        /// </summary>
        public IStudentGrouping CurrentStudentGrouping
        {
            get { return _currentStudentGrouping; }
            set
            {
                // Not a data member, so only the name below survives serialization.
                if (_currentStudentGrouping == value) return;
                _currentStudentGrouping = value;
                OnPropertyChanged("CurrentStudentGrouping");

                // The name is copied once per assignment, so a later change to the grouping's Name
                // is not seen here until the property is assigned again. Assigning null clears it.
                // Listeners receive the CurrentStudentGrouping notification before the name
                // notification.
                CurrentStudentGroupingName = value == null ? null : value.Name;
            }
        }



        /// <summary>
        /// Current name of the student grouping being manipulated.
        /// </summary>
        [DataMember]
        public string CurrentStudentGroupingName
        {
            get { return _currentStudentGroupingName; }
            // The setter is private, so outside code changes the name only by assigning
            // CurrentStudentGrouping.
            private set
            {
                if (_currentStudentGroupingName == value) return;
                _currentStudentGroupingName = value;
                OnPropertyChanged("CurrentStudentGroupingName");
            }
        }
        private string _currentStudentGroupingName;


        /// <summary>
        /// Indicates whether the student's short description should be displayed in the modules.
        /// </summary>
        [DataMember(IsRequired = false)]
        public bool ShortDescriptions
        {
            get { return _shortDescriptions; }
            set
            {
                if (_shortDescriptions == value) return; 
                
                _shortDescriptions = value; 
                OnPropertyChanged("ShortDescriptions");
            }
        }
        private bool _shortDescriptions;


        /// <summary>
        /// Indicates whether filters should be considered ORs or ANDs.
        /// </summary>
        [DataMember(IsRequired = false)]
        public bool OrFilters
        {
            get { return _orFilters; }
            set
            {
                if (_orFilters == value) return; 
                
                _orFilters = value;
                OnPropertyChanged("OrFilters");
            }
        }
        private bool _orFilters = false;


        /// <summary>
        /// Implemented explicitly, so callers holding the concrete type get the typed Clone below
        /// instead of an object.
        /// </summary>
        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Creates a copy of the student grouping control model.
        /// </summary>
        /// <returns>The cloned student grouping control model.</returns>
        public StudentGroupingControlModel Clone()
        {
            // Shallow copy everything from model into clone
            StudentGroupingControlModel clone = (StudentGroupingControlModel) MemberwiseClone();
            // MemberwiseClone copies the event's delegate field. Without clearing it, the setter
            // calls below would notify the original's subscribers about changes made to the clone.
            clone.PropertyChanged = null;

            // The original's field is kept in sg and restored before returning, so the original
            // ends with the same value. The clone still holds the reference MemberwiseClone
            // copied, so both share one grouping.
            IStudentGrouping sg = _currentStudentGrouping;
            _currentStudentGrouping = null;

            // Deep copy members that are initialized in constructor
            clone.Sources = new ObservableCollection<IStudentGroup>();
            // Sources, Filters and Groups are enumerated without null checks, so each must hold a
            // collection when Clone is called.
            foreach (IStudentGroup istudentgroup in Sources)
            {
                SourceStudentGroup sourceStudentGroup = istudentgroup as SourceStudentGroup;
                if (sourceStudentGroup != null)
                {
                    // Only SourceStudentGroup items get their own copy. Any other IStudentGroup is
                    // added as the same instance in both models.
                    clone.Sources.Add((IStudentGroup)sourceStudentGroup.Clone());
                }
                else
                {
                    clone.Sources.Add(istudentgroup);
                }
            }
            // Each filter and group is cloned through its own Clone and cast back, so the copies
            // do not share collection instances with the original.
            clone.Filters = new ObservableCollection<AbstractFilter>(Filters.Select(x => (AbstractFilter) x.Clone()));
            clone.Groups = new ObservableCollection<GroupModel>(Groups.Select(x => (GroupModel) x.Clone()));

            // Reset values for model
            _currentStudentGrouping = sg;

            return clone;
        }

        /// <summary>
        /// Starts with three empty collections, so the property setters notify once each and Clone
        /// can enumerate them.
        /// </summary>
        public StudentGroupingControlModel()
        {
            Sources = new ObservableCollection<IStudentGroup>();
            Filters = new ObservableCollection<AbstractFilter>();
            Groups = new ObservableCollection<GroupModel>();
        }
        public virtual void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local so that a subscriber removed between the null check
            // and the call cannot leave a null delegate to invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));

        }  
    }  
}
