/*
 * Holds the texts for an error dialog: a short message, optional details and a title that defaults
 * to a localized resource string. CanClose always returns true and Close does nothing, so closing
 * is never blocked and needs no cleanup.
 */
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Models.Traits;
using LORVAVEX.Core.Properties;

namespace LORVAVEX.Core.Services
{
    public class ErrorDialogViewModel : IDialogViewModel
    {
        public ErrorDialogViewModel()
        {
            Title = Resources.ErrorDialogViewModel_ErrorDialogViewModel_Błąd;
        }

        [Localizable(true)]
        public string ErrorMessage { get; set; }

        [Localizable(true)]
        public string DetailedMessage { get; set; }

        [Localizable(true)]
        public string Title { get; set; }

        public bool CanClose()
        {
            return true;
        }

        public void Close()
        { }
    }
}
