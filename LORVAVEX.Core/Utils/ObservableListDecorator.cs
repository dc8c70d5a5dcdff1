/*
 * Wraps an existing IList<T> so that changes made through the wrapper notify listeners such as
 * data bindings. Reads, lookups and enumeration pass straight to the wrapped list. Insert,
 * RemoveAt, the indexer setter, Add, Clear and a successful Remove first change the list, then
 * raise CollectionChanged plus PropertyChanged for "Count" and "Item[]" as the change needs.
 * Changes made directly on the wrapped list raise nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

namespace LORVAVEX.Core.Utils
{
  public class ObservableListDecorator<T> : IList<T>, INotifyCollectionChanged, INotifyPropertyChanged
  {
    /// <summary>
    /// Stores the caller's reference, so the wrapper and its creator share one list.
    /// </summary>
    private readonly IList<T> _list;
    public ObservableListDecorator(IList<T> list)
    {
      if(list == null)  throw new ArgumentNullException("list");

      _list = list;
    }

    #region List Interface
    public int IndexOf(T item)
    {
      return _list.IndexOf(item);
    }

    public void Insert(int index, T item)
    {
      _list.Insert(index, item);
      OnPropertyChanged("Count");
      OnPropertyChanged("Item[]");
      OnCollectionChanged(NotifyCollectionChangedAction.Add, item, index);
    }

    public void RemoveAt(int index)
    {
      // Read before removal so the Remove event can carry the item that left.
      var removedItem = _list[index];
      _list.RemoveAt(index);
      OnPropertyChanged("Count");
      OnPropertyChanged("Item[]");
      OnCollectionChanged(NotifyCollectionChangedAction.Remove, removedItem, index);
    }

    public T this[int index]
    {
      get { return _list[index]; }
      set
      {
        var oldItem = _list[index];
        _list[index] = value;
        // Replace is raised with both the new item and the value it overwrote.
        OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, value, oldItem, index));
        // No "Count" notification here, because a replacement leaves the size unchanged.
        OnPropertyChanged("Item[]");
      }
    }

    public void Add(T item)
    {
      _list.Add(item);
      // Add gives no index.
      OnPropertyChanged("Count");
      OnCollectionChanged(NotifyCollectionChangedAction.Add, item);
      OnPropertyChanged("Item[]");
    }

    public void Clear()
    {
      _list.Clear();
      // Reset carries no items, so listeners must re-read the whole list. Here CollectionChanged
      // fires before the property notifications, unlike in Insert and RemoveAt.
      OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
      OnPropertyChanged("Count");
      OnPropertyChanged("Item[]");
    }

    public bool Contains(T item)
    {
      return _list.Contains(item);
    }

    public void CopyTo(T[] array, int arrayIndex)
    {
      _list.CopyTo(array, arrayIndex);
    }

    public int Count
    {
      get { return _list.Count; }
    }

    public bool IsReadOnly
    {
      get { return _list.IsReadOnly; }
    }

    public bool Remove(T item)
    {
      var removedIndex = _list.IndexOf(item);
      var removeItem = _list.Remove(item);
      // An absent item makes Remove return false and raises no event. With duplicates, IndexOf
      // gives the first match, which is the removed one when the wrapped list removes the first
      // match, as List<T> does.
      if(removeItem)
      {
        OnPropertyChanged("Count");
        OnPropertyChanged("Item[]");
        // The index is looked up before removal, since the removed position is not known after removal.
        OnCollectionChanged(NotifyCollectionChangedAction.Remove, item, removedIndex);
      }
      return removeItem;
    }

    public IEnumerator<T> GetEnumerator()
    {
      return _list.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }
    #endregion List Interface

    #region Event Decorator
    public event NotifyCollectionChangedEventHandler CollectionChanged;
    
    private void OnCollectionChanged(NotifyCollectionChangedAction action, object item, int index)
    {
      OnCollectionChanged(new NotifyCollectionChangedEventArgs(action, item, index));
    }
    
    private void OnCollectionChanged(NotifyCollectionChangedAction action, object item)
    {
      OnCollectionChanged(new NotifyCollectionChangedEventArgs(action, item));
    }


    /// <summary>
    /// Handlers run synchronously on the calling thread, after the list has already changed.
    /// Subclasses can override this to intercept events.
    /// </summary>
    protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
    {
      if(CollectionChanged != null) CollectionChanged(this, e);
    }


    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// "Item[]" is the property name WPF bindings watch to refresh indexer-based bindings.
    /// </summary>
    private void OnPropertyChanged([Localizable(false)]string propertyName)
    {
      OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
    }

    protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
    {
      if(PropertyChanged != null) PropertyChanged(this, e);
    }
    #endregion Event Decorator
  }
}
