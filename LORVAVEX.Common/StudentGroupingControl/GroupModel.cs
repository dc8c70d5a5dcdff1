using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using LORVAVEX.Core.Models;

namespace LORVAVEX.Common.StudentGroupingControl
{
    /// <summary>
    /// One group shown in the grouping control, with its check box state. The student group itself is
    /// not saved: groups are rebuilt from the sources, and GuidName tells which ones were unchecked.
    /// </summary>
    [DataContract]
    public class GroupModel : INotifyPropertyChanged, ICloneable
    {
        private bool _checked;

        [DataMember]
        public bool Checked
        {
            get { return _checked; }
            set
            {
                if (_checked == value)
                    return;
                _checked = value;
                OnPropertyChanged("Checked");
            }
        }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string GuidName { get; set; }

        public IStudentGroup StudentGroup { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The copy shares the student group but not the PropertyChanged subscribers.
        /// </summary>
        public object Clone()
        {
            return new GroupModel { Checked = Checked, Name = Name, GuidName = GuidName, StudentGroup = StudentGroup };
        }

        public override string ToString()
        {
            return Name;
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
