using System;
using System.Collections.Generic;
using System.Linq;
using LORVAVEX.Common.Properties;

namespace LORVAVEX.Common.StudentGroupingControl.Filters
{
	/// <summary>
	/// Specifies what comparisons can be made when grouping on a specific value.
	/// </summary>
	public static class Operation
	{
		#region Equatable operations
		
		/// <summary>
		/// Belongs to groups assigned values 'less than' the provided value.
		/// </summary>
		public static readonly string LessThan = Resources.LessThan;

		/// <summary>
		/// Belong to groups assigned values 'more than' the provided value.
		/// </summary>
		public static readonly string MoreThan = Resources.MoreThan;

		/// <summary>
		/// Belong to groups assigned a value equal to the provided value.
		/// </summary>
		public static readonly string EqualsTo = Resources.EqualsTo;

		/// <summary>
		/// Belong to groups assigned values 'not equals to' the provided value.
		/// </summary>
		public static readonly string NotEqualsTo = Resources.NotEqualsTo;

		/// <summary>
		/// Belong to groups assigned values 'less than or equals to' the provided value.
		/// </summary>
		public static readonly string LessOrEqualTo = Resources.LessOrEqualTo;

		/// <summary>
		/// Belong to groups assigned values more than or equals to the provided value.
		/// </summary>
		public static readonly string MoreOrEqualTo = Resources.MoreOrEqualTo;

		#endregion

		#region Set operations

		/// <summary>
		/// Belong to groups assigned values that are contained in the provided values.
		/// </summary>
		public static readonly string Contains = Resources.Contains;

		/// <summary>
		/// Belong to groups assigned values that are not contained in the provided values.
		/// </summary>
		public static readonly string DoesntContain = Resources.DoesNotContain;

		#endregion

		/// <summary>
		/// A complete list of every operation.
		/// </summary>
		public static readonly List<string> AllOperations = new List<string>() { LessThan, MoreThan, EqualsTo, NotEqualsTo, Contains, DoesntContain };

		/// <summary>
		/// Operators that are valid on strings.
		/// </summary>
		public static readonly List<string> StringOperations = new List<string>() { EqualsTo, NotEqualsTo, Contains, DoesntContain };

		/// <summary>
		/// Operators that are valid on numbers.
		/// </summary>
		public static readonly List<string> NumericOperations = new List<string>() { EqualsTo, NotEqualsTo, MoreThan, LessThan };

		/// <summary>
		/// Operators that are valid on any comparable field.
		/// </summary>
		public static readonly List<string> EqualityOperations = new List<string>() { EqualsTo, NotEqualsTo };

		/// <summary>
		/// Maps operation strings to predicates.
		/// </summary>
		public static readonly Dictionary<string, Predicate<int>> ComparisonOperations = new Dictionary<string, Predicate<int>>();
		/// <summary>
		/// Maps each set operation to whether a value must be present in the provided values.
		/// </summary>
		public static readonly Dictionary<string, bool> SetOperations = new Dictionary<string, bool>();

		/// <summary>
		/// A list of all types that can compared by Operations.
		/// </summary>
		public static readonly Type[] NumericTypes = new[] { typeof(int), typeof(long), typeof(double), typeof(decimal) };

		/// <summary>
		/// Comparison predicates take the sign of a CompareTo-style result: negative means the
		/// value is less than the provided value, zero equal, positive greater. For example,
		/// comparing 3 with 5 gives a negative number, so LessThan holds.
		/// </summary>
		static Operation()
		{
			// Equals
			ComparisonOperations.Add(LessThan, x => x < 0);
			// Keys are localized resource strings, so two resources sharing the same text would
			// make Add throw here during static initialization.
			ComparisonOperations.Add(MoreThan, x => x > 0);
			ComparisonOperations.Add(EqualsTo, x => x == 0);
			ComparisonOperations.Add(NotEqualsTo, x => x != 0);
			ComparisonOperations.Add(LessOrEqualTo, x => x <= 0);
			ComparisonOperations.Add(MoreOrEqualTo, x => x >= 0);

			// Conatins
			SetOperations.Add(Contains, true);
			SetOperations.Add(DoesntContain, false);
		}

		/// <summary>
		/// Given a type will figure out which operators to use.
		/// </summary>
		public static IEnumerable<string> GetOperationsForType(Type type)
		{
			// Only exact matches against NumericTypes count; other numeric types such as float or
			// short fall through to EqualityOperations.
			if (NumericTypes.Contains(type))
			{
				return NumericOperations;
			}
			if (typeof(string) == type)
			{
				return StringOperations;
			}
			return EqualityOperations;
		}
	}
}
