using System;
using System.ComponentModel;
using System.Threading;
using LORVAVEX.Core.Annotations;
using LORVAVEX.Core.Properties;
using LORVAVEX.Core.Services;
using MultiEventCommandBinder;

namespace LORVAVEX.Core.Models
{
    /// <summary>
    /// Backs a progress dialog: the title, the message, a cancel command and a shared cancellation
    /// source, with each change reported through PropertyChanged so bound views refresh.
    /// </summary>
    public class ProgressWindowViewModel : IDialogViewModel, INotifyPropertyChanged
    {
        private string _message;
        private string _title;

        [Localizable(true)]
        public string Message
        {
            get { return _message; }
            set
            {
                // Assigning the same text again raises no notification; string.Equals also treats
                // two nulls as equal.
                if (string.Equals(_message, value))
                    return;
                _message = value;
                OnPropertyChanged("Message");
            }
        }

        [Localizable(true)]
        public string Title
        {
            get { return _title; }
            set
            {
                if (string.Equals(_title, value))
                    return;
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        private RelayCommand _cancelComand;
        public RelayCommand CancelCommand
        {
            get { return _cancelComand; }
            set
            {
                // The casts force a plain reference comparison, so an overloaded == on
                // RelayCommand is not used.
                if ((object)_cancelComand == (object)value)
                    return;
                _cancelComand = value;
                OnPropertyChanged("CancelCommand");
            }
        }

        /// <summary>
        /// Nothing here creates the source, so whoever runs the work must assign it before the
        /// cancel command can execute.
        /// </summary>
        private CancellationTokenSource _cancellationSource;

        public CancellationTokenSource CancellationSource
        {
            get { return _cancellationSource; }
            set
            {
                if (_cancellationSource == value)
                    return;
                _cancellationSource = value;
                OnPropertyChanged("CancellationSource");
            }
        }

        public ProgressWindowViewModel()
        {
            // The cancel button cancels the work through the source handed out with this view
            // model and closes the window, which a cancelled load leaves open.
            CancelCommand = new RelayCommand(x =>
            {
                CancellationSource.Cancel();
                Closed = true;
            });
            // The default title is read from the resource table, so localization can replace it
            // without touching this code.
            Title = Resources.ProgressWindowViewModel_ProgressWindowViewModel_Proszę_czekać___;
        }

        public bool CanClose()
        {
            // Closing is never refused, even while work is still running.
            return true;
        }

        public void Close()
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private bool _closed;

        public bool Closed
        {
            get { return _closed; }
            set
            {
                // This setter has no equality check, so every assignment raises Closed, including
                // one that sets the same value again.
                _closed = value;
                OnPropertyChanged("Closed");
            }
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate first keeps a handler removed between the null check and the
            // call from causing a null invocation.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
