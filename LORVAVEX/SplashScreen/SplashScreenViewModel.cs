/*
 * Holds the message, title, image path and close flag that the splash window binds to. Each
 * settable property raises PropertyChanged with its own name on every set, even when the value is
 * unchanged. Splash relies on this to detect the Closed change. The constructor fills the default
 * message, title and image from resources and a pack URI. Version is read from the executing
 * assembly on each get, and the static CloseCommand closes whichever window is passed to it.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using LORVAVEX.Annotations;
using LORVAVEX.Core.Annotations;
using MultiEventCommandBinder;

namespace LORVAVEX.SplashScreen
{
    public class SplashScreenViewModel : INotifyPropertyChanged
    {
        #region IMPLEMENTACJA INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([Localizable(false)] string propertyName)
        {
            // Copying the event to a local keeps it from turning null between the check and the
            // call if a subscriber detaches.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region Public Properties

        private string _lastMessage;

        public string LastMessage
        {
            get { return _lastMessage; }
            set
            {
                _lastMessage = value;
                OnPropertyChanged("LastMessage");
            }
        }

        private bool _closed;

        public bool Closed
        {
            get { return _closed; }
            set
            {
                // Splash's handler checks only the property name, so setting this to false also
                // closes the window.
                _closed = value;
                OnPropertyChanged("Closed");
            }
        }

        /// <summary>
        /// Splash sets this to the window's Close method on the splash thread.
        /// </summary>
        public Action RequestClose;
        private string _applicationTitle;

        public string ApplicationTitle
        {
            get { return _applicationTitle; }
            set
            {
                _applicationTitle = value;
                OnPropertyChanged("ApplicationTitle");
            }
        }

        #endregion

        public SplashScreenViewModel()
        {
            // Splash's object initializer replaces this default message right after construction.
            LastMessage = Properties.Resources.SplashScreenViewModel_SplashScreenViewModel_Inicjalizacja___;
            ApplicationTitle = Properties.Resources.SplashText;
            BgImageSource = "pack://application:,,,/LORVAVEX;component/Resources/Images/loga_plewd.png";
        }

        public string Version
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }

        private string _bgImageSource;

        //The image can be altered according to the application
        public string BgImageSource
        {
            get { return _bgImageSource; }
            set
            {
                _bgImageSource = value;
                OnPropertyChanged("BgImageSource");
            }
        }

        /// <summary>
        /// Static, so every instance shares it. A parameter that is not a Window makes the cast
        /// throw InvalidCastException, and a null one makes Close throw NullReferenceException.
        /// </summary>
        public static readonly System.Windows.Input.ICommand CloseCommand = new RelayCommand(o =>
        {
            var window = (System.Windows.Window)o;

            window.Close();
        });
    }
}
