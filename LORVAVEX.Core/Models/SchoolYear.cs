/*
 * Models one school year, keyed by its end year, which owns a collection of classes and points
 * back to its school. Start year, birth year, label and description are all derived from EndYear
 * and the school's curriculum settings, so setters raise change events for every dependent
 * property. Each property change is forwarded to ModelEvents.OnDataChanged. When the class list
 * changes, the student views of this year, its school and its project are told to reload. Init
 * wires these handlers and builds the student view, both at construction and after
 * deserialization.
 */
namespace LORVAVEX.Core.Models
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Runtime.Serialization;
    using Traits;
    using Utils;
    using Res = Properties.Resources;
    
    /// <summary>
    /// IsReference=true makes the serializer keep object identity, so the cycle between this year
    /// and its School is written as shared references.
    /// </summary>
    [DataContract(IsReference=true)]
    public class SchoolYear : IModel, INotifyPropertyChanged, IGuid, IStudentSource, IStudentGroup, IModelHelpers
    {
        public const int MinimumYear = 1970;
        public const int MaximumYear = 9999;
        
        /// <summary>
        /// Passing -1, the default, takes the current year from DateTime.Now; a given school gets
        /// this year added to its SchoolYears, and Init must run last because it subscribes to
        /// Classes.
        /// </summary>
        public SchoolYear( School school = null, int endYear = -1 )
        {
            Guid     = Guid.NewGuid( );
            EndYear  = endYear == -1 ? DateTime.Now.Year : endYear;
            Classes  = new ObservableCollection<Class>( );
            School = school;
            if( School != null )
            {
                School.SchoolYears.Add( this );
            }
            Init( );
        }
        
        /// <summary>
        /// Derived as EndYear minus CurriculumDuration: an EndYear of 2030 with a duration of 4
        /// gives 2026; without a school it equals EndYear.
        /// </summary>
        public int StartYear
        {
            get
            {
                if( School == null )
                {
                    return EndYear;
                }
                return EndYear - School.CurriculumDuration;
            }
            set
            {
                // The check is against the derived value, so setting an unchanged start year
                // leaves EndYear alone.
                if( StartYear == value )
                {
                    return;
                }
                // Only EndYear is stored: a start of 2026 with a duration of 4 stores 2030.
                EndYear = value + ( School != null ? School.CurriculumDuration : 0 );
                OnPropertyChanged( "StartYear" );
            }
        }
        
        private int _endYear;
        [DataMember( Name = "EndYear" )]
        public int EndYear
        {
            get { return _endYear; }
            // Every property derived from the end year is announced here, because none of them has
            // a backing field of its own.
            set
            {
                if( _endYear == value )
                {
                    return;
                }
                _endYear = value;
                OnPropertyChanged( "StartYear" );
                OnPropertyChanged( "BirthYear" );
                OnPropertyChanged( "Label" );
                OnPropertyChanged( "GuidName" );
                OnPropertyChanged( "Description" );
                OnPropertyChanged( "EndYear" );
            }
        }
        /// <summary>
        /// Needs a School; an EndYear of 2030, entry age 6 and duration 4 give 2020.
        /// </summary>
        public int BirthYear
        {
            get
            {
                return EndYear - School.StudentEntryAge - School.CurriculumDuration;
            }
        }
        
        private ObservableCollection< Class > _classes;
        [DataMember]
        public ObservableCollection< Class > Classes
        {
            get { return _classes; }
            private set
            {
                if( _classes == value )
                {
                    return;
                }
                _classes = value;
                OnPropertyChanged( "Classes" );
            }
        }
        
        private School _school;
        [DataMember]
        public School School
        {
            get { return _school; }
            // Assigning a school here does not add this year to its SchoolYears; only the
            // constructor does that.
            set
            {
                if( _school == value )
                {
                    return;
                }
                _school = value;
                OnPropertyChanged( "StartYear" );
                OnPropertyChanged( "BirthYear" );
                OnPropertyChanged( "Project" );
                OnPropertyChanged( "SchoolTypes" );
                OnPropertyChanged( "Description" );
                OnPropertyChanged( "School" );
            }
        }
        public Project Project
        {
            get
            {
                if( School == null )
                {
                    return null;
                }
                return School.Project;
            }
        }
        
        private Guid _guid;
        [DataMember]
        public Guid Guid
        {
            get { return _guid; }
            private set
            {
                if( _guid == value )
                {
                    return;
                }
                _guid = value;
                OnPropertyChanged( "Guid" );
            }
        }
        IEnumerable< Student > IStudentGroup.Students { get { return AllStudents; } }
        public string GuidName { get { return Label; } }
        string IStudentGroup.Description { get { return ToString( ); } }
        /// <summary>
        /// Yields a one-element sequence holding the school's type, so a School is required.
        /// </summary>
        public IEnumerable< SchoolType > SchoolTypes
        {
            get
            {
                return new SchoolType[ ]{ this.School.Type };
            }
        }
        public int StudentCount
        {
            get
            {
                return AllStudents.Count;
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Not a data member; Init rebuilds the view after every construction or deserialization.
        /// </summary>
        private IObservableCollection< Student > _allStudents;
        public IObservableCollection< Student > AllStudents
        {
            get { return _allStudents; }
            private set
            {
                if( _allStudents == value )
                {
                    return;
                }
                _allStudents = value;
                // IStudentGroup.Students returns AllStudents, so the change is also raised under
                // that member's qualified name.
                OnPropertyChanged( "LORVAVEX.Core.Models.IStudentGroup.Students" );
                OnPropertyChanged( "StudentCount" );
                OnPropertyChanged( "Description" );
                OnPropertyChanged( "AllStudents" );
            }
        }
        public string Label
        {
            get
            {
                return Res.SchoolYear + " " + EndYear;
            }
        }
        public string Description
        {
            get
            {
                // The student count is formatted with the invariant culture, and a School is
                // required for its name.
                return string.Format( Res.SchoolYearDescriptionFormat, School.Name, EndYear, AllStudents.Count.ToString( CultureInfo.InvariantCulture ) );
            }
        }
        
        /// <summary>
        /// Data contract deserialization runs no constructor, so Init is needed here to restore the
        /// view and the event handlers.
        /// </summary>
        [OnDeserialized]
        private void Deserialized( StreamingContext ctx )
        {
            Init( );
        }
        
        /// <summary>
        /// AllStudents is assigned before the forwarding handler is attached, so its own change
        /// events reach only handlers already present.
        /// </summary>
        private void Init( )
        {
            AllStudents = new SchoolYearStudentsView( this );
            // Every property change of this year, including those raised with School as sender
            // below, is reported with this year as the changed model.
            PropertyChanged += ( x, y ) => ModelEvents.OnDataChanged( this, y );
            Classes.CollectionChanged += ( x, y ) =>
            {
                ModelEvents.OnDataChanged( this, "Classes", y );
                // PropertyChanged is invoked directly because the handler subscribed above means
                // it is never null here.
                PropertyChanged( this, new PropertyChangedEventArgs( "StudentCount" ) );
                PropertyChanged( School, new PropertyChangedEventArgs( "StudentCount" ) );
                // The student views see no change of Classes themselves, so this year's view and
                // the views above it are told to reload.
                var reset = new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Reset );
                ( ( SchoolYearStudentsView )AllStudents ).ReportCollectionChanged( x, reset );
                // Without a school there is no school or project view to reset.
                if( School == null )
                {
                    return;
                }
                ( ( SchoolStudentsView )School.AllStudents ).ReportCollectionChanged( x, reset );
                if( Project != null )
                {
                    ( ( ProjectStudentsView )Project.AllStudents ).ReportCollectionChanged( x, reset );
                }
            };
            // Any change in the student view, even one triggered by the reset above, raises
            // StudentCount again.
            AllStudents.CollectionChanged += ( x, y ) => PropertyChanged( this, new PropertyChangedEventArgs( "StudentCount" ) );
        }
        public override string ToString()
        {
            return Res.SchoolYear + " " + EndYear;
        }
        public IEnumerable< IStaticTrait > GetAllTraits( )
        {
            // Gathers the traits of every class and drops duplicates by default equality.
            return Classes.SelectMany( x => x.GetAllTraits( ) ).Distinct( );
        }
        public bool Contains( IModelHelpers other )
        {
            // True for this year itself or when any class reports that it contains the other
            // model.
            return this == other || Classes.Any( x => x.Contains( other ) );
        }
        public IEnumerable< Class > GetAllClasses( )
        {
            return Classes;
        }
        public void Sort( )
        {
            // Orders the classes by their Label.
            Helpers.Sort( Classes, x => x.Label );
        }
        public virtual void OnPropertyChanged( string propertyName )
        {
            // Copying the delegate first keeps a handler removed between the check and the call
            // from causing a null invocation.
            var h = PropertyChanged;
            if( h != null )
            {
                h( this, new PropertyChangedEventArgs( propertyName ) );
            }
        }
    }
}
