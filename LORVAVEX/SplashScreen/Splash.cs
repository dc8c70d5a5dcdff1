/*
 * Shows a splash window on its own background STA thread, which runs a separate dispatcher loop,
 * and lets the calling thread change its message or close it through a shared view model. Show
 * creates that view model before it starts the thread, and Close and Message write to it, so Show
 * must run first. Closing is signalled by setting the view model's Closed property, and the window
 * thread marshals that change onto its own dispatcher.
 */
using System.Threading;

namespace LORVAVEX.SplashScreen
{
    public class Splash
    {
        private SplashScreen _splashScreen;
        public SplashScreenViewModel ViewModel { get; set; }

        public void Show()
        {
            ViewModel = new SplashScreenViewModel
            {
                LastMessage = Properties.Resources.Splash_Show_Poczatkowe_przygotowanie_srodowiska
            };

            // The window is created inside this thread, so its dispatcher belongs to this thread
            // rather than the caller's.
            var splashThread = new Thread(() =>
            {
                _splashScreen = new SplashScreen { Topmost = true };

                _splashScreen.DataContext = ViewModel;
                ViewModel.RequestClose = _splashScreen.Close;

                _splashScreen.Show();

                // Shutting down the dispatcher makes Dispatcher.Run return, so the thread ends
                // when the window closes.
                _splashScreen.Closed += (sender, e) => _splashScreen.Dispatcher.InvokeShutdown();

                ViewModel.PropertyChanged += (sender, args) =>
                {
                    if (args.PropertyName != "Closed") return;
                    _splashScreen.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                        new System.Action(_splashScreen.Close));
                }; //gwarancja konca wątku

                // Covers a Close call made before the handler above was attached; BeginInvoke
                // queues the close until Run starts processing.
                if (ViewModel.Closed)
                    _splashScreen.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                        new System.Action(_splashScreen.Close));

                System.Windows.Threading.Dispatcher.Run();
            });

            // WPF windows need an STA thread, and a background thread does not keep the process
            // alive.
            splashThread.SetApartmentState(ApartmentState.STA);
            splashThread.IsBackground = true;
            splashThread.Start();
        }

        public void Close()
        {
            // Raises the Closed change on the caller's thread, and the handler in Show invokes the
            // window's Close on the splash thread.
            ViewModel.Closed = true;
        }

        public string Message
        {
            set { ViewModel.LastMessage = value; }
        }
    }
}
