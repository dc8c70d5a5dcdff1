// Test stand-in for the WPF type of the same name (PresentationFramework): it lets Mono load PanelInfo, whose
// CreateControl names it. It draws nothing.
namespace System.Windows.Controls
{
    public class UserControl
    {
    }
}
