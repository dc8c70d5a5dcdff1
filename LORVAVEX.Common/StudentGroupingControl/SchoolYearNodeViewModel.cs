using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

using LORVAVEX.Core.Models;

namespace LORVAVEX.Common.StudentGroupingControl {
    public class SchoolYearNodeViewModel : INotifyPropertyChanged, ICheck {
        private readonly SchoolNodeViewModel _schoolNode;

        /// <summary>
        /// Initializes a new instance of the <see cref="SchoolYearNodeViewModel" /> class.
        /// </summary>
        /// <param name="schoolYear">School year the node should represent.</param>
        /// <param name="schoolNode">Parent node the SchoolYear belongs to.</param>
        /// <exception cref="System.ArgumentNullException">
        /// schoolYear or schoolNode is <c>null</c>.
        /// </exception>
        public SchoolYearNodeViewModel(SchoolYear schoolYear, SchoolNodeViewModel schoolNode) {
            // Both arguments are checked before anything is assigned, so a failed call leaves no
            // half-built node.
            if (schoolYear == null) {
                throw new ArgumentNullException("schoolYear");
            }
            if (schoolNode == null) {
                throw new ArgumentNullException("schoolNode");
            }

            SchoolYear = schoolYear;
            _schoolNode = schoolNode;

            Classes = new ObservableCollection<ClassNodeViewModel>();

            IsChecked = false;
            foreach (var @class in SchoolYear.Classes) {

                var node = new ClassNodeViewModel(@class, this);
                // Context comes from the parent node and is null until that node's field is set,
                // so a year built before then gets no classes at all. Only classes the grouping
                // accepts are kept; the rest are dropped.
                if (Context != null && Context.CanAddSource(@class)) {
                    Classes.Add(node);
                }
            }
        }

        /// <summary>
        /// Gets which school year ends with this SchoolYear.
        /// </summary>
        /// <value>
        /// Which school year ends with this SchoolYear.
        /// </value>
        public int EndYear {
            get {
                return SchoolYear.EndYear;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets the context this SchoolYearNode belongs to.
        /// </summary>
        /// <value>
        /// The context this SchoolYearNode belongs to or null
        /// if the field it is in charge of has not been set yet.
        /// </value>
        public StudentGroupingControlViewModel Context {
            // Read from the parent on every access rather than stored, so it follows later changes
            // to the parent's context.
            get {
                return _schoolNode.Context;
            }
        }


        private ObservableCollection<ClassNodeViewModel> _classes;
        /// <summary>
        /// Gets what classes belong to this SchoolYear.
        /// </summary>
        /// <value>
        /// The classes that are part of this SchoolYear.
        /// </value>
        public ObservableCollection<ClassNodeViewModel> Classes {
            get { return _classes; }
            set {
                // Equality here is by reference, so assigning the same collection raises no event.
                if (_classes == value) {
                    return;
                }
                _classes = value;
                OnPropertyChanged("Classes");
            }
        }

        private SchoolYear _schoolYear;
        /// <summary>
        /// Gets school year this node represents.
        /// </summary>
        /// <value>
        /// School year which the node represents.
        /// </value>
        public SchoolYear SchoolYear {
            get { return _schoolYear; }
            private set {
                if (_schoolYear == value) {
                    return;
                }
                _schoolYear = value;
                // EndYear is read from SchoolYear, so its change is announced too, and before
                // SchoolYear, so bindings on either see the new year.
                OnPropertyChanged("EndYear");
                OnPropertyChanged("SchoolYear");
            }
        }

        private bool _isChecked;
        /// <summary>
        /// Gets whether the node is checked.
        /// </summary>
        /// <value>True if the checkbox is checked, otherwise false.</value>
        public bool IsChecked {
            get { return _isChecked; }
            set {
                if (_isChecked == value) {
                    return;
                }
                _isChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }


        /// <summary>
        /// Invoked if a property has changed.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        public virtual void OnPropertyChanged(string propertyName) {
            // Copied to a local so that a handler removed on another thread between the null check
            // and the call cannot cause a null reference.
            var propertyChanged = PropertyChanged;
            if (propertyChanged != null) {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
