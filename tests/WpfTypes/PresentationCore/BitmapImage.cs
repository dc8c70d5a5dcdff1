// Test stand-in for the WPF type of the same name (PresentationCore): it lets Mono load the model classes that
// name it. It holds nothing and draws nothing.
namespace System.Windows.Media.Imaging
{
    public class BitmapImage
    {
    }

    public enum BitmapCacheOption
    {
        Default = 0,
        OnDemand = 0,
        OnLoad = 1,
        None = 2
    }
}
