using System.Collections.Generic;
using System.Collections.Specialized;

namespace LORVAVEX.Core.Utils
{
    /// <summary>
    /// A list that reports its changes.
    /// </summary>
    public interface IObservableCollection<T> : IList<T>, INotifyCollectionChanged
    {
    }
}
