/*
 * Supplies two shared WPF commands that each take the Window as their command parameter. Each one
 * sets DialogResult and then closes that window. One gives the caller of ShowDialog a false result
 * and the other a true one.
 */
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;

namespace LORVAVEX.Core.Commands
{
    public class ApplicationCommands
    {
        /// <summary>
        /// WPF allows DialogResult to be set only on a window opened with ShowDialog, so these
        /// commands suit modal dialogs.
        /// </summary>
        public static readonly ICommand CloseWindowCommand = new DelegateCommand<Window>(o => {
                                                                                             o.DialogResult = false;
                                                                                             o.Close();
                                                                                         });

        public static readonly ICommand ApplyWindowCommand = new DelegateCommand<Window>(o => {
                                                                                             o.DialogResult = true;
                                                                                             o.Close();
                                                                                         });
    }
}
