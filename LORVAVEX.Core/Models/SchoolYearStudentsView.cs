/*
 * Presents all students of all classes in a school year as one flat, read-only list, computed on
 * demand from the year's classes rather than copied. Enumeration, counting, lookup and indexing
 * each walk the classes in order, so a student's position is class order first, then order within
 * the class. Every mutator throws InvalidOperationException, and the generic IList and ICollection
 * members forward to the non-generic ones. The view subscribes to nothing itself; listeners hear
 * of changes only when a caller passes them to ReportCollectionChanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Services;
using LORVAVEX.Core.Utils;

namespace LORVAVEX.Core.Models
{
    public class SchoolYearStudentsView:IObservableCollection<Student>, IList
    {
        /// <summary>
        /// The only data source; every member reads the year's current classes, so results reflect
        /// changes made after construction.
        /// </summary>
        private readonly SchoolYear _schoolYear;

        private readonly object _syncRoot = new object();

        public SchoolYearStudentsView(SchoolYear schoolYear)
        {
            _schoolYear = schoolYear;
        }

        public IEnumerator<Student> GetEnumerator()
        {
            return _schoolYear.Classes.SelectMany(c => c.Students).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {

            return GetEnumerator();

        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// Forwards the caller's sender and args unchanged, so whoever watches the classes must
        /// build correct args, including indexes in this flat ordering.
        /// </summary>
        public void ReportCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            if (CollectionChanged != null)
            {
                CollectionChanged(sender, args);
            }
        }

        int IList.Add(object value)
        {
            throw new InvalidOperationException("Read-only");
        }

        bool IList.Contains(object value)
        {
            var student = value as Student;
            // Membership uses each class list's own Contains, while IndexOf below matches by
            // reference only.
            return student != null && _schoolYear.Classes.Any(c => c.Students.Contains(student));
        }

        void IList.Clear()
        {
            throw new InvalidOperationException("Read-only");
        }

        int IList.IndexOf(object value)
        {
            // Counts positions across the flattened sequence; a value not found, or not a Student,
            // yields -1.
            int index = 0;
            foreach (var student in _schoolYear.Classes.SelectMany(c => c.Students))
            {
                if (ReferenceEquals(value, student))
                    return index;

                index++;
            }
            return -1;
        }

        void IList.Insert(int index, object value)
        {
            throw new InvalidOperationException("Read-only");
        }

        void IList.Remove(object value)
        {
            throw new InvalidOperationException("Read-only");
        }

        void IList.RemoveAt(int index)
        {
            throw new InvalidOperationException("Read-only");
        }

        object IList.this[int index]
        {
            get
            {
                // Skips whole classes by subtracting their sizes: with classes of 3 and 2
                // students, index 4 passes the first class (4 is not below 3), becomes 1, and
                // returns the second class's student at 1.
                foreach (var c in _schoolYear.Classes)
                {
                    if (index < c.Students.Count)
                        return c.Students[index];

                    index -= c.Students.Count;
                }
                // Reached when the index is at least the total student count.
                throw new IndexOutOfRangeException();
            }
            set { throw new InvalidOperationException("Read-only"); }

        }

        bool IList.IsReadOnly
        {
            get { return true; }
        }

        bool IList.IsFixedSize
        {
            // Reports not fixed-size even though read-only, because the count follows the
            // underlying classes.
            get { return false; }
        }

        void ICollection.CopyTo(Array array, int index)
        {
            if (array == null)
                throw new ArgumentNullException("array");

            // Writes in the same flattened order as enumeration, starting at the given array
            // index.
            foreach (var i in this)
                array.SetValue(i, index++);
        }

        int ICollection.Count
        {
            // Summed fresh on each call, so classes of 3 and 2 give 5, and a year with no classes
            // gives 0.
            get { return _schoolYear.Classes.Select(c => c.Students.Count).Sum(); }
        }

        object ICollection.SyncRoot
        {
            get { return _syncRoot; }
        }

        bool ICollection.IsSynchronized
        {
            get { return false; }
        }

        #region IList<T> Members

        int IList<Student>.IndexOf(Student item)
        {
            // Forwards through the non-generic interface, so both use the same reference-based
            // search.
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
            // The non-generic indexer returns object, hence the cast; the setter forwards to a
            // setter that always throws.
            get { return (Student)((IList)this)[index]; }
            set { ((IList)this)[index] = value; }
        }

        #endregion

        #region ICollection<T> Members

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

        #endregion
    }
}
