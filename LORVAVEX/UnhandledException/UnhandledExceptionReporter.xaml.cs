/*
 * Setting UnhandledException stores the exception and at once writes its text into the
 * ExceptionText control, so the shown text follows only the most recent assignment.
 */
using System.Windows;

namespace LORVAVEX.UnhandledException
{
    /// <summary>
    /// Shows an exception nothing else handled, with its full text.
    /// </summary>
    public partial class UnhandledExceptionReporter : Window
    {
        private System.Exception _unhandledException;

        public UnhandledExceptionReporter()
        {
            InitializeComponent();
        }

        public System.Exception UnhandledException
        {
            get { return _unhandledException; }
            set
            {
                _unhandledException = value;
                // A null exception clears the box instead of throwing. ToString gives the
                // exception's type, message, stack trace and inner exceptions.
                ExceptionText.Text = value == null ? string.Empty : value.ToString();
            }
        }
    }
}
