/*
 * Saves and loads projects from files, taking a cancellation token and a WPF Dispatcher;
 * SaveToFile reports success as bool.
 */
using System.Threading;
using System.Windows.Threading;
using LORVAVEX.Core.Models;

namespace LORVAVEX.Core.Workspace
{
    public interface IProjectPersistenceProvider
    {
        bool SaveToFile(Project project, string filename, CancellationToken token, Dispatcher dispatcher, bool isAutosave);

        Project LoadFromFile(string filename, CancellationToken token, Dispatcher dispatcher);
    }
}
