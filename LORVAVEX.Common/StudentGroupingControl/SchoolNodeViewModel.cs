/*
 * Wraps a School as a checkable tree node with child school-year nodes. The constructor stores the
 * school, then builds one year node per school year and keeps it only when the shared directory's
 * Context exists and the year has classes or Context accepts it as a source. Name and Type read
 * through to the school, and Context comes from the directory. Setters raise PropertyChanged only
 * when the value actually changes.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using LORVAVEX.Core.Models;

namespace LORVAVEX.Common.StudentGroupingControl
{
    public class SchoolNodeViewModel : INotifyPropertyChanged, ICheck
    {
        private readonly SchoolsDirectory _schoolsDirectory;
        private School _school;
        private ObservableCollection<SchoolYearNodeViewModel> _schoolyears;
        private bool _checked;

        public SchoolNodeViewModel(School school, SchoolsDirectory schoolsDirectory)
        {
            if (school == null)
                throw new ArgumentNullException("school");
            if (schoolsDirectory == null)
                throw new ArgumentNullException("schoolsDirectory");

            School = school;
            // Must be assigned before the loop, because Context dereferences this directory.
            _schoolsDirectory = schoolsDirectory;

            SchoolYears = new ObservableCollection<SchoolYearNodeViewModel>();

            foreach (var year in School.SchoolYears)
            {
                // Built before filtering so its Classes count can be tested; it receives this node
                // as its parent.
                var schoolYear = new SchoolYearNodeViewModel(year, this);

                // With no Context, no year is added and SchoolYears stays empty.
                if (Context != null)
                    if (schoolYear.Classes.Count > 0 || Context.CanAddSource(year))
                        SchoolYears.Add(schoolYear);
            }

            // _checked already defaults to false, so this raises no event.
            IsChecked = false;
        }

        public string Name
        {
            get { return School.DisplayName; }
        }

        public StudentGroupingControlViewModel Context
        {
            get { return _schoolsDirectory.Context; }
        }

        public School School
        {
            get { return _school; }
            private set
            {
                if (_school == value)
                    return;

                _school = value;

                // Name and Type are derived from School, so they are announced along with it.
                OnPropertyChanged("Name");
                OnPropertyChanged("Type");
                OnPropertyChanged("School");
            }
        }

        public ObservableCollection<SchoolYearNodeViewModel> SchoolYears
        {
            get { return _schoolyears; }
            set
            {
                if (_schoolyears == value)
                    return;

                _schoolyears = value;
                OnPropertyChanged("SchoolYears");
            }
        }

        public SchoolType Type
        {
            get { return School.Type; }
        }

        public bool IsChecked
        {
            get { return _checked; }
            set
            {
                if (_checked == value)
                    return;

                _checked = value;
                OnPropertyChanged("IsChecked");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
