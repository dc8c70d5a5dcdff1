/*
 * Maps dialog view models to views, shows dialogs and message boxes, and registers per-view-model
 * actions.
 */
using System;
using System.Windows;

namespace LORVAVEX.Core.Services
{
    public interface IDialogService
    {
        void RegisterView<TView, TViewModel>() where TViewModel : IDialogViewModel;
        bool? ShowDialog(IDialogViewModel viewModel);
        MessageBoxResult ShowMessageBox(string message, string caption, MessageBoxButton button);
        void RegisterAction<TViewModel>(Action<IDialogViewModel> action) where TViewModel : IDialogViewModel;
    }

    /// <summary>
    /// View models passed to ShowDialog and RegisterAction must implement this.
    /// </summary>
    public interface IDialogViewModel
    {
        bool CanClose();
        void Close();
    }
}
