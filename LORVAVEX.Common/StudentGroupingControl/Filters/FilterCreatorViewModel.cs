/*
 * Backs a dialog where the user builds one filter from a trait, an operation and a value, all of
 * which are read from and written to a single shared Filter object. The constructor builds the
 * list of traits to choose from, adding school, school-year and class meta traits only where the
 * given student sources span more than one of that level. The property setters pass edits through
 * to the Filter and raise change notifications, including CanCreateFilter, which gates creation.
 * CreateFilter then finishes and returns that same Filter instance, turning a bool value into its
 * yes/no string when ReturnType is bool.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using LORVAVEX.Common.Converters;
using LORVAVEX.Common.Helpers;
using LORVAVEX.Common.Properties;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Models.Traits;
using LORVAVEX.Core.Services;

namespace LORVAVEX.Common.StudentGroupingControl.Filters
{
    /// <summary>
    /// Meets the dialog contract with a close check that always allows closing and a Close that
    /// does nothing.
    /// </summary>
    public class FilterCreatorViewModel : IDialogViewModel, INotifyPropertyChanged
    {
        private Filter _filter;
        private bool _exclude;
        /// <summary>
        /// Set from outside; only CreateFilter reads it, where bool triggers the yes/no conversion.
        /// </summary>
        private Type _returnType;
        private List<ITrait> _traits;

        /// <summary>
        /// Traits is required, while sources and filter may be null; with no sources, no meta
        /// traits are added and the list holds only the given traits.
        /// </summary>
        public FilterCreatorViewModel(IEnumerable<ITrait> traits, IEnumerable<IStudentSource> sources = null, Filter filter = null)
        {
            if (traits == null)
                throw new ArgumentNullException("traits");

            Exclude = false;
            Traits = new List<ITrait>();
            // With no filter passed in, the dialog starts from an empty Filter, so Trait,
            // Operation and Value all begin as null.
            Filter = filter ?? new Filter(null, null, null, false);

            // get sources list
            if (sources != null)
            {
                // The sources are copied to a list once, so the counts below and the label helpers
                // enumerate them without re-running the caller's sequence.
                var srcList = sources.ToList();

                var schools = srcList.OfType<School>().Count();
                var schoolYears = srcList.OfType<SchoolYear>().Count();
                var classes = srcList.OfType<Class>().Count();

                // A level gets its own trait only when the selection can hold more than one value
                // at it. For example, a single School gives schools=1, which adds the class and
                // school-year traits but not the school trait, while two Class sources alone add
                // only the class trait.
                if (classes > 1 || schoolYears > 0 || schools > 0) {
                    Traits.Add(new ClassTrait { Values = GetClassLetters(srcList) });
                }
                if (schoolYears > 1 || schools > 0) {
                    Traits.Add(new SchoolYearTrait { Values = GetYearNumbers(srcList) });
                }
                if (schools > 1) {
                    Traits.Add(new SchoolTrait { Values = GetSchools(srcList) });
                }
            }
            Traits.AddRange(traits);
            // Ordinal sorting orders the names by character code, not by culture-aware rules, so
            // meta traits fall in among the given traits by that order.
            Traits.Sort((t1, t2) => string.CompareOrdinal(t1.Name, t2.Name));

            // A meta trait loaded with a project has no values: the dialog's own trait of that ID
            // takes its place with the filter's value, or none when these sources do not offer it.
            var loadedMetaTrait = Filter.Trait as IFilterCreatorMetaTrait;
            if (loadedMetaTrait != null && loadedMetaTrait.Values == null)
            {
                // The value is read before the trait is replaced and written back after it, so the
                // loaded filter's value is reapplied to whichever trait takes its place.
                var value = Filter.ValueExact;
                Filter.Trait = Traits.FirstOrDefault(t => t.ID == loadedMetaTrait.ID);
                Filter.ValueExact = value;
            }
        }

        /// <summary>
        /// Trait, Operation, Value and CanCreateFilter all read through the Filter, so replacing it
        /// raises a notification for each of them as well as for Filter.
        /// </summary>
        public Filter Filter
        {
            get { return _filter; }
            set
            {
                if (_filter == value) return;

                _filter = value;

                OnPropertyChanged("Trait");
                OnPropertyChanged("CanCreateFilter");
                OnPropertyChanged("Operation");
                OnPropertyChanged("Value");
                OnPropertyChanged("Filter");
            }
        }

        public ITrait Trait
        {
            get { return Filter.Trait; }
            set
            {
                if (Trait == value) return;

                // Changes the trait on the shared Filter in place; Value and Operation are left as
                // they are and only CanCreateFilter and Trait are re-announced.
                Filter.Trait = value;

                OnPropertyChanged("CanCreateFilter");
                OnPropertyChanged("Trait");
            }
        }

        public string Operation
        {
            get { return Filter.SelectedOperation; }
            set
            {
                if (string.Equals(Operation, value)) return;

                Filter.SelectedOperation = value;

                OnPropertyChanged("CanCreateFilter");
                OnPropertyChanged("Operation");
            }
        }

        public bool Exclude
        {
            get { return _exclude; }
            set
            {
                if (_exclude == value) return;

                _exclude = value;

                OnPropertyChanged("Exclude");
            }
        }

        public object Value
        {
            get { return Filter.ValueExact; }
            set
            {
                if (Equals(Value, value)) return;

                // A value that does not implement IComparable is stored as null, which makes
                // CanCreateFilter false.
                Filter.ValueExact = value as IComparable;

                OnPropertyChanged("CanCreateFilter");
                OnPropertyChanged("Value");
            }
        }


        public Type ReturnType
        {
            get { return _returnType; }
            set
            {
                if (_returnType == value) return;
                _returnType = value;
                OnPropertyChanged("ReturnType");
            }
            
        }

        public List<ITrait> Traits
        {
            get { return _traits; }
            set
            {
                if (_traits == value) return;

                _traits = value;
                OnPropertyChanged("Traits");
            }
        }

        public bool CanClose()
        {
            return true;
        }

        public void Close()
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #region Get some :stuff: from IStudentSource

        private static string[] GetSchools(IEnumerable<IStudentSource> src)
        {
            return src.OfType<School>().Select(s => s.Label).ToArray();
        }

        private static string[] GetYearNumbers(List<IStudentSource> src)
        {
            // Year labels come both from the years of each selected school and from directly
            // selected years, and Distinct drops repeated labels.
            return src.OfType<School>().SelectMany(x => x.SchoolYears).Concat(src.OfType<SchoolYear>()).Select(x => x.Label).Distinct().ToArray();
        }

        private static string[] GetClassLetters(List<IStudentSource> src)
        {
            // Class labels are collected from three depths (classes of the years of each selected
            // school, classes of each selected year, and directly selected classes), then
            // de-duplicated by label.
            return src.OfType<School>().
                       SelectMany(x => x.SchoolYears).SelectMany(x => x.Classes).
                       Concat(src.OfType<SchoolYear>().SelectMany(x => x.Classes)).
                       Concat(src.OfType<Class>()).Select(x => x.Label).Distinct().ToArray();
        }

        #endregion

        // Filter creator specific meta-traits

        public interface IFilterCreatorMetaTrait : IMetaTrait
        {
            /// <summary>
            /// Each of the three meta traits below reports string, matching the labels it returns
            /// from GetValue.
            /// </summary>
            Type ValueType { get; }
            IEnumerable<object> Values { get; }
        }

        [Export(typeof(IMetaTrait))]
        private class SchoolTrait : IDynamicTrait, IFilterCreatorMetaTrait 
        {
            /// <summary>
            /// Set by the constructor from the source labels; a string array can be returned as
            /// IEnumerable&lt;object&gt; because arrays of reference types are covariant.
            /// </summary>
            public string[] Values { get; set; }

            IEnumerable<object> IFilterCreatorMetaTrait.Values
            {
                get { return Values; }
            }

            public string Name
            {
                get { return Resources.SchoolTrait_Name_Szkoła; }
            }

            public string ID { get { return "filtercreator.school"; } }

            public bool UseInDescriptiveStatistics { get { return false; } }

            public object GetValue(Student student)
            {
                // Every student is treated as having a value, and the value is the label of the
                // student's school. The year and class traits below do the same with the student's
                // year and class.
                return student.School.Label;
            }

            public bool HasValueFor(Student student)
            {
                return true;
            }

            public Type ValueType
            {
                get { return typeof (string); }
            }
        }

        [Export(typeof(IMetaTrait))]
        private class SchoolYearTrait : IDynamicTrait, IFilterCreatorMetaTrait
        {
            public string Name
            {
                get { return Resources.SchoolYearTrait_Name_Rocznik; }
            }

            public string ID { get { return "filtercreator.schoolyear"; } }

            public bool UseInDescriptiveStatistics { get { return false; } }

            public object GetValue(Student student)
            {
                return student.SchoolYear.Label;
            }

            public bool HasValueFor(Student student)
            {
                return true;
            }

            public string[] Values { get; set; }

            public Type ValueType
            {
                get { return typeof (string); }
            }

            IEnumerable<object> IFilterCreatorMetaTrait.Values
            {
                get { return Values; }
            }
        }

        [Export(typeof(IMetaTrait))]
        private class ClassTrait : IDynamicTrait, IFilterCreatorMetaTrait
        {
            public string Name
            {
                get { return Resources.ClassTrait_Name_Klasa; }
            }

            public string ID { get { return "filtercreator.class"; } }

            public bool UseInDescriptiveStatistics { get { return false; } }

            public object GetValue(Student student)
            {
                return student.Class.Label;
            }

            public bool HasValueFor(Student student)
            {
                return true;
            }

            public string[] Values { get; set; }

            IEnumerable<object> IFilterCreatorMetaTrait.Values
            {
                get { return Values; }
            }

            public Type ValueType
            {
                get { return typeof (string); }
            }
        }

        public AbstractFilter CreateFilter()
        {
            var filter = Filter;

            // The filter's Exclude comes from the trait's ShouldExcludeNullsInFilters, not from
            // this view model's Exclude property.
            filter.Exclude = filter.Trait.ShouldExcludeNullsInFilters();

            if (ReturnType == typeof (bool))
            {
                var converter = new BoolToStringConverter();
                // For bool results, the exact value is converted to text in the yes/no format
                // under the current UI culture and stored as the filter's Value.
                filter.Value = (string)converter.Convert(Value, typeof(string), BoolToStringConverter.FmtYesNo, System.Globalization.CultureInfo.CurrentUICulture);
            }

            // Returns the same Filter the dialog has been editing, not a copy, so later edits
            // through this view model change the returned object too.
            return filter;
        }

        public bool CanCreateFilter
        {
            get
            {
                if (Trait == null)
                    return false;

                // Numeric traits demand a value of that exact boxed type. For example, an int
                // trait with the string "5", or with a long 5, returns false here.
                if (Trait.ValueType == typeof(int) && !(Value is int))
                    return false;
                if (Trait.ValueType == typeof(long) && !(Value is long))
                    return false;
                if (Trait.ValueType == typeof(double) && !(Value is double))
                    return false;
                if (Trait.ValueType == typeof(decimal) && !(Value is decimal))
                    return false;

                // Trait is already known to be non-null here, so this check comes down to an
                // operation and a value both being set.
                return Trait != null && Operation != null && Value != null;
            }
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local first, so a subscriber removed between the null
            // check and the call cannot cause a null invocation.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
