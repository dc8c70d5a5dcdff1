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
        private readonly SchoolYearNodeViewModel _schoolYearNode;
        private bool _isChecked;

        public ClassNodeViewModel(Class @class, SchoolYearNodeViewModel schoolYearNode)
        {
            if (@class == null)
            {
                throw new ArgumentNullException("class");
            }
            if (schoolYearNode == null)
            {
                throw new ArgumentNullException("schoolYearNode");
            }

            Class = @class;
            _schoolYearNode = schoolYearNode;
        }

        public Class Class { get; private set; }

        public string Name
        {
            get { return Class.Label; }
        }

        /// <summary>
        /// Read from the parent node on every access, like the parent's own Context.
        /// </summary>
        public StudentGroupingControlViewModel Context
        {
            get { return _schoolYearNode.Context; }
        }

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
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
            var propertyChanged = PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
