/*
 * Models one lettered class in a school year, holding its students and the traits recorded for
 * them, and keeps the two in step. Constructing with a year registers the class in that year's
 * Classes, and Init then wires collection and property events to ModelEvents. Init runs again
 * after deserialization, since handlers are not serialized. Each change to Students is re-raised,
 * with indexes shifted, on the flattened student views of the year, school and project. SetTraits,
 * AddTrait and RemoveTrait also update every student's stored values.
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
using LORVAVEX.Core.Properties;
using LORVAVEX.Core.Utils;
using Microsoft.Practices.ServiceLocation;

namespace LORVAVEX.Core.Models {

    [Localizable(false)]
    [DataContract(IsReference = true)]
    public class Class : IModel, INotifyPropertyChanged, IGuid, IStudentSource, IStudentGroup, IModelHelpers {


        #region Constructors

        /// <summary>
        /// Creates a class with no year and the '\0' symbol, so it is not registered in any year's
        /// Classes.
        /// </summary>
        public Class() : this(null, '\0', false) {

        }

        public Class(SchoolYear year) : this(year, NewClassSymbol(year), false) {
        }

        /// <summary>
        /// Picks the letter after the highest existing symbol rather than filling gaps. For
        /// example, with classes A, B and D the highest is D and E is returned, so C stays unused.
        /// When Z is taken, the search restarts at A and returns the first unused letter.
        /// </summary>
        public static char NewClassSymbol(SchoolYear year) {
            if (year == null)
                return 'Z';
            if (!year.Classes.Any())
                return 'A';

            // Max compares chars by code value, so this is the alphabetically last symbol for
            // upper-case letters.
            var highest = year.Classes.Select(x => x.Symbol).Max();
            var i = (highest == 'Z') ? 'A' : (char)(highest + 1);

            // If every letter from the starting point to Z is already used, the loop ends and the
            // method falls through to 'Z'.
            for (; i <= 'Z'; i++)
                if (year.Classes.All(x => x.Symbol != i))
                    return i;

            // Also reached when the highest symbol sorts above 'Z', because the loop condition is
            // then false from the start.
            return 'Z';
        }

        /// <summary>
        /// The collections are created before the class is added to the year and before Init
        /// subscribes to them. Notifications raised by the setters here reach no handler, because
        /// Init runs last.
        /// </summary>
        public Class(SchoolYear year, char symbol, bool isCreationFromTreeView = false) {
            Guid = Guid.NewGuid();
            SchoolYear = year;
            // Only the constructor upper-cases the symbol; the Symbol setter stores whatever it is
            // given.
            Symbol = char.ToUpper(symbol);
            Traits = new ObservableCollection<IStaticTrait>();
            Students = new ObservableCollectionAlias<Student>();
            // The year sees the class while its Students list is still empty.
            if (SchoolYear != null)
                SchoolYear.Classes.Add(this);
            IsCreationFromTree = isCreationFromTreeView;
            Init();
        }

        #endregion

        #region Public Properties

        #region Model structure

        /// <summary>
        /// Besides SchoolYear itself, this raises change events for the values derived from it:
        /// School, Project, Description and SchoolTypes. The setter does not add the class to, or
        /// remove it from, any year's Classes.
        /// </summary>
        [DataMember]
        public SchoolYear SchoolYear {
            get { return _schoolYear; }
            set {
                if (_schoolYear == value) return;
                _schoolYear = value;
                OnPropertyChanged("School");
                OnPropertyChanged("Description");
                OnPropertyChanged("SchoolTypes");
                OnPropertyChanged("Project");
                OnPropertyChanged("SchoolYear");
            }
        }

        public School School {
            get { return (SchoolYear == null) ? null : SchoolYear.School; }
        }

        public Project Project {
            get { return (SchoolYear == null) ? null : SchoolYear.Project; }
        }

        [DataMember]
        public IObservableCollection<Student> Students {
            get { return _students; }
            private set {
                if (_students == value) return;
                _students = value;
                // This is the name used for the explicit IStudentGroup.Students implementation, so
                // bindings through that interface also refresh.
                OnPropertyChanged("LORVAVEX.Core.Models.IStudentGroup.Students");
                OnPropertyChanged("Description");
                OnPropertyChanged("StudentCount");
                OnPropertyChanged("AllStudents");
                OnPropertyChanged("Students");
            }
        }

        [DataMember(Name = "Symbol")]
        public char Symbol {
            get { return _symbol; }
            // There is no equality check, so every assignment raises all four notifications, even
            // when the value is unchanged.
            set {
                _symbol = value;
                OnPropertyChanged("Label");
                OnPropertyChanged("GuidName");
                OnPropertyChanged("Description");
                OnPropertyChanged("Symbol");
            }
        }

        public bool IsCreationFromTree {
            get { return _isCreationFromTree; }
            set {
                if (_isCreationFromTree == value) return;
                _isCreationFromTree = value;
                OnPropertyChanged("IsCreationFromTree");
            }
        }
        #endregion

        #region Traits

        [DataMember]
        public ObservableCollection<IStaticTrait> Traits {
            get { return _traits; }
            private set {
                if (_traits == value) return;
                _traits = value;
                OnPropertyChanged("Description");
                OnPropertyChanged("Traits");
            }
        }

        public ITraitRegistry TraitRegistry {
            // Resolved from the service locator on first read unless a registry was assigned
            // earlier.
            get {
                if (_traitRegistry == null) {
                    _traitRegistry = ServiceLocator.Current.GetInstance<ITraitRegistry>();
                }
                return _traitRegistry;
            }
            set {
                if (_traitRegistry == value) return;
                _traitRegistry = value;
                OnPropertyChanged("TraitRegistry");
            }
        }

        #endregion

        #region IGuid

        [DataMember]
        public Guid Guid {
            get { return _guid; }
            private set {
                if (_guid == value) return;
                _guid = value;
                OnPropertyChanged("Guid");
            }
        }

        #endregion

        #endregion

        #region Public Methods

        /// <summary>
        /// With clear true the given list replaces Traits. With clear false the existing traits are
        /// merged with the new ones, and Distinct with the logical comparer keeps the first of any
        /// logically equal pair, so an existing trait wins over a new one. If validation throws,
        /// neither the students nor Traits have been changed.
        /// </summary>
        public void SetTraits(IEnumerable<IStaticTrait> value, bool clear = true) {
            // Copies the input into a new list so the sequence is enumerated only once.
            var newValue = new List<IStaticTrait>(value.AsEnumerable());
            if (!clear) {
                newValue = new List<IStaticTrait>(Traits.Union(newValue).
                    Distinct(new TraitUtils.LogicalTraitComparer()).
                    Cast<IStaticTrait>());
            }
            // In the merge case logical duplicates were already removed, so in practice this
            // rejects duplicates only in a replacing list.
            if (!ValidateTraits(newValue))
                throw new ArgumentException("New trait list contains duplicate entries", "value");
            // Each student's values are rewritten against the new list before Traits itself
            // changes.
            foreach (var s in Students) {
                s.RewriteTraits(newValue, true);
            }
            // Clear followed by the adds raises one Reset and then one Add event per trait on
            // Traits.
            Traits.Clear();
            newValue.ForEach(Traits.Add);
        }

        /// <summary>
        /// Remove a trait and related data.
        /// </summary>
        public void RemoveTrait(IStaticTrait trait) {
            Traits.Remove(trait);
            // Each student's value is removed by trait.ID, so it only drops entries stored under
            // exactly that key.
            foreach (var s in Students)
                s.Values.Remove(trait.ID);
        }

        /// <summary>
        /// Add a trait with an optional default value. Data for
        /// existing students is initialized to this value, and
        /// defaults to null otherwise.
        /// </summary>
        public void AddTrait(IStaticTrait trait, object defaultValue = null) {
            // Presence is judged by IDTraitPart of the IDs, so two traits whose IDs share that
            // part count as the same trait. The exception is thrown before anything has been
            // modified.
            if (Traits.Any(t => TraitUtils.IDTraitPart(t.ID) == TraitUtils.IDTraitPart(trait.ID)))
                throw new ArgumentException("Trait already present", "trait");

            Traits.Add(trait);
            // Every existing student gets defaultValue under trait.ID, overwriting any value
            // already stored under that key.
            foreach (var s in Students)
                s[trait.ID] = defaultValue;
        }

        /// <summary>
        /// Returns false at the first element that is logically equal to an earlier one, and
        /// returns true for an empty sequence.
        /// </summary>
        public static bool ValidateTraits(IEnumerable<IStaticTrait> value) {
            var s = new HashSet<IStaticTrait>(new TraitUtils.LogicalTraitComparer());
            foreach (var x in value) {
                if (s.Contains(x))
                    return false;
                s.Add(x);
            }
            return true;
        }

        #endregion

        #region Private Members

        private LORVAVEX.Core.Models.Traits.ITraitRegistry _traitRegistry;
        private SchoolYear _schoolYear;
        private IObservableCollection<Student> _students;
        private char _symbol;
        private bool _isCreationFromTree;
        private ObservableCollection<IStaticTrait> _traits;
        private Guid _guid;

        [OnDeserialized()]
        private void Deserialized(StreamingContext ctx) {
            Init();
        }

        private void Init() {
            // StudentsOnCollectionChanged is subscribed before the ModelEvents forwarder, so the
            // aggregate views are updated first.
            Students.CollectionChanged += StudentsOnCollectionChanged;
            Students.CollectionChanged += (x, y) => ModelEvents.OnDataChanged(this, "Students", y);
            // Every property change, including the StudentCount change raised below, is reported
            // to ModelEvents. Subscribing here also ensures PropertyChanged is non-null when the
            // handler on the next lines invokes it directly.
            PropertyChanged += (x, y) => ModelEvents.OnDataChanged(this, y);
            Traits.CollectionChanged += (x, y) => ModelEvents.OnDataChanged(this, "Traits", y);
            // AllStudents is the same collection as Students, so every student change also raises
            // StudentCount.
            AllStudents.CollectionChanged += (x, y) => PropertyChanged(this, new PropertyChangedEventArgs("StudentCount"));
        }

        /// <summary>
        /// Re-raises a Students change on each enclosing flattened view, offsetting indexes by the
        /// number of students that come before this class. For example, in a year whose Classes are
        /// A with 3 students, B with 2, then this class, an add at index 1 here becomes index 6 in
        /// the year view. The school offset adds the counts of earlier years, and the project
        /// offset adds the counts of earlier schools. Forwarding stops at the first level that is
        /// null.
        /// </summary>
        private void StudentsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs args) {
            if (SchoolYear == null)
                return;
            var yearGroup = (SchoolYearStudentsView)SchoolYear.AllStudents;
            // TakeWhile stops at this class, so only the classes listed before it contribute to
            // the offset.
            var offsetYear = SchoolYear.Classes.TakeWhile(@class => @class != this).Sum(@class => @class.Students.Count);
            yearGroup.ReportCollectionChanged(sender, Translate(offsetYear, args));
            if (School == null)
                return;
            var schoolGroup = (SchoolStudentsView)School.AllStudents;
            var offsetSchool = offsetYear + School.SchoolYears.TakeWhile(year => year != SchoolYear).Sum(year => year.AllStudents.Count);
            schoolGroup.ReportCollectionChanged(sender, Translate(offsetSchool, args));
            if (Project == null)
                return;
            var projectGroup = (ProjectStudentsView)Project.AllStudents;
            var offsetProject = offsetSchool + Project.Schools.TakeWhile(school => school != School).Sum(school => school.AllStudents.Count);
            projectGroup.ReportCollectionChanged(sender, Translate(offsetProject, args));
        }

        /// <summary>
        /// Shifts the starting index of a change by offset and keeps its item lists. Reset carries
        /// no items and is passed through unchanged. Move, and any other action, throws
        /// NotSupportedException.
        /// </summary>
        private static NotifyCollectionChangedEventArgs Translate(int offset, NotifyCollectionChangedEventArgs args) {
            switch (args.Action) {
                case NotifyCollectionChangedAction.Replace:
                    return new NotifyCollectionChangedEventArgs(args.Action, args.NewItems, args.OldItems,
                        offset + args.OldStartingIndex);
                case NotifyCollectionChangedAction.Remove:
                    return new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove,
                        args.OldItems, offset + args.OldStartingIndex);
                case NotifyCollectionChangedAction.Add:
                    return new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add,
                        args.NewItems, offset + args.NewStartingIndex);
                case NotifyCollectionChangedAction.Reset:
                    return new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);

                default:
                    throw new NotSupportedException();
            }
        }

        #endregion

        public override string ToString() {
            // Uses the invariant culture, so the output does not depend on the user's locale.
            return string.Format("Class {0} ({1} students, {2} traits)",
                Symbol.ToString(CultureInfo.InvariantCulture),
                Students.Count.ToString(CultureInfo.InvariantCulture),
                Traits.Count.ToString(CultureInfo.InvariantCulture));
        }

        public IEnumerable<IStaticTrait> GetAllTraits()
        {
            return Traits;
        }

        public bool Contains(IModelHelpers other)
        {
            // This is reference equality, so a class contains only itself.
            return this == other;
        }

        public IEnumerable<Class> GetAllClasses()
        {
            // A class is a leaf group, so it yields only itself.
            yield return this;
        }

        #region IStudentSource Members

        IEnumerable<Student> IStudentGroup.Students {
            get { return Students; }
        }

        #endregion

        #region IModel

        public string Label {
            // The localized prefix and the symbol are joined with no separator in between.
            get { return Properties.Resources.Class + Symbol; }
        }

        public string GuidName {
            get { return Label; }
        }

        public string Description {
            // Requires the class to be attached to a year that has a school, because both are
            // dereferenced here.
            get
            {
                return string.Format(Properties.Resources.ClassDescriptionFormat, School.Name,
                    SchoolYear.BirthYear, Symbol,
                    Students.Count.ToString(CultureInfo.InvariantCulture),
                    Traits.Count.ToString(CultureInfo.InvariantCulture));
            }
        }
        #endregion

        #region ISchoolGroup Members

        public IEnumerable<SchoolType> SchoolTypes {
            // Returns one element, the type of the owning school, and requires School to be
            // non-null.
            get { return new[] { School.Type }; }
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        public int StudentCount {
            get { return Students.Count; }
        }

        public IObservableCollection<Student> AllStudents {
            // Because a class is the leaf group, its complete student list is just its own
            // Students.
            get { return Students; }
        }

        public virtual void OnPropertyChanged(string propertyName) {
            // The handler is copied to a local so that an unsubscription between the null check
            // and the call cannot cause a null invocation.
            var handler = PropertyChanged;
            if (handler != null) {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
