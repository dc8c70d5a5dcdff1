/*
 * Compares, equates and hashes objects by a key taken from each through a delegate, for both the
 * generic and non-generic comparer interfaces. The non-generic members cast their arguments and
 * delegate to the generic ones.
 */
using System;
using System.Collections.Generic;

namespace LORVAVEX.Core.Utils
{
	public class FunctionalComparer<TObj, TKey> :
		IComparer<TObj>, System.Collections.IComparer,
		IEqualityComparer<TObj>, System.Collections.IEqualityComparer
		where TKey : IEquatable<TKey>, IComparable<TKey>
	{
		private readonly Func<TObj, TKey> _keyfunc;

		public FunctionalComparer(Func<TObj, TKey> keyfunc)
		{
			_keyfunc = keyfunc;
		}

		#region IComparer Members

		/// <summary>
		/// The key function runs for both arguments on every call; with a length key, "ab" and "cd"
		/// compare as 0 and count as equal.
		/// </summary>
		public int Compare(TObj x, TObj y)
		{
			return (_keyfunc(x)).CompareTo(_keyfunc(y));
		}

		public bool Equals(TObj x, TObj y)
		{
			return _keyfunc(x).Equals(_keyfunc(y));
		}

		public int GetHashCode(TObj obj)
		{
			return _keyfunc(obj).GetHashCode();
		}

		#endregion

		/// <summary>
		/// Arguments not of type TObj throw InvalidCastException here.
		/// </summary>
		int System.Collections.IComparer.Compare(object x, object y)
		{
			return Compare((TObj)x, (TObj)y);
		}

		bool System.Collections.IEqualityComparer.Equals(object x, object y)
		{
			return Equals((TObj)x, (TObj)y);
		}

		int System.Collections.IEqualityComparer.GetHashCode(object obj)
		{
			return GetHashCode((TObj)obj);
		}
	}
}
