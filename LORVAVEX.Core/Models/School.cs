/*
 * Models one school in a project: its name, code, type, school years and owning project, with
 * property and collection changes reported through PropertyChanged and forwarded to ModelEvents.
 * Init builds a live SchoolStudentsView over the school's students and wires the event handlers.
 * It runs from the constructor and again after deserialization, because AllStudents is not a data
 * member and has to be rebuilt. When SchoolYears changes, both this school's student view and the
 * project's student view are reset, and StudentCount is announced.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using LORVAVEX.Core.Models.Traits;
using LORVAVEX.Core.Utils;
using LORVAVEX.Core.Properties;

namespace LORVAVEX.Core.Models
{
	/// <summary>
	/// IsReference keeps shared object identity when serializing, so the School to Project
	/// back-reference round-trips as a reference.
	/// </summary>
	[DataContract(IsReference = true)]
    public class School : IModel, INotifyPropertyChanged, IGuid, IStudentSource, IStudentGroup, IModelHelpers
    {
        private string _type;
        private string _name;
        private string _code;
        private SchoolType _schoolType;
        private ObservableCollection<SchoolYear> _schoolYears;
        private Project _project;
        private Guid _guid;
        /// <summary>
        /// Not serialized; Init recreates it.
        /// </summary>
        private IObservableCollection<Student> _cachedAllStudents;

        /// <summary>
        /// SchoolYears is assigned before Init, because Init subscribes to its CollectionChanged.
        /// The setters run before any handler is attached, so these first assignments are not
        /// forwarded to ModelEvents. The default name is used only when both name and code are
        /// null.
        /// </summary>
        public School(SchoolType type, Project project = null, string name = null, string code = null)
        {
            Guid = Guid.NewGuid();
            Code = code;
            Name = name;
            if (Code == null && Name == null)
            {
                Name = Resources.NewSchool;
            }
            Type = type;
            SchoolYears = new ObservableCollection<SchoolYear>();
            Project = project;
            if (Project != null)
            {
                Project.Schools.Add(this);
            }
            Init();
        }

        public int CurriculumDuration
        {
            get { return GetCurriculumDuration(Type); }
        }

        /// <summary>
        /// Unknown gives 0; any value outside the listed cases throws.
        /// </summary>
        public int StudentEntryAge
        {
            get
            {
                switch (Type)
                {
                    case SchoolType.Unknown:
                        return 0;
                    case SchoolType.Podstawowa:
                        return 10;
                    case SchoolType.Gimnazjum:
                        return 13;
                    case SchoolType.Liceum:
                        return 16;
                    case SchoolType.Technikum:
                        return 16;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

		[DataMember(Name = "Name")]
        public string Name
        {
            get { return _name; }
            set
            {
                // Equal values return early, so no change events are raised.
                if (string.Equals(_name, value))
                {
                    return;
                }
                _name = value;
                OnPropertyChanged("DisplayName");
                OnPropertyChanged("Label");
                OnPropertyChanged("GuidName");
                OnPropertyChanged("Description");
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Falls back to ToString when Name is null. For example, with Name null and Code "A1" it
        /// returns "A1".
        /// </summary>
        public string DisplayName
        {
            get { return (Name ?? ToString());  }
            set
            {
                // The comparison is against the displayed value. Assigning the current fallback
                // text while Name is null is ignored and leaves Name null.
                if (string.Equals(DisplayName, value))
                {
                    return;
                }
                Name = value;
                OnPropertyChanged("Label");
                OnPropertyChanged("GuidName");
                OnPropertyChanged("DisplayName");
            }
        }
        
        [DataMember(Name = "Code")]
        public string Code
        {
            get { return _code; }
            set
            {
                if (string.Equals(_code, value))
                {
                    return;
                }
                _code = value;
                OnPropertyChanged("Code");
            }
        }

        [DataMember(Name = "SchoolType")]
        public SchoolType Type
        {
            get { return _schoolType; }
            set
            {
                if (_schoolType == value)
                {
                    return;
                }
                // CurriculumDuration, StudentEntryAge and SchoolTypes are all computed from Type,
                // so each is announced here.
                _schoolType = value;
                OnPropertyChanged("CurriculumDuration");
                OnPropertyChanged("StudentEntryAge");
                OnPropertyChanged("SchoolTypes");
                OnPropertyChanged("Type");
            }
        }

		[DataMember]
        public ObservableCollection<SchoolYear> SchoolYears
        {
            get { return _schoolYears; }
            private set
            {
                if (_schoolYears == value)
                {
                    return;
                }
                _schoolYears = value;
                OnPropertyChanged("SchoolYears");
            }
        }

		[DataMember]
        public Project Project
        {
            get { return _project; }
            set
            {
                if (_project == value)
                {
                    return;
                }
                _project = value;
                OnPropertyChanged("Project");
            }
        }

		[DataMember]
        public Guid Guid
        {
            get { return _guid; }
            set
            {
                if (_guid == value)
                {
                    return;
                }
                _guid = value;
				OnPropertyChanged("Guid");
			}
		}

		public IObservableCollection<Student> AllStudents
		{
			get { return _cachedAllStudents; }
			set
			{
				if(_cachedAllStudents == value)
				{
					return;
				}
				_cachedAllStudents = value;

				OnPropertyChanged("Description");
				OnPropertyChanged("StudentCount");
				// This is the name under which the explicit IStudentGroup.Students implementation
				// is reported.
				OnPropertyChanged("LORVAVEX.Core.Models.IStudentGroup.Students");
				OnPropertyChanged("AllStudents");
			}
		}

		public string Label
		{
			get { return Resources.School + " " + DisplayName; }
		}

		public string GuidName
		{
			get { return Label;  }
		}

		public string Description
		{
			// Reads AllStudents.Count, so it needs Init to have run first.
			get { return string.Format(Resources.SchoolDescriptionFormat, Name, AllStudents.Count.ToString(CultureInfo.InvariantCulture)); }
		}

        public event PropertyChangedEventHandler PropertyChanged;

		IEnumerable<Student> IStudentGroup.Students
		{
			get { return AllStudents; }
		}

		string IStudentGroup.Description
		{
			// Unlike the public Description, this returns only the ToString text, without a
			// student count.
			get { return ToString(); }
		}

        [OnDeserialized]
        private void Deserialized(StreamingContext ctx)
        {
            Init();
        }

        private void Init()
        {
            AllStudents = new SchoolStudentsView(this);
            // Every property change, including the ones raised inside these handlers, also goes to
            // ModelEvents.
            PropertyChanged += (x, y) => ModelEvents.OnDataChanged(this, y);
            SchoolYears.CollectionChanged += (x, y) =>
            {
                ModelEvents.OnDataChanged(this, "SchoolYears", y);
                // Calls PropertyChanged directly. It cannot be null here, because the handler
                // above was just added.
                PropertyChanged(this, new PropertyChangedEventArgs("StudentCount"));
                // The student views see no change of SchoolYears themselves, so this school's view
                // and the project's view are told to reload.
                var reset = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
                ((SchoolStudentsView)AllStudents).ReportCollectionChanged(x, reset);
                // Casts Project.AllStudents to ProjectStudentsView, so any other view type there
                // throws InvalidCastException.
                if (Project != null)
                {
                    ((ProjectStudentsView)Project.AllStudents).ReportCollectionChanged(x, reset);
                }
			};
            // Additions to or removals from the student view surface as a StudentCount change.
            AllStudents.CollectionChanged += (x, y) =>
            {
                PropertyChanged(this, new PropertyChangedEventArgs("StudentCount"));
            };
        }

		/// <summary>
		/// Technikum runs 4 years, the other known types run 3, and Unknown is 0. Undefined enum
		/// values throw.
		/// </summary>
		public static int GetCurriculumDuration(SchoolType type)
		{
			switch (type)
			{
				case SchoolType.Unknown:
					return 0;
				case SchoolType.Podstawowa:
					return 3;
				case SchoolType.Gimnazjum:
					return 3;
				case SchoolType.Liceum:
					return 3;
				case SchoolType.Technikum:
					return 4;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Fallback order is Name, then Code, then the type's description, then the generic school
		/// label.
		/// </summary>
		public override string ToString()
		{
			if(Name != null)
			{
				return Name;
			}
			if(Code != null)
			{
				return Code;
			}
			if(Type != SchoolType.Unknown)
			{
				return Type.GetDescription();
			}
			return Resources.School;
		}

		public IEnumerable<IStaticTrait> GetAllTraits()
		{
			// Distinct collapses traits that appear in more than one year, using the traits' own
			// equality.
			return SchoolYears.SelectMany(x => x.GetAllTraits()).Distinct();
		}

		public bool Contains(IModelHelpers other)
		{
			// Reference equality with this school, or containment in any of its years.
			return this == other || SchoolYears.Any(x => x.Contains(other));
		}

	    public IEnumerable<Class> GetAllClasses()
	    {
	        return SchoolYears.SelectMany(x => x.Classes);
	    }

        public void Sort()
	    {
		    // Years are ordered by EndYear first, then each year orders its own contents.
		    Helpers.Sort(SchoolYears, x => x.EndYear);
		    foreach(var yr in SchoolYears)
		    {
			    yr.Sort();
		    }
	    }

	    /// <summary>
	    /// Always a one-element sequence holding the current Type.
	    /// </summary>
	    public IEnumerable<SchoolType> SchoolTypes { get { return new SchoolType[] { Type }; } }
		public virtual void OnPropertyChanged(string propertyName)
		{
			// The handler is copied to a local so a subscriber removed between the null check and
			// the call cannot cause a null invocation.
			var del = PropertyChanged;
			if (del != null)
			{
				del(this, new PropertyChangedEventArgs(propertyName));
			}
		}

	    /// <summary>
	    /// Depends on AllStudents, which Init sets.
	    /// </summary>
	    public int StudentCount { get { return AllStudents.Count; } }
    }
}
