/*
 * Holds the schools offered as sources in the student grouping control, each wrapped in a node
 * view model that refers back to this directory. The constructor filters the given schools through
 * the supplied context. Each property raises PropertyChanged only when its value actually changes,
 * so bound views update without redundant notifications.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using LORVAVEX.Core.Annotations;
using LORVAVEX.Core.Models;

namespace LORVAVEX.Common.StudentGroupingControl
{
    /// <summary>
    /// Represents the source directory
    /// </summary>
    public class SchoolsDirectory : INotifyPropertyChanged, ICheck
    {
        private ObservableCollection<SchoolNodeViewModel> _schools;
        private string _imagePath;
        private string _name;
        private StudentGroupingControlViewModel _context;
        private bool _isChecked;


        public SchoolsDirectory(IEnumerable<School> schools, StudentGroupingControlViewModel context)
        {
            // Context is set first because the filter below reads it. With a null context, no
            // school is added and Schools stays empty.
            Context = context;
            Schools = new ObservableCollection<SchoolNodeViewModel>();
            foreach (var school in schools)
            {
                var schoolNodeViewModel = new SchoolNodeViewModel(school, this);
                if (Context != null)
                {
                    // A school is listed when its node has at least one school year or the context
                    // reports that it can be added as a source. Other schools are dropped even
                    // though a node was already built for them.
                    if (schoolNodeViewModel.SchoolYears.Count > 0 || Context.CanAddSource(school))
                    {
                        Schools.Add(schoolNodeViewModel);
                    }
                }
            }

            // The field already defaults to false, so this assignment raises no notification.
            IsChecked = false;
        }

        public ObservableCollection<SchoolNodeViewModel> Schools
        {
            get { return _schools; }
            private set
            {
                // The comparison is by reference, so assigning a different collection with the
                // same contents still raises a notification.
                if (ReferenceEquals(_schools, value))
                    return;
                _schools = value;
                OnPropertyChanged("Schools");
            }
        }

        /// <summary>
        /// Gets or sets the image's path to be used by the view
        /// </summary>
        public string ImageSource
        {
            get { return _imagePath; }
            set
            {
                // string.Equals compares by value, so assigning an equal string raises nothing.
                if (string.Equals(_imagePath, value))
                    return;
                _imagePath = value;
                OnPropertyChanged("ImageSource");
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                if (string.Equals(_name, value))
                    return;
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        public StudentGroupingControlViewModel Context
        {
            get { return _context; }
            set
            {
                if (ReferenceEquals(_context, value))
                    return;
                _context = value;
                OnPropertyChanged("Context");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;


        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                if (_isChecked == value)
                    return;

                _isChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
