using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using LORVAVEX.Core.Utils;

namespace LORVAVEX.Core.Models
{
    /// <summary>
    /// A student in the project.
    /// </summary>
    [DataContract(IsReference = true)]
    public class Student : IModel, INotifyPropertyChanged, IGuid
    {
        private Class _class;
        private ObservableDictionary<string, object> values;
        private Guid _guid;

        /// <summary>
        /// Initializes a new instance of the Student class.
        /// </summary>
        /// <param name="clazz">The class the student is in</param>
        /// <exception cref="ArgumentNullException">clazz</exception>
        public Student(Class clazz)
        {
            // The ID is assigned before the null check, so it is set even when the constructor
            // throws.
            Guid = Guid.NewGuid();
            if (clazz == null) {
                throw new ArgumentNullException("clazz");
            }

            Class = clazz;

            // Every trait of the class starts with a null entry, so HasTrait is true for all of
            // them while HasTraitValue stays false until a value is set.
            Values = new ObservableDictionary<string, object>();
            foreach (var t in clazz.Traits) {
                Values[t.ID] = null;
            }

            // The Class setter never adds to Students, so the student registers itself with its
            // class here.
            clazz.Students.Add(this);

            // Init runs last, so notifications raised while the object is built are not forwarded
            // to ModelEvents.
            Init();
        }

        /// <summary>
        /// DataContractSerializer does not run constructors, so the ModelEvents forwarding has to
        /// be attached again after loading.
        /// </summary>
        [OnDeserialized]
        void OnDeserialized(StreamingContext ctx)
        {
            Init();
        }

        void Init()
        {
            PropertyChanged += (x, y) => ModelEvents.OnDataChanged(this, y);
        }

        /// <summary>
        /// Initializes a new instance of the Student class.
        /// </summary>
        public Student()
        {
            Guid = Guid.NewGuid();
            Class = null;
            Values = new ObservableDictionary<string, object>();
        }

        /// <summary>
        /// Gets or sets the class.
        /// </summary>
        /// <value>The class.</value>
        [DataMember]
        public Class Class
        {
            get { return _class; }
            set {
                if (_class == value) {
                    return;
                }

                _class = value;

                // School, SchoolYear and Project are read through Class, so views bound to them
                // must refresh whenever Class changes.
                OnPropertyChanged("School");
                OnPropertyChanged("SchoolYear");
                OnPropertyChanged("Project");

                // Indexer results depend on the class through its trait registry, so indexer
                // bindings are refreshed too.
                OnPropertyChanged("Item");
                OnPropertyChanged("Item");

                OnPropertyChanged("Class");
            }
        }

        /// <summary>
        /// Gets the school.
        /// </summary>
        /// <value>The school.</value>
        public School School
        {
            get { return Class != null ? Class.School : null; }
        }

        /// <summary>
        /// Gets the school year.
        /// </summary>
        /// <value>The school year.</value>
        public SchoolYear SchoolYear
        {
            get { return Class != null ? Class.SchoolYear : null; }
        }

        /// <summary>
        /// Gets the project.
        /// </summary>
        /// <value>The project.</value>
        public Project Project
        {
            get { return Class != null ? Class.Project : null; }
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <value>The value.</value>
        [DataMember]
        public ObservableDictionary<string, object> Values
        {
            get { return values; }
            private set {
                if (values == value) {
                    return;
                }

                values = value;

                OnPropertyChanged("Item");
                OnPropertyChanged("Item");
                OnPropertyChanged("Values");
            }
        }

        public object this[[Localizable(false)] string traitId]
        {
            get { return GetValue(traitId, null); }
            set { SetValue(traitId, value); }
        }

        /// <summary>
        /// The trait must not be null, since its ID is read before any lookup.
        /// </summary>
        public object this[Core.Models.Traits.ITrait trait]
        {
            get { return GetValue(trait.ID, trait); }
            set { SetValue(trait.ID, value); }
        }

        /// <summary>
        /// Gets the unique ID.
        /// </summary>
        /// <value>The unique ID.</value>
        [DataMember]
        public Guid Guid
        {
            get { return _guid; }
            private set {
                if (_guid == value) {
                    return;
                }

                _guid = value;

                OnPropertyChanged("Guid");
            }
        }

        void SetValue(string traitId, object value)
        {
            // Without a class there are no traits to check against, so the value is stored
            // unvalidated and unconverted.
            if (Class == null) {
                Values[traitId] = value;
                OnPropertyChangedIndexer();
                return;
            }

            // IDs are compared case-sensitively, and if two traits share an ID, SingleOrDefault
            // throws InvalidOperationException.
            Core.Models.Traits.IStaticTrait trait = Class.Traits.SingleOrDefault(t => t.ID.Equals(traitId));
            if (trait == null) {
                throw new TraitNotFoundException(traitId, this, traitId);
            }

            // Null and values already of the trait's type are stored as given. Only IConvertible
            // values are passed through IsValid, using their invariant-culture text.
            if (value == null || trait.ValueType.IsAssignableFrom(value.GetType())) {
                IConvertible convertible = value as IConvertible;

                if (convertible != null && !trait.IsValid(convertible.ToString(CultureInfo.InvariantCulture), this)) {
                    throw new FormatException(string.Format("Invalid value {0} for trait {1}", value, trait.ID));
                }

                Values[traitId] = value;
            }
            else {
                // Any other type is converted from its invariant-culture text, which the parsers
                // expect.
                Values[traitId] = trait.Convert(System.Convert.ToString(value, CultureInfo.InvariantCulture), this);
            }
            OnPropertyChangedIndexer();
        }

        object GetValue(string traitId, Models.Traits.ITrait trait)
        {
            object ret;
            // A stored non-null value always wins; only when none is stored does a dynamic trait
            // compute one.
            if (Values.TryGetValue(traitId, out ret) && ret != null) {
                return ret;
            }

            if (trait == null) {
                if (Class == null || Class.TraitRegistry == null) {
                    return null;
                }
                // The string indexer passes no trait, so the trait is looked up in the class
                // registry.
                trait = Class.TraitRegistry[traitId];
            }

            // A static trait with no stored value reads as null.
            var dynamic = trait as Models.Traits.IDynamicTrait;
            if (dynamic == null) {
                return null;
            }

            return dynamic.GetValue(this);
        }

        public void ChangeClass(Class newClass, bool allowLoseData = false)
        {
            if (newClass == null) {
                throw new ArgumentNullException("newClass");
            }

            // Without a current class there is no old trait list to rewrite, so the keys are only
            // checked against the new traits.
            if (Class == null) {
                if (InitializeTraits(newClass.Traits, allowLoseData)) {
                    Class = newClass;
                    Class.Students.Add(this);
                    return;
                }
                else {
                    throw new InvalidOperationException("Can't set a Student's Class because some data would be lost");
                }
            }
            else {
                // RewriteTraits reads the current Class's traits, so it must run before Class is
                // replaced.
                if (RewriteTraits(newClass.Traits, allowLoseData)) {
                    Class.Students.Remove(this);
                    Class = newClass;
                    Class.Students.Add(this);
                }
                else {
                    throw new InvalidOperationException("Can't change a Student's Class because some data would be lost");
                }
            }
        }

        private bool InitializeTraits(IEnumerable<LORVAVEX.Core.Models.Traits.IStaticTrait> newTraits, bool allowLoseData)
        {
            if (newTraits == null) {
                throw new ArgumentNullException("newTraits");
            }

            // A key that matches no new trait ID, ignoring case, counts as lost data. If loss is
            // not allowed, false is returned before anything is removed.
            foreach (var key in Values.Keys.Where(s => !newTraits.Any(t => string.Equals(t.ID, s, StringComparison.InvariantCultureIgnoreCase)))) {
                if (allowLoseData) {
                    Values.Remove(key);
                }
                else {
                    return false;
                }
            }

            // Existing values are kept, and traits not present yet get a null entry.
            foreach (var trait in newTraits.Where(t => !Values.ContainsKey(t.ID))) {
                Values.Add(trait.ID, null);
            }

            return true;
        }

        /// <summary>
        /// Removes this instance from its <see cref="Class"/>.
        /// </summary>
        public void Remove()
        {
            if (Class == null) {
                return;
            }

            Class.Students.Remove(this);
            Class = null;
            // Values are cleared as well, so afterwards HasTrait is false for every ID.
            Values.Clear();
        }

        internal bool RewriteTraits(IList<LORVAVEX.Core.Models.Traits.IStaticTrait> newTraits, bool allowLoseData)
        {
            if (newTraits == null) {
                throw new ArgumentNullException("newTraits");
            }

            // If the IDs are the same and in the same order, nothing needs rewriting. Two empty
            // trait lists also count as the same.
            if (Class.Traits.Count == newTraits.Count) {
                bool sameIds = true;
                for (int i = 0; i < Class.Traits.Count; i++) {
                    sameIds = string.Equals(Class.Traits[i].ID, newTraits[i].ID);
                    if (!sameIds) {
                        break;
                    }
                }

                if (sameIds) {
                    return true;
                }
            }

            int carriedOver = 0;
            var newDict = new Dictionary<string, object>();
            foreach (var trait in newTraits) {
                newDict[trait.ID] = null;

                // Traits are matched by equality of the trait objects, not by ID. carriedOver counts the
                // values carried over.
                if (Class.Traits.Contains(trait)) {
                    newDict[trait.ID] = Values[trait.ID];
                    carriedOver++;
                }
            }
            // Every stored entry counts, even a null one. Example: 3 stored keys with 2 carried
            // over gives carriedOver = 2, not 3, so the change is refused and Values is left unchanged.
            if (!allowLoseData && carriedOver != Values.Count) {
                return false;
            }

            // The same dictionary instance is refilled, so handlers attached to Values stay
            // attached.
            Values.Clear();
            foreach (var pair in newDict) {
                Values[pair.Key] = pair.Value;
            }

            return true;
        }

        /// <summary>
        /// Gets whether this student has the given trait.
        /// </summary>
        /// <param name="id">The ID</param>
        /// <returns>Whether this student has the given trait</returns>
        public bool HasTrait(string id)
        {
            return Values.ContainsKey(id);
        }

        /// <summary>
        /// Gets whether this student has a non-null value for the given trait.
        /// </summary>
        /// <param name="id">The ID</param>
        /// <returns>Whether this student has a non-null value for the given trait</returns>
        public bool HasTraitValue(string id)
        {
            return HasTrait(id) && Values[id] != null;
        }

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChangedIndexer()
        {
            if (PropertyChanged != null) {
                // "Item[]" is the property name WPF listens to for indexer bindings.
                PropertyChanged(this, new PropertyChangedEventArgs("Item[]"));
            }
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
