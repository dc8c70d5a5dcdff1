/*
 * Wraps one Class as a checkable leaf of the source tree, showing its label as Name and reporting
 * IsChecked changes through PropertyChanged.
 */
using System;
using System.ComponentModel;
using LORVAVEX.Core.Models;

namespace LORVAVEX.Common.StudentGroupingControl
{
    /// <summary>
    /// Leaf of the source tree: one class of a school year.
    /// </summary>
    public class ClassNodeViewModel : INotifyPropertyChanged, ICheck
    {
        private bool _isChecked;

        public ClassNodeViewModel(Class @class, SchoolYearNodeViewModel schoolYearNode)
        {
            // A null class is refused here, so Name can read Class.Label without a check.
            if (@class == null)
            {
                throw new ArgumentNullException("class");
            }

            Class = @class;
        }

        public Class Class { get; private set; }

        public string Name
        {
            get { return Class.Label; }
        }

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                // Setting the value it already has raises no PropertyChanged event.
                if (_isChecked == value)
                {
                    return;
                }
                _isChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            // The handler is copied first, so a subscriber leaving between the check and the call
            // does not leave a null to invoke.
            var propertyChanged = PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
