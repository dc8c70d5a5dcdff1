/*
 * Wraps a Dictionary and raises change events after each successful add, set, remove or clear.
 * Every change is reported as a collection Reset along with property changes for Count, the
 * indexer, Keys and Values, so listeners re-read the whole content instead of applying single
 * edits. Reads pass straight to the inner dictionary.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace LORVAVEX.Core.Utils
{
    /// <summary>
    /// A dictionary that reports its changes. Keys and Values are copies, so a caller may change the
    /// dictionary while it walks them.
    /// </summary>
    public class ObservableDictionary<TKey, TValue> : IDictionary<TKey, TValue>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        private readonly Dictionary<TKey, TValue> _dictionary;

        public ObservableDictionary()
        {
            _dictionary = new Dictionary<TKey, TValue>();
        }

        /// <summary>
        /// Used by the project deserializer, which finds this constructor by reflection.
        /// </summary>
        public ObservableDictionary(IDictionary<TKey, TValue> dictionary)
        {
            // The entries are copied, so later changes to the given dictionary do not reach this
            // one.
            _dictionary = new Dictionary<TKey, TValue>(dictionary);
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        public TValue this[TKey key]
        {
            get { return _dictionary[key]; }
            set
            {
                // Adds or replaces, and notifies even when the stored value was already equal.
                _dictionary[key] = value;
                OnChanged();
            }
        }

        public ICollection<TKey> Keys
        {
            get { return _dictionary.Keys.ToList(); }
        }

        public ICollection<TValue> Values
        {
            get { return _dictionary.Values.ToList(); }
        }

        public int Count
        {
            get { return _dictionary.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public void Add(TKey key, TValue value)
        {
            // A duplicate key throws in the inner Add before OnChanged runs, so no event is
            // raised.
            _dictionary.Add(key, value);
            OnChanged();
        }

        public bool Remove(TKey key)
        {
            // Nothing is raised when the key was absent.
            if (!_dictionary.Remove(key)) return false;
            OnChanged();
            return true;
        }

        public void Clear()
        {
            // Notifies even when the dictionary was already empty.
            _dictionary.Clear();
            OnChanged();
        }

        public bool ContainsKey(TKey key)
        {
            return _dictionary.ContainsKey(key);
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            return _dictionary.TryGetValue(key, out value);
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            // This enumerates the live inner dictionary, so changing it during the loop makes the
            // enumerator throw; Keys or Values can be walked instead.
            return _dictionary.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> item)
        {
            Add(item.Key, item.Value);
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> item)
        {
            // The pair matches only when the key is present and its value equals the given value.
            return ((ICollection<KeyValuePair<TKey, TValue>>)_dictionary).Contains(item);
        }

        void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<TKey, TValue>>)_dictionary).CopyTo(array, arrayIndex);
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item)
        {
            // Removes only when both key and value match, and notifies only then.
            if (!((ICollection<KeyValuePair<TKey, TValue>>)_dictionary).Remove(item)) return false;
            OnChanged();
            return true;
        }

        private void OnChanged()
        {
            var collectionChanged = CollectionChanged;
            // Reset is used because no single item or index describes the change.
            if (collectionChanged != null)
                collectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            var propertyChanged = PropertyChanged;
            if (propertyChanged == null) return;
            // "Item[]" is the name WPF bindings watch for the indexer, so bound lookups by key are
            // refreshed.
            foreach (var name in new[] { "Count", "Item[]", "Keys", "Values" })
                propertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
