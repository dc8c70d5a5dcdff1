// Plain stand-in for MahApps.Metro.Controls.MetroWindow: an ordinary Window that holds the title-bar
// settings LORVAVEX gives it (it draws no chrome of its own). Only the members LORVAVEX uses.
using System.Windows;

namespace MahApps.Metro.Controls
{
    public class MetroWindow : Window
    {
        public MetroWindow()
        {
            ShowIconOnTitleBar = true;
            ShowMinButton = true;
            ShowMaxRestoreButton = true;
            ShowCloseButton = true;
        }

        public bool ShowIconOnTitleBar { get; set; }

        public bool ShowMinButton { get; set; }

        public bool ShowMaxRestoreButton { get; set; }

        public bool ShowCloseButton { get; set; }
    }
}
