/*
 * Wraps one group measure with a selected flag and an availability flag for data binding. Each
 * setter stores the value and then raises PropertyChanged with the property's name, even when the
 * new value equals the old one. Only Measure and Selected are data members, so Available is left
 * out when the object is serialized as a data contract.
 */
using System.ComponentModel;
using LORVAVEX.Core.Models.GroupMeasures;
using System.Runtime.Serialization;
using LORVAVEX.Core.Models;

namespace LORVAVEX.Panels.Other
{
    // Represents a selection representation
    [DataContract]
    public class MeasureSelection : INotifyPropertyChanged
    {

        IGroupMeasure m_Measure;
        [DataMember]
        public IGroupMeasure Measure
        {
            get { return m_Measure; }
            set { m_Measure = value; OnPropertyChanged("Measure"); }
        }

        // Was this selected
        bool m_Selected;
        [DataMember]
        public bool Selected
        {
            get { return m_Selected; }
            set { m_Selected = value; OnPropertyChanged("Selected"); }
        }
        /// <summary>
        /// Not a DataMember, so a deserialized instance starts with Available false.
        /// </summary>
        bool m_Available;
        public bool Available
        {
            get { return m_Available; }
            set { m_Available = value; OnPropertyChanged("Available"); }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the event only when a handler is subscribed; being virtual, a subclass can change
        /// how notifications go out.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

    }

}
