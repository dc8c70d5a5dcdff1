using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using LORVAVEX.Core.Messages;
using LORVAVEX.Core.Models;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;

namespace LORVAVEX.Modules.Workspace.Views
{
    /// <summary>
    /// The analysis (presenter) view: the project's panels, one page each, and the page last
    /// shown.
    /// </summary>
    public class AnalysisViewModel : IGuid, INotifyPropertyChanged
    {
        private bool _isInFullScreen;
        private ObservableCollection<PanelModel> _panelsToBeDisplayed;

        public AnalysisViewModel()
        {
            Guid = Guid.NewGuid();
            Name = "Prezentacja analiz";
            SelectedIndex = -1;
            FullScreen = new DelegateCommand(OpenFullScreen, () => !IsInFullScreen);
            CloseFullScreen = new DelegateCommand(
                () => ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<FullScreenClosedEvent>().Publish(new FullScreenClosedMsg()),
                () => IsInFullScreen);
        }

        public Guid Guid { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// The page shown, -1 when none was remembered.
        /// </summary>
        public int SelectedIndex { get; set; }

        public bool IsInFullScreen
        {
            get { return _isInFullScreen; }
            set
            {
                _isInFullScreen = value;
                FullScreen.RaiseCanExecuteChanged();
                CloseFullScreen.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Set when the pages must be built again on the next Loaded of the view.
        /// </summary>
        public bool ShouldReloadFlipView { get; set; }

        public ObservableCollection<PanelModel> AllPanels { get; set; }

        /// <summary>
        /// Replaced on every opening of the view, so the list shown is told of the new one.
        /// </summary>
        public ObservableCollection<PanelModel> PanelsToBeDisplayed
        {
            get { return _panelsToBeDisplayed; }
            set
            {
                _panelsToBeDisplayed = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("PanelsToBeDisplayed"));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public DelegateCommand FullScreen { get; private set; }

        public DelegateCommand CloseFullScreen { get; private set; }

        /// <summary>
        /// Takes the panels to show from all panels again; the view builds the pages anew.
        /// </summary>
        public void RefreshPanels()
        {
            PanelsToBeDisplayed = new ObservableCollection<PanelModel>(AllPanels);
            ShouldReloadFlipView = true;
        }

        private void OpenFullScreen()
        {
            IsInFullScreen = true;
            ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<FullScreenOpenedEvent>().Publish(new FullScreenOpenedMsg());
        }
    }
}
