/*
 * A WPF button that runs the delegate held in its Action dependency property on each click, so the
 * delegate can be supplied by binding or style instead of a command.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace LORVAVEX.Common.Issues
{
    public class ActionButton: Button
    {
        public ActionButton()
        {
            Click+=(sender, args) =>
                       {
                           // When no Action is set, a click does nothing.
                           if (Action != null)
                           {
                               Action();
                           }
                       };
        }

        /// <summary>
        /// Backed by ActionProperty, whose default is null.
        /// </summary>
        public Action Action
        {
            get { return (Action)GetValue(ActionProperty); }
            set { SetValue(ActionProperty, value); }
        }

        // Using a DependencyProperty as the backing store for Action.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ActionProperty =
            DependencyProperty.Register("Action", typeof(Action), typeof(ActionButton), new PropertyMetadata(null));

        private void OnClick(object sender, RoutedEventArgs args)
        {
            if (Action != null)
            {
                Action();
            }
        }
    }
}
