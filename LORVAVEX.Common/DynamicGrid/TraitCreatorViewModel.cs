/*
 * Backs a dialog that creates a user trait from a typed name and a chosen trait type. Changing
 * Name or TraitType reruns a check that allows creation only when both are set and no user trait
 * in the current project already has the ID derived from the name; IsTraitDuplicate reports that
 * clash. The shell view model is fetched once in the constructor. CreateAndAddTrait builds the
 * trait through CreateTrait and appends it to the project's user traits.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using LORVAVEX.Core.Annotations;
using LORVAVEX.Core.Models.Traits;
using LORVAVEX.Core.Services;
using LORVAVEX.Core.Workspace;
using Microsoft.Practices.ServiceLocation;

namespace LORVAVEX.Common.DynamicGrid
{
    public class TraitCreatorViewModel : INotifyPropertyChanged, IDialogViewModel
    {
        private readonly IShellViewModel _shellViewModel;
        private TraitType? _traitType;
        private bool _isTraitDuplicate;
        private string _uniqueName;
        private bool _canCreate;

        public bool IsTraitDuplicate
        {
            get { return _isTraitDuplicate; }
            set
            {
                if (_isTraitDuplicate == value)
                    return;
                _isTraitDuplicate = value;
                OnPropertyChanged("IsTraitDuplicate");
            }
        }

        public TraitCreatorViewModel()
        {
            // In the designer the constructor stops here, so the shell view model stays null and
            // the self-subscription below is never made.
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
                return;

            // The view model listens to its own notifications so that a change to Name reruns
            // CheckCanCreate, while the TraitType setter calls it directly.
            PropertyChanged += OnPropertyChanged;
            CanCreate = false;
            _shellViewModel = ServiceLocator.Current.GetInstance<IShellViewModel>();
        }

        public string Name
        {
            get { return _uniqueName; }
            set
            {
                if (string.Equals(_uniqueName, value))
                    return;
                _uniqueName = value;
                OnPropertyChanged("Name");
            }
        }

        public TraitType? TraitType
        {
            get { return _traitType; }
            set
            {
                if (_traitType == value)
                    return;
                _traitType = value;
                OnPropertyChanged("TraitType");
                CheckCanCreate();
            }
        }

        public bool CanCreate
        {
            get { return _canCreate; }
            set
            {
                if (_canCreate == value)
                    return;
                _canCreate = value;
                OnPropertyChanged("CanCreate");
            }
        }


        private void OnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs.PropertyName != "Name")
                return;
            CheckCanCreate();
        }

        private void CheckCanCreate()
        {
            // A name made only of whitespace passes this test, because the name is not trimmed
            // until CreateTrait.
            CanCreate = !string.IsNullOrEmpty(Name) && _traitType != null;

            // When creation is not possible, IsTraitDuplicate keeps the value left by the previous
            // check.
            if (!CanCreate)
                return;

            var id = StaticTrait.GetUserTraitID(Name);

            // A clash resets CanCreate after it was set to true above, so listeners can see
            // CanCreate change twice in one check.
            if (_shellViewModel.Project.UserTraits.Any(t => string.Equals(t.ID, id)))
            {
                IsTraitDuplicate = true;
                CanCreate = false;
                return;
            }

            IsTraitDuplicate = false;
            CanCreate = true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #region IDialogViewModel implementation

        /// <summary>
        /// Method to check whether the viewmodel can be closed, the parentViewModel call this before close the dialog
        /// </summary>
        /// <returns></returns>
        public bool CanClose()
        {
            return true;
        }

        /// <summary>
        /// Method for dialog closing, for clean the resources.
        /// </summary>
        public void Close()
        {
            
        }
        #endregion

        /// <summary>
        /// Creates a trait and adds it to the viewModel
        /// </summary>
        public IStaticTrait CreateAndAddTrait()
        {
            // Returns null without creating anything when there is no shell or project, as in the
            // designer.
            if (_shellViewModel == null || _shellViewModel.Project == null)
                return null;

            var trait = CreateTrait();
            _shellViewModel.Project.UserTraits.Add(trait);
            return trait;
        }

        /// <summary>
        /// Creates the actual trait
        /// </summary>
        public IStaticTrait CreateTrait()
        {
            // Trimming writes back through Name, which reruns CheckCanCreate whenever the trimmed
            // text differs.
            Name = Name.Trim();
            var id = StaticTrait.GetUserTraitID(Name);

            // If the ID is taken, suffixes from 2 upward are tried. For example, if the IDs for
            // Score and Score.2 exist, the ID for Score.3 is used, and the trait keeps the plain
            // name Score.
            var count = 2;
            while (_shellViewModel.Project.UserTraits.Any(t => string.Equals(t.ID, id)))
            {
                id = StaticTrait.GetUserTraitID(string.Format("{0}.{1}", Name, count));
                count++;
            }

            // The type is checked only after the ID search, and a missing type raises
            // InvalidOperationException.
            if (TraitType == null)
            {
                throw new System.InvalidOperationException();
            }

            switch (TraitType.Value)
            {
                case Common.DynamicGrid.TraitType.Real:
                    return new StaticTrait.DoubleTrait(id, Name);
                case Common.DynamicGrid.TraitType.Integer:
                    return StaticTrait.CreateIntTrait(id, Name, null, null);
                case Common.DynamicGrid.TraitType.Text:
                    return StaticTrait.CreateTextTrait(id, Name);
                case Common.DynamicGrid.TraitType.YesNo:
                    return new StaticTrait.YesNoTrait(id, Name);
                default:
                    throw new System.NotSupportedException();
            }
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the handler first means an unsubscribe between the null check and the call
            // cannot cause a null invocation.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
