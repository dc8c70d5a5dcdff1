/*
 * Main window of the application, exported through MEF so the container can build it and inject
 * its event aggregator and view model. The injected view model is stored as the DataContext, which
 * makes it the source for the window's XAML bindings. Before the window closes, the LCManager
 * singleton decides whether closing is allowed, and ShellClosed then shuts down the whole
 * application. The toolbar handlers open popup menus anchored directly beneath their buttons.
 */
using System;
using System.Windows;
using Microsoft.Practices.Prism.Events;
using System.ComponentModel.Composition;
using System.Windows.Controls;
using CommonParameters = LORVAVEX.Common.Properties.Resources;
using System.Diagnostics;
using LORVAVEX.Core.Messages;
using LORVAVEX.Core.Workspace;
using LORVAVEX.Modules.LCManager;


namespace LORVAVEX
{
    [Export]
    public partial class Shell : Window
    {
        public Shell() 
        {
            InitializeComponent();
        }

        #region MEF IMPORT SECTION
        [Import]
        private IEventAggregator EventAggregator { get; set; }

        /// <summary>
        /// The imported view model is kept only in DataContext, so assigning it here is what
        /// connects the XAML bindings; the getter's cast throws if DataContext was later replaced
        /// with an object that is not an IShellViewModel.
        /// </summary>
        [Import]
        private IShellViewModel ViewModel
        {
            get { return (IShellViewModel)DataContext; }
            set { DataContext = value; }
        }
        #endregion MEF IMPORT SECTION

        private void ShellClosed(object sender, EventArgs e)
        {
            // Shutdown ends the application even if other windows are still open.
            Application.Current.Shutdown();
        }
        
        /// <summary>
        /// Denegates control to check whether is safe to close main application using workspace current configuration
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // When no LCManager instance exists, nothing is checked and the window closes
            // normally.
            var lc = LCManager.Instance;

            if (lc != null)
            {
                // Only an explicit false result cancels the close; a true result lets it proceed.
                if (lc.CheckDirtyState(true) == false)
                    e.Cancel = true;
            }
            // Called after Cancel is decided, so handlers of the Closing event raised by the base
            // class see the veto.
            base.OnClosing(e);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void ShowHelp(object sender, RoutedEventArgs e)
        {
            // Process.Start hands the address to the shell, which opens it with the program
            // associated with it.
            Process.Start(CommonParameters.UrlAddress);
        }

        private void ShowSettingsMenu(object sender, RoutedEventArgs e)
        {
            // Placement and target are set before IsOpen, so the popup appears under its button
            // even on the first opening.
            SettingsMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            SettingsMenu.PlacementTarget = SettingsButton;
            SettingsMenu.IsOpen = true;
        }

        private void ShowSaveMenu(object sender, RoutedEventArgs e)
        {
            SaveMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            SaveMenu.PlacementTarget = SaveButton;
            SaveMenu.IsOpen = true;
        }

        private void ShowOpenMenu(object sender, RoutedEventArgs e)
        {
            RecentProjectsList.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            RecentProjectsList.PlacementTarget = OpenButton;
            // The list is read again on every opening, so newly used projects show.
            var recentProjects = RecentProjectsList.GetBindingExpression(ItemsControl.ItemsSourceProperty);
            // The binding expression is null when ItemsSource is not bound; in that case the list
            // opens with whatever items it already holds.
            if (recentProjects != null) recentProjects.UpdateTarget();
            RecentProjectsList.IsOpen = true;
        }
    }
}
