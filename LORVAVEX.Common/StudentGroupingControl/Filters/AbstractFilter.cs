/*
 * Serializable base for student filters that stores a trait name, an operation, a value, an
 * exclude flag and an enabled flag, raising a change notification from each setter when the stored
 * value actually changes. Description formats these fields through a resource string. Setters for
 * the fields it shows also announce Description, so views bound to it refresh. Subclasses supply
 * Predicate and Clone.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using LORVAVEX.Core.Models;
namespace LORVAVEX.Common.StudentGroupingControl.Filters {
    /// <summary>
    /// KnownType lets the data contract serializer accept a Filter wherever an AbstractFilter is
    /// declared.
    /// </summary>
    [DataContract]
    [KnownType(typeof(Filter))]
    public abstract class AbstractFilter : ICloneable, INotifyPropertyChanged {
        public static readonly string TrueString = Properties.Resources.TrueString;
        public static readonly string FalseString = Properties.Resources.FalseString;
        public static readonly string TrueChar = Properties.Resources.TrueChar;
        public static readonly string FalseChar = Properties.Resources.FalseChar;

        private bool _exclude;
        private string _selectedOperation;
        private string _traitName;
        private string _value;
        private bool _enabled;

        /// <summary>
        /// The field starts false, so going through the setter stores true and raises Enabled,
        /// although no handler can be attached yet.
        /// </summary>
        protected AbstractFilter() {
            Enabled = true;
        }

        [OnDeserializing]
        private void SetDefaultsBeforeLoad(StreamingContext context) {
            // Saved data lacking Enabled loads switched on.
            _enabled = true;
        }

        [DataMember]
        public bool Exclude {
            get { return _exclude; }
            set {
                if (_exclude == value)
                    return;
                _exclude = value;
                // Description is announced first because it is built from this value; Enabled
                // leaves Description unchanged, so its setter raises only its own name.
                OnPropertyChanged("Description");
                OnPropertyChanged("Exclude");
            }
        }

        [DataMember]
        public string SelectedOperation {
            get { return _selectedOperation; }
            set {
                // The static String.Equals accepts null on either side, so null to null raises
                // nothing.
                if (String.Equals(_selectedOperation, value))
                    return;
                _selectedOperation = value;
                OnPropertyChanged("Description");
                OnPropertyChanged("SelectedOperation");
            }
        }

        [DataMember]
        public string TraitName {
            get { return _traitName; }
            set {
                if (String.Equals(_traitName, value))
                    return;
                _traitName = value;
                OnPropertyChanged("Description");
                OnPropertyChanged("TraitName");
            }
        }

        [DataMember]
        public string Value {
            get { return _value; }
            set {
                if (String.Equals(_value, value))
                    return;
                _value = value;
                OnPropertyChanged("Description");
                OnPropertyChanged("Value");
            }
        }

        [DataMember(IsRequired = false)]
        [DefaultValue(true)]
        public bool Enabled {
            get { return _enabled; }
            set {
                if (_enabled == value)
                    return;
                _enabled = value;
                OnPropertyChanged("Enabled");
            }
        }

        public string Description {
            get {
                // Reading Description can rewrite Value: "True" or "False" from bool.ToString is
                // swapped for the resource text through the setter, firing Description and Value
                // events during a read.
                if (Value == true.ToString())
                    Value = TrueString;
                if (Value == false.ToString())
                    Value = FalseString;
                // Placeholders are 0 trait, 1 operation, 2 value and 3 the exclude character.
                return String.Format(Properties.Resources.DescriptionFormatString, TraitName,
                                     SelectedOperation, Value, Exclude ? TrueChar : FalseChar);
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        public abstract bool Predicate(Student s);
        public abstract object Clone();

        public virtual void OnPropertyChanged(string propertyName) {
            // Copying the delegate first keeps a subscriber leaving between the null check and the
            // call from causing a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
