/*
 * Describes one group of students drawn from a student source. It holds the students, a label, an
 * optional GuidName, a description, a stored count and the source object, all under the data
 * contract. Each setter returns early on an unchanged value and otherwise raises PropertyChanged
 * with the property's name.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LORVAVEX.Core.Models {
    /// <summary>
    /// Only members marked DataMember are serialized. GuidName is optional, so older files
    /// without it still load.
    /// </summary>
    [DataContract]
    public class SourceStudentGroup : IStudentGroup {
        private IEnumerable<Student> students;
        private string label;
        private string guidName;
        private string description;
        private int studentCount;
        private IStudentSource source;

        [DataMember]
        public IEnumerable<Student> Students {
            get {
                return students;
            }
            set {
                // This is a reference comparison: adding to or removing from the same collection
                // raises nothing, and only assigning a different object does.
                if (students == value) {
                    return;
                }
                students = value;
                OnPropertyChanged("Students");
            }
        }

        [DataMember]
        public string Label {
            get {
                return label;
            }
            set {
                if (string.Equals(label, value)) {
                    return;
                }
                label = value;
                OnPropertyChanged("Label");
            }
        }

        [DataMember(IsRequired = false)]
        public string GuidName {
            get {
                return guidName;
            }
            set {
                if (string.Equals(guidName, value)) {
                    return;
                }
                guidName = value;
                OnPropertyChanged("GuidName");
            }
        }

        /// <summary>
        /// Backed by description and raises "Description", the property name that bindings use.
        /// </summary>
        [DataMember]
        public string Description {
            get {
                return description;
            }
            set {
                // == on strings compares contents ordinally, which gives the same result as the
                // string.Equals used by the other setters.
                if (description == value) {
                    return;
                }
                description = value;
                OnPropertyChanged("Description");
            }
        }

        [DataMember]
        public int StudentCount {
            get {
                return studentCount;
            }
            set {
                if (studentCount == value) {
                    return;
                }
                studentCount = value;
                OnPropertyChanged("StudentCount");
            }
        }

        [DataMember]
        public IStudentSource Source {
            get {
                return source;
            }
            set {
                if (source == value) {
                    return;
                }
                source = value;
                OnPropertyChanged("Source");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public object Clone() {
            // MemberwiseClone makes a shallow copy, so the clone shares the same Students sequence
            // and Source object. It also copies the PropertyChanged delegate field, so handlers
            // attached to the original before cloning also receive the clone's notifications.
            return MemberwiseClone();
        }

        public virtual void OnPropertyChanged(string propertyName) {
            var handler = PropertyChanged;
            if (handler != null) {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
