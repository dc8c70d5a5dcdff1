/*
 * Presents every student of a school as one read-only list, flattened in school-year order, then
 * class order, then each class's own student order. Nothing is cached: every count, lookup, index
 * and enumeration walks the live years and classes again, so results follow later changes to them.
 * Generic list members forward to the non-generic IList and ICollection members, and every mutator
 * throws InvalidOperationException. CollectionChanged fires only when a caller passes an event
 * through ReportCollectionChanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using LORVAVEX.Core.Utils;

namespace LORVAVEX.Core.Models
{
    public class SchoolStudentsView : IObservableCollection<Student>, IList
    {
        private readonly School _school;
        private readonly object _syncRoot = new object();

        public SchoolStudentsView(School school)
        {
            _school = school;
        }

        #region IList<Student> implementation
        /// <summary>
        /// Generic lookups delegate to the non-generic implementations below, so the search logic
        /// exists in one place.
        /// </summary>
        int IList<Student>.IndexOf(Student item)
        {
            return ((IList)this).IndexOf(item);
        }

        /// <summary>
        /// Forwards to IList.Insert, which throws, so the view stays read-only through either
        /// interface.
        /// </summary>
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
            // The cast holds because the IList indexer only returns items taken from class student
            // lists.
            get { return (Student)((IList)this)[index]; }
            set { ((IList)this)[index] = value; }
        }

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
        /// Deferred query whose year, class, student order is the same order that IndexOf and the
        /// indexer count positions in.
        /// </summary>
        public IEnumerator<Student> GetEnumerator()
        {
            return (from y in _school.SchoolYears
                    from c in y.Classes
                    from s in c.Students
                    select s).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<Student>)this).GetEnumerator();
        }
        #endregion

        #region IObservableCollection<Student> & IList implementation
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// The view raises its event only here, forwarding the given sender and args unchanged.
        /// </summary>
        public void ReportCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            // Copying the delegate first keeps a handler removed after the null check from leaving
            // a null to invoke.
            var evt = CollectionChanged;
            if (evt != null)
            {
                evt(sender, args);
            }
        }

        int IList.Add(object value)
        {
            throw new InvalidOperationException("Read-only");
        }

        bool IList.Contains(object value)
        {
            // Null and non-Student values give false without touching the school.
            var item = value as Student;
            if (item != null)
            {
                // Any stops at the first class whose list contains the student.
                return (from y in _school.SchoolYears
                        from c in y.Classes
                        select c.Students.Contains(item)).Any(found => found);
            }

            return false;
        }

        void IList.Clear()
        {
            throw new InvalidOperationException("Read-only");
        }

        /// <summary>
        /// Matches by reference, not Equals; if the first class has 3 students, the third student
        /// of the second class is found at 5.
        /// </summary>
        int IList.IndexOf(object value)
        {
            var index = 0;
            foreach (var student in _school.SchoolYears.SelectMany(y => y.Classes.SelectMany(c => c.Students)))
            {
                if (ReferenceEquals(value, student))
                {
                    return index;
                }
                ++index;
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
            // Subtracts each class size until the index fits; with classes of 3 and 4 students,
            // index 5 becomes 2 and returns the second class's third student, while 7 or more
            // falls through.
            get
            {
                foreach (var clazz in _school.SchoolYears.SelectMany(y => y.Classes))
                {
                    if (index < clazz.Students.Count)
                    {
                        return clazz.Students[index];
                    }
                    else
                    {
                        index -= clazz.Students.Count;
                    }
                }
                throw new IndexOutOfRangeException();
            }
            set
            {
                throw new InvalidOperationException("Read-only");
            }
        }

        bool IList.IsReadOnly
        {
            get { return true; }
        }

        bool IList.IsFixedSize
        {
            // Not fixed size because the count follows the underlying classes, even though the
            // view rejects edits.
            get { return false; }
        }

        /// <summary>
        /// Writes students in enumeration order from index on, so the array needs room for Count
        /// items there or SetValue throws partway.
        /// </summary>
        void ICollection.CopyTo(Array array, int index)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }

            foreach (var student in this)
            {
                array.SetValue(student, index++);
            }
        }

        int ICollection.Count
        {
            get
            {
                // Recomputed on every call by summing all class sizes.
                return _school.SchoolYears.SelectMany(y => y.Classes).Sum(c => c.Students.Count);
            }
        }

        object ICollection.SyncRoot
        {
            // A private lock object is offered, but the view takes no lock itself, hence
            // IsSynchronized is false.
            get { return _syncRoot; }
        }

        bool ICollection.IsSynchronized
        {
            get { return false; }
        }
        #endregion
    }
}
