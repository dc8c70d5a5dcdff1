using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using LORVAVEX.Core.Utils;

namespace LORVAVEX.Core.Models
{
    /// <summary>
    /// Represents all the students in a given project.
    /// </summary>
    /// <remarks>
    /// This class implments ICollection, IList and INotifyCollectionChanged collection interfaces,
    /// therefore as for now it's treated as a feature-less Collection&lt;T&gt; with no support for
    /// INotifyCollectionChanged, like ObservableCollection&lt;T&gt;.
    /// </remarks>
    public class ProjectStudentsView : IObservableCollection<Student>, IList
    {
        /// <summary>
        /// Holds only a reference to the project; every member walks its schools, years and classes
        /// again, so results always reflect the current tree and nothing is cached.
        /// </summary>
        private readonly Project _project;

        /// <summary>
        /// The project is stored as given; a null project makes every enumerating member throw on
        /// first use.
        /// </summary>
        public ProjectStudentsView(Project project)
        {
            _project = project;
        }

        #region methods

        public IEnumerator<Student> GetEnumerator()
        {
            // Order is school, then school year, then class, then student; the indexer and IndexOf
            // count positions in this same order.
            return _project.Schools.SelectMany(s => s.SchoolYears, (s, sy) => new { s, sy })
                .SelectMany(a => a.sy.Classes, (a, c) => new { a, c })
                .SelectMany(a => a.c.Students, (a, st) => st).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region IObservableCollection<Student> Members

        /// <summary>
        /// Backing delegate for CollectionChanged; it is raised only through
        /// ReportCollectionChanged, since this view never detects changes in the classes itself.
        /// </summary>
        event NotifyCollectionChangedEventHandler collectionChanged;

        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add
            {
                collectionChanged = (NotifyCollectionChangedEventHandler)Delegate.Combine(collectionChanged, value);
            }

            remove
            {
                collectionChanged = (NotifyCollectionChangedEventHandler)Delegate.Remove(collectionChanged, value);
            }
        }

        /// <summary>
        /// The generic IList and ICollection members forward to the non-generic ones, so both
        /// interfaces share one implementation of each rule.
        /// </summary>
        int IList<Student>.IndexOf(Student item)
        {
            return ((IList)this).IndexOf(item);
        }

        void IList<Student>.Insert(int index, Student item)
        {
            ((IList)this).Insert(index, item);
        }

        void IList<Student>.RemoveAt(int index)
        {
            ((IList)this).RemoveAt(index);
        }

        Student IList<Student>.this[int index]
        {
            get
            {
                // The cast always succeeds because the non-generic indexer only ever returns items
                // taken from class student lists.
                return (Student)((IList)this)[index];
            }
            set
            {
                ((IList)this)[index] = value;
            }
        }

        /// <summary>
        /// Writing members throw InvalidOperationException rather than NotSupportedException,
        /// despite what the documented contract names.
        /// </summary>
        void ICollection<Student>.Add(Student item)
        {
            throw new InvalidOperationException("Read-only");
        }

        void ICollection<Student>.Clear()
        {
            throw new InvalidOperationException("Read-only");
        }

        bool ICollection<Student>.Contains(Student item)
        {
            return ((IList)this).Contains(item);
        }

        void ICollection<Student>.CopyTo(Student[] array, int arrayIndex)
        {
            ((ICollection)this).CopyTo(array, arrayIndex);
        }

        bool ICollection<Student>.Remove(Student item)
        {
            throw new InvalidOperationException("Read-only");
        }

        int ICollection<Student>.Count
        {
            get { return ((ICollection)this).Count; }
        }

        bool ICollection<Student>.IsReadOnly
        {
            get { return true; }
        }

        /// <summary>
        /// Copies the elements of the <see cref="T:System.Collections.ICollection"/> to an <see cref="T:System.Array"/>, starting at a particular <see cref="T:System.Array"/> index.
        /// </summary>
        /// <param name="array">The one-dimensional <see cref="T:System.Array"/> that is the destination of the elements copied from <see cref="T:System.Collections.ICollection"/>. The <see cref="T:System.Array"/> must have zero-based indexing.</param><param name="index">The zero-based index in <paramref name="array"/> at which copying begins.</param><exception cref="T:System.ArgumentNullException"><paramref name="array"/> is null.</exception>
        /// <exception cref="T:System.ArgumentOutOfRangeException"><paramref name="index"/> is less than zero.</exception>
        void ICollection.CopyTo(Array array, int index)
        {
            // No range check on index or on the space left; a too-short array makes SetValue throw
            // part way, after some items are already copied.
            if (array == null)
                throw new ArgumentNullException("array");

            // Items are written in enumeration order, so array position matches the IndexOf
            // position offset by index.
            foreach (var item in this)
                array.SetValue(item, index++);
        }

        /// <summary>
        /// Gets the number of elements contained in the <see cref="T:System.Collections.ICollection"/>.
        /// </summary>
        /// <value></value>
        /// <returns>The number of elements contained in the <see cref="T:System.Collections.ICollection"/>.</returns>
        int ICollection.Count
        {
            get {
                // Sums class sizes without enumerating students; each call walks the whole tree,
                // so it costs time proportional to the number of classes.
                return _project.Schools.SelectMany(s => s.SchoolYears, (s, sy) => new { s, sy })
                    .SelectMany(a => a.sy.Classes, (a, c) => c.Students.Count).Sum();
            }
        }

        private readonly object _syncRoot = new object();

        /// <summary>
        /// Gets an object that can be used to synchronize access to the <see cref="T:System.Collections.ICollection"/>.
        /// </summary>
        /// <value></value>
        /// <returns>An object that can be used to synchronize access to the <see cref="T:System.Collections.ICollection"/>.</returns>
        object ICollection.SyncRoot
        {
            get { return _syncRoot; }
        }

        /// <summary>
        /// Gets a value indicating whether access to the <see cref="T:System.Collections.ICollection"/> is synchronized (thread safe).
        /// </summary>
        /// <value></value>
        /// <returns>true if access to the <see cref="T:System.Collections.ICollection"/> is synchronized (thread safe); otherwise, false.</returns>
        bool ICollection.IsSynchronized
        {
            get { return false; }
        }

        /// <summary>
        /// Adds an item to the <see cref="T:System.Collections.IList"/>.
        /// </summary>
        /// <returns>
        /// The position into which the new element was inserted.
        /// </returns>
        /// <param name="value">The object to add to the <see cref="T:System.Collections.IList"/>.</param><exception cref="T:System.NotSupportedException">The <see cref="T:System.Collections.IList"/> is read-only.-or- The <see cref="T:System.Collections.IList"/> has a fixed size. </exception>
        int IList.Add(object value)
        {
            throw new InvalidOperationException("Read-only");
        }

        /// <summary>
        /// Determines whether the <see cref="T:System.Collections.IList"/> contains a specific value.
        /// </summary>
        /// <returns>
        /// true if the <see cref="T:System.Object"/> is found in the <see cref="T:System.Collections.IList"/>; otherwise, false.
        /// </returns>
        /// <param name="value">The object to locate in the <see cref="T:System.Collections.IList"/>.</param>
        bool IList.Contains(object value)
        {
            // Anything that is not a Student, null included, is reported as absent without
            // searching.
            Student student = value as Student;

            if (student != null)
            {
                // Contains on each class list uses that list's own equality, while IndexOf below
                // uses reference identity, so the two can disagree for equal but distinct objects.
                return _project.Schools.SelectMany(s => s.SchoolYears, (s, sy) => new { s, sy })
                    .SelectMany(a => a.sy.Classes, (a, c) => c.Students.Contains(student)).Any(found => found);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Removes all items from the <see cref="T:System.Collections.IList"/>.
        /// </summary>
        /// <exception cref="T:System.NotSupportedException">The <see cref="T:System.Collections.IList"/> is read-only. </exception>
        void IList.Clear()
        {
            throw new InvalidOperationException("Read-only");
        }

        /// <summary>
        /// Determines the index of a specific item in the <see cref="T:System.Collections.IList"/>.
        /// </summary>
        /// <returns>
        /// The index of <paramref name="value"/> if found in the list; otherwise, -1.
        /// </returns>
        /// <param name="value">The object to locate in the <see cref="T:System.Collections.IList"/>.</param>
        int IList.IndexOf(object value)
        {
            // Running position across all classes, for example 3 in the first class and 2 in the
            // second gives the second class's first student index 3.
            int i = 0;

            foreach (var item in _project.Schools.SelectMany(y => y.SchoolYears.SelectMany(c => c.Classes.SelectMany(cl => cl.Students))))
            {
                // Reference identity only; an equal but different Student object yields -1.
                if (object.ReferenceEquals(value, item))
                    return i;

                i++;
            }

            return -1;
        }

        /// <summary>
        /// Inserts an item to the <see cref="T:System.Collections.IList"/> at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which <paramref name="value"/> should be inserted.</param><param name="value">The object to insert into the <see cref="T:System.Collections.IList"/>.</param><exception cref="T:System.ArgumentOutOfRangeException"><paramref name="index"/> is not a valid index in the <see cref="T:System.Collections.IList"/>.</exception><exception cref="T:System.NotSupportedException">The <see cref="T:System.Collections.IList"/> is read-only.-or- The <see cref="T:System.Collections.IList"/> has a fixed size. </exception><exception cref="T:System.NullReferenceException"><paramref name="value"/> is null reference in the <see cref="T:System.Collections.IList"/>.</exception>
        void IList.Insert(int index, object value)
        {
            throw new InvalidOperationException("Read-only");
        }

        /// <summary>
        /// Removes the first occurrence of a specific object from the <see cref="T:System.Collections.IList"/>.
        /// </summary>
        /// <param name="value">The object to remove from the <see cref="T:System.Collections.IList"/>.</param><exception cref="T:System.ArgumentException">The type of <paramref name="value"/> is not one of the supported types for this collection.</exception>
        /// <exception cref="T:System.NotSupportedException">The <see cref="T:System.Collections.IList"/> is read-only.-or- The <see cref="T:System.Collections.IList"/> has a fixed size. </exception>
        void IList.Remove(object value)
        {
            throw new InvalidOperationException("Read-only");
        }

        /// <summary>
        /// Removes the <see cref="T:System.Collections.IList"/> item at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the item to remove.</param><exception cref="T:System.ArgumentOutOfRangeException">For <paramref name="index"/>, its range check does not pass.</exception>
        /// <exception cref="T:System.NotSupportedException">The <see cref="T:System.Collections.IList"/> is read-only.-or- The <see cref="T:System.Collections.IList"/> has a fixed size. </exception>
        void IList.RemoveAt(int index)
        {
            throw new InvalidOperationException("Read-only");
        }

        /// <summary>
        /// Gets or sets the <see cref="T:System.Object"/> at the specified index.
        /// </summary>
        /// <value></value>
        object IList.this[int index]
        {
            get
            {
                // Subtracts each class size until the index falls inside one class; with sizes 3
                // and 4, index 5 becomes 2 in the second class.
                foreach (Class c in _project.Schools.SelectMany(y => y.SchoolYears).SelectMany(c => c.Classes))
                {
                    if (index < c.Students.Count)
                        return c.Students[index];
                    else
                        index -= c.Students.Count;
                }

                // Reached for an index at or past Count; a negative index is passed straight to
                // the first class's list.
                throw new IndexOutOfRangeException();
            }
            set
            {
                throw new InvalidOperationException("Read-only");
            }
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="T:System.Collections.IList"/> is read-only.
        /// </summary>
        /// <value></value>
        /// <returns>true if the <see cref="T:System.Collections.IList"/> is read-only; otherwise, false.</returns>
        bool IList.IsReadOnly
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="T:System.Collections.IList"/> has a fixed size.
        /// </summary>
        /// <value></value>
        /// <returns>true if the <see cref="T:System.Collections.IList"/> has a fixed size; otherwise, false.</returns>
        bool IList.IsFixedSize
        {
            // Reports a variable size because the underlying classes can still grow or shrink even
            // though this view cannot change them.
            get {return false;}
        }

        /// <summary>
        /// Lets the owner forward changes made to the class lists; sender and args are passed
        /// through unchanged to subscribers.
        /// </summary>
        public void ReportCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            if (collectionChanged != null)
                collectionChanged(sender, args);
        }

        #endregion
    }
}
