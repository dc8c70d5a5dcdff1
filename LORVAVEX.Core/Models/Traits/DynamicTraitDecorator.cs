/*
 * Wraps a static trait so it can also compute a value for each student. Name, ID, value type,
 * conversion, validation and formatting are forwarded unchanged to the wrapped trait, while values
 * come from a supplied evaluator delegate. If the wrapped trait is itself dynamic, its own value
 * wins and the evaluator is used only when that value is null.
 */
using System;

namespace LORVAVEX.Core.Models.Traits
{
	public class DynamicTraitDecorator : IStaticTrait, IDynamicTrait
	{
		public delegate object ValueEvaluator(Student student);

		readonly IStaticTrait _staticTrait;

		/// <summary>
		/// Both arguments are required; a null for either throws ArgumentNullException before any
		/// state is set.
		/// </summary>
		public DynamicTraitDecorator(IStaticTrait staticTrait, ValueEvaluator evaluator)
		{
			if(staticTrait == null) 
			{
				throw new ArgumentNullException("staticTrait");
			}
			if(evaluator == null) 
			{
				throw new ArgumentNullException("evaluator");
			}

			_staticTrait = staticTrait;
			Evaluator = evaluator;
		}

		public ValueEvaluator Evaluator { get; private set; }

		/// <summary>
		/// Example: a wrapped dynamic trait returning null for a student falls through to
		/// Evaluator, while a non-null result from it is returned without calling Evaluator.
		/// </summary>
		public object GetValue(Student student)
		{
			var dyn = _staticTrait as IDynamicTrait;
			return dyn != null
				? dyn.GetValue(student) ?? Evaluator(student)
				: Evaluator(student);
		}

		/// <summary>
		/// A stored trait with the same ID short-circuits the check, so GetValue and the evaluator
		/// only run when the student has no such trait.
		/// </summary>
		public bool HasValueFor(Student student)
		{
			return student.HasTrait(_staticTrait.ID) || GetValue(student) != null;
		}

		#region ITrait implementation

		public string Name
		{
			get { return _staticTrait.Name; }
		}

		public string ID
		{
			get { return _staticTrait.ID; }
		}



		public bool UseInDescriptiveStatistics
		{
			get { return _staticTrait.UseInDescriptiveStatistics; }
		}

		public Type ValueType
		{
			get { return _staticTrait.ValueType; }
		}

		public object Convert(string value, Student context)
		{
			return _staticTrait.Convert(value, context);
		}

		public bool IsValid(string s, Student context)
		{
            return _staticTrait.IsValid(s, context);
		}

		public string Format(object value)
		{
			return _staticTrait.Format(value);
		}
		#endregion
	}
}
