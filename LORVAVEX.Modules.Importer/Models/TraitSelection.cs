/*
 * Pairs one trait choice with a column name for the importer, and notifies bound listeners through
 * INotifyPropertyChanged whenever either value is assigned, so a data-bound view can refresh.
 */
namespace LORVAVEX.Modules.Importer.Models {
    using LORVAVEX.Core.Models.Traits;
    using System.ComponentModel;

    public class TraitSelection : INotifyPropertyChanged
    {
        private IStaticTrait _selectedTrait;
        public IStaticTrait SelectedTrait
        {
            get
            {
                return this._selectedTrait;
            }
            set
            {
                // Notification follows every assignment, even when the new value equals the old
                // one, because no equality check is made.
                this._selectedTrait = value;
                this.OnPropertyChanged("SelectedTrait");
                if (this.PropertyChanged != null)
                    this.PropertyChanged.Invoke(this, new PropertyChangedEventArgs("SelectedTrait"));
            }
        }

        private string _column;
        public string Column
        {
            get
            {
                return this._column;
            }
            set
            {
                this._column = value;
                this.OnPropertyChanged("Column");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public TraitSelection() { }

        public virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local first keeps a subscriber removed on another thread
            // between the check and the call from causing a NullReferenceException.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
