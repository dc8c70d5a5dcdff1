/*
 * Holds the settings for one import as a bindable model: the source file name, the data set, a
 * mapping from string column keys to TraitSelection values, and school and class details. Each
 * property setter first stores the new value and then calls OnPropertyChanged with the property's
 * own name, so any listener reads the updated value when the event fires. The constructor sets up
 * an empty mapping and a default school type, while the other fields keep their type defaults
 * until they are assigned.
 */
namespace LORVAVEX.Modules.Importer.Models
{
    using System.ComponentModel;
    using LORVAVEX.Core.Models;
    using LORVAVEX.Core.Utils;

    public class ImportConfiguration : INotifyPropertyChanged
    {
        private string filename;
        private string dataSet;
        /// <summary>
        /// Keyed by string column identifiers. This class raises its own PropertyChanged for this
        /// member only when the whole dictionary is replaced, not when entries are added or
        /// removed.
        /// </summary>
        private ObservableDictionary<string, TraitSelection> columnMapping;
        private string schoolName;
        private SchoolType schoolType;
        private School targetSchool;
        private string schoolCode;
        /// <summary>
        /// Stays 0 until a caller assigns it, because the constructor does not set it.
        /// </summary>
        private int schoolYear;
        private string className;

        public ImportConfiguration()
        {
            // The constructor goes through the property, but no handler can be subscribed yet, so
            // no event is raised here; this only ensures the mapping starts empty rather than
            // null.
            ColumnMapping = new ObservableDictionary<string, TraitSelection>();
            // Default school type for a new configuration; callers may overwrite it.
            SchoolType = SchoolType.Podstawowa;
        }

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or sets the filename.
        /// </summary>
        /// <value>
        /// The filename.
        /// </value>
        public string Filename
        {
            get
            {
                return filename;
            }

            set
            {
                filename = value;
                // No equality check is made, so assigning the same value again still raises the
                // event.
                OnPropertyChanged("Filename");
            }
        }

        /// <summary>
        /// Gets or sets the name of the data set.
        /// </summary>
        /// <value>
        /// The name of the data set.
        /// </value>
        public string DataSet
        {
            get
            {
                return dataSet;
            }

            set
            {
                dataSet = value;
                OnPropertyChanged("DataSet");
            }
        }

        /// <summary>
        /// Gets or sets the column mapping.
        /// </summary>
        /// <value>
        /// The column mapping.
        /// </value>
        public ObservableDictionary<string, TraitSelection> ColumnMapping
        {
            get
            {
                return columnMapping;
            }

            set
            {
                columnMapping = value;
                // Replacing the dictionary notifies listeners of the new instance; changes made
                // inside the current instance do not pass through this setter.
                OnPropertyChanged("ColumnMapping");
            }
        }

        public string SchoolName
        {
            get
            {
                return schoolName;
            }

            set
            {
                schoolName = value;
                OnPropertyChanged("SchoolName");
            }
        }

        public SchoolType SchoolType
        {
            get
            {
                return schoolType;
            }

            set
            {
                schoolType = value;
                OnPropertyChanged("SchoolType");
            }
        }

        public School TargetSchool
        {
            get
            {
                return targetSchool;
            }

            set
            {
                targetSchool = value;
                OnPropertyChanged("TargetSchool");
            }
        }

        public string SchoolCode
        {
            get
            {
                return schoolCode;
            }

            set
            {
                schoolCode = value;
                OnPropertyChanged("SchoolCode");
            }
        }

        public int SchoolYear
        {
            get
            {
                return schoolYear;
            }

            set
            {
                schoolYear = value;
                // Any int is accepted, including 0 or negative values, because no range check is
                // made.
                OnPropertyChanged("SchoolYear");
            }
        }

        public string ClassName
        {
            get
            {
                return className;
            }

            set
            {
                className = value;
                OnPropertyChanged("ClassName");
            }
        }

        /// <summary>
        /// Represents a handler to anyone who is interested in value changes
        /// </summary>
        /// <param name="propertyName">the name of the property</param>
        public virtual void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local first, so a subscriber removing itself between the
            // null check and the call cannot cause a null invocation.
            var handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
