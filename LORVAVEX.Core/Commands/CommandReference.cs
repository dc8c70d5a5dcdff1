/*
 * Wraps another ICommand in a Freezable so the command can be supplied as a dependency property
 * value and used wherever an ICommand is expected. CanExecute and Execute pass straight to the
 * inner command. The inner command's CanExecuteChanged notifications are re-raised with this
 * wrapper as sender, and the property-change callback keeps that subscription on whichever command
 * is current.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace LORVAVEX.Core.Commands
{
    public class CommandReference : Freezable, ICommand
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(CommandReference), new PropertyMetadata(new PropertyChangedCallback(OnCommandChanged)));

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public bool CanExecute(object parameter)
        {
            // With no inner command set, this reports false so bound controls stay disabled
            // instead of calling into a null command.
            return Command != null && Command.CanExecute(parameter);
        }

        public void Execute(object parameter)
        {
            Command.Execute(parameter);
        }

        public event EventHandler CanExecuteChanged;

        private void OnInnerCanExecuteChanged(object sender, EventArgs e)
        {
            var handler = CanExecuteChanged;
            // The handler is copied first so an unsubscribe between the null check and the call
            // cannot leave a null delegate; the sender becomes this wrapper, the object
            // subscribers registered on.
            if (handler != null) handler(this, e);
        }

        static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var commandReference = d as CommandReference;
            if (commandReference == null) return;

            var oldCommand = e.OldValue as ICommand;
            var newCommand = e.NewValue as ICommand;

            // Moves the forwarding handler from the old command to the new one so that only the current
            // command's notifications reach subscribers.
            if (oldCommand != null) oldCommand.CanExecuteChanged -= commandReference.OnInnerCanExecuteChanged;
            if (newCommand != null) newCommand.CanExecuteChanged += commandReference.OnInnerCanExecuteChanged;
        }

        protected override Freezable CreateInstanceCore()
        {
            // Freezable copying needs a fresh instance from here, so Clone and similar copies end
            // in NotSupportedException.
            throw new NotSupportedException();
        }
    }
}
