// Test stand-in for the WPF Application (PresentationFramework): there is no running application under the tests,
// so Current is null. Nothing runs or draws.
namespace System.Windows
{
    public class Application
    {
        public static Application Current
        {
            get { return null; }
        }
    }
}
