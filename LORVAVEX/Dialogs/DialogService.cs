/*
 * Maps each dialog view model type to a window type and to an optional action, and ShowDialog
 * looks both up by the view model's exact runtime type, so a subclass does not match its base's
 * entry. A second registration for a type replaces the first. ShowDialog runs the action first; a
 * type with an action but no window returns null after it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Services;

namespace LORVAVEX.Dialogs
{
    /// <summary>
    /// Opens the view registered for a dialog view model, with the view model as its DataContext.
    /// </summary>
    [Export(typeof(IDialogService))]
    public class DialogService : IDialogService
    {
        private readonly Dictionary<Type, Type> _views = new Dictionary<Type, Type>();
        private readonly Dictionary<Type, Action<IDialogViewModel>> _actions = new Dictionary<Type, Action<IDialogViewModel>>();

        public DialogService()
        {
            RegisterView<ProgressWindow, ProgressWindowViewModel>();
            RegisterView<ErrorDialog, ErrorDialogViewModel>();
        }

        public void RegisterView<TView, TViewModel>() where TViewModel : IDialogViewModel
        {
            _views[typeof(TViewModel)] = typeof(TView);
        }

        public void RegisterAction<TViewModel>(Action<IDialogViewModel> action) where TViewModel : IDialogViewModel
        {
            _actions[typeof(TViewModel)] = action;
        }

        /// <summary>
        /// Runs the action registered for the view model's type, then shows its view modally. The
        /// progress window is the exception: it is shown without blocking and closes when its view
        /// model turns Closed.
        /// </summary>
        public bool? ShowDialog(IDialogViewModel viewModel)
        {
            Action<IDialogViewModel> action;
            if (_actions.TryGetValue(viewModel.GetType(), out action))
            {
                action(viewModel);
                if (!_views.ContainsKey(viewModel.GetType())) return null;
            }

            // A type with neither an action nor a window throws KeyNotFoundException here, and the
            // window type needs a public parameterless constructor.
            var window = (Window)Activator.CreateInstance(_views[viewModel.GetType()]);
            window.DataContext = viewModel;
            var owner = Application.Current.MainWindow;
            // The main window is only made owner while visible, since WPF refuses an owner that
            // has not been shown.
            if (owner != null && owner != window && owner.IsVisible)
            {
                window.Owner = owner;
            }

            var progress = viewModel as ProgressWindowViewModel;
            if (progress != null)
            {
                // The handler removes itself once Closed turns true, so it closes the window only
                // once, and BeginInvoke lets Closed be set from any thread.
                PropertyChangedEventHandler onClosed = null;
                onClosed = (s, e) =>
                {
                    if (e.PropertyName != "Closed" || !progress.Closed) return;
                    progress.PropertyChanged -= onClosed;
                    window.Dispatcher.BeginInvoke(new Action(window.Close));
                };
                progress.PropertyChanged += onClosed;
                window.Show();
                // A modeless window has no result yet, so null is returned at once.
                return null;
            }

            return window.ShowDialog();
        }

        public MessageBoxResult ShowMessageBox(string message, string caption, MessageBoxButton button)
        {
            return MessageBox.Show(message, caption, button);
        }
    }
}
