using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using System.Windows;

namespace LORVAVEX.Core.Models.Traits {
	/// <summary>
	/// Representation of a trait, which is a characteristic for a student.
	/// </summary>
	[DataContract]
	[KnownType(typeof(IntTrait))]
	[KnownType(typeof(DoubleTrait))]
	[KnownType(typeof(YesNoTrait))]
	[KnownType(typeof(TextTrait))]
	public class StaticTrait : IStaticTrait
	{
		#region Delegates

		/// <summary>
		/// The type of the Parse function.
		/// </summary>
		/// <param name="input"></param>
		/// <param name="output"></param>
		/// <param name="context"></param>
		/// <returns>True if the parsing was successful; false otherwise.</returns>
		public delegate bool ParseHandler(string input, out object output, Student context);

		#endregion

		#region Properties

		/// <summary>
		/// A delegate used to try to parse the given input and return a "clean" output
		/// </summary>
		/// Example, given the string "50%" as input, you might want to return only 
		/// the number 50 as the input; the Format property take caras of this inverse 
		/// parsing.
		public ParseHandler Parser { get; set; }

		/// <summary>
		/// A delegate defining how to convert an instance of ValueType to a string.
		/// </summary>
		public Func<object, string> StringConverter { get; set; }

		/// <summary>
		/// A type specifying the type of value that the trait is meant to hold.
		/// </summary>
		public virtual Type ValueType { get; set; }

		/// <summary>
		/// Gets or sets the (user-defined) name of the trait.
		/// </summary>
		[DataMember]
		public virtual string Name { get; set; }

		/// <summary>
		/// Gets or sets the (unique) string ("slug") ID for this particular trait.
		/// Good IDs are lowercase strings, underscore-separated, and like this:
		/// "handed_ness", "class_uniform" or "body_height_cm". They're unique and
		/// consistent.
		/// </summary>
		[DataMember, Localizable(false)]
		public virtual string ID { get; set; }

		/// <summary>
		/// Determines whether the trait can take part in descriptive statistics (i.e., average etc.)
		/// </summary>
		[DataMember]
		public bool UseInDescriptiveStatistics { get; set; }

		#endregion

		/// <summary>
		/// Formats a trait into a human-readable string. This is a convenience function that uses the 
		/// <seealso cref="StringConverter" />.
		/// </summary>
		/// <param name="value">The value expression to be formatted.</param>
		/// <returns></returns>
		public string Format(object value)
		{
			// A null value formats as an empty string, never through the converter.
			if (value == null)
				return "";
			// Without a converter the value's own ToString is used.
			if (this.StringConverter == null)
				return value.ToString();

			return this.StringConverter(value);
		}

		/// <summary>
		/// Converts a string to its desired object output value.
		/// </summary>
		/// <remarks>
		/// Convenience method that uses the <seealso cref="Parser" /> to convert a string into an object.
		/// </remarks>
		/// <param name="value">The string to convert. Usually, a "dirty" output from a textbox.</param>
		/// <param name="context">The student that context is relevant to.</param>
		/// <returns></returns>
		public object Convert(string value, Student context)
		{
			// A missing Parser counts as a failed parse, so Convert throws FormatException
			// carrying the rejected input.
			object result;
			if (this.Parser == null || !this.Parser(value, out result, context))
				throw new FormatException(value);

			return result;
		}

		/// <summary>
		/// Determines if a string is a valid output string for this trait.
		/// </summary>
		/// <param name="s">A string.</param>
		/// <param name="context">The student that context is relevant to.</param>
		/// <returns></returns>
		public bool IsValid(string s, Student context)
		{
			object _;
			// Valid means the Parser accepts the string; the parsed value is discarded.
			return this.Parser != null && this.Parser(s, out _, context);
		}

		public override string ToString()
		{
			return string.Format("{2}: {0} (\"{1}\")", this.ID, this.Name, this.GetType().Name);
		}
		#region Static methods

		/// <summary>
		/// Factory function for trait that will parse integer expressions.
		/// </summary>
		/// <param name="id"></param>
		/// <param name="name"></param>
		/// <param name="min">Ignored if null.</param>
		/// <param name="max">Ignored if null.</param>
		/// <param name="canUseDescriptive">Determines if the trait can take part in descriptive statistics</param>
		/// <returns></returns>
		public static IStaticTrait CreateIntTrait(string id, string name, int? min, int? max, bool canUseDescriptive = false)
		{
			return new IntTrait(id, name, min, max, canUseDescriptive);
		}

		/// <summary>
		/// Factory function for trait that will parse percentages in numbers between 0 and 100.
		/// The ToString and Parser implementations take care of "%"-suffixes.
		/// </summary>
		/// <param name="id"></param>
		/// <param name="name"></param>
		/// <param name="canUseDescriptive">Determines if the trait can take part in descriptive statistics</param>
		/// <returns></returns>
		public static IStaticTrait CreatePercentageTrait(string id, string name, bool canUseDescriptive = false)
		{
			return new StaticTrait
			{
				ID = id,
				Name = name,
				ValueType = typeof(decimal),
				UseInDescriptiveStatistics = canUseDescriptive,
				Parser = delegate(string input, out object output, Student context)
				{
					// A trailing "%" is stripped and the number is divided by coeff, which stays
					// 1, so "50%" and "50" both give 50.
					decimal coeff = 1;
					if (input.EndsWith("%"))
					{
						input = input.Substring(0, input.Length - 1);
						coeff = 1;
					}
					decimal percentage;
					// Parsed with the invariant culture, like the decimal and double traits.
					var result = decimal.TryParse(input, NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign | NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite, CultureInfo.InvariantCulture, out percentage);
					percentage /= coeff;
					// Always set output
					output = percentage;
					// Accepted range is 0 to 100 inclusive; output is set even when this returns
					// false.
					return result && percentage >= 0 && percentage <= 100;
				},
				StringConverter = (o => System.Convert.ToDecimal(o).ToString("G29") + "%")
			};
		}

		/// <summary>
		/// Factory function for trait that will parse decimal values between the two bounds.
		/// </summary>
		/// <param name="min">Lower bound. Ignored if null.</param>
		/// <param name="max">Upper bound. Ignored if null.</param>
		/// <param name="id">The id of the trait.</param>
		/// <param name="name">The human-readable name of the trait.</param>
		/// <param name="canUseDescriptive">Determines if the trait can take part in descriptive statistics</param>
		/// <returns></returns>
		public static IStaticTrait CreateDecimalTrait(string id, string name, decimal? min, decimal? max, bool canUseDescriptive = false)
		{
			return new StaticTrait
			{
				ID = id,
				Name = name,
				ValueType = typeof (decimal),
				UseInDescriptiveStatistics = canUseDescriptive,
				Parser = delegate(string input, out object output, Student context)
				{
					// Only sign, decimal point and surrounding whitespace are allowed, so "1,000"
					// or "1e3" are rejected.
					var result = decimal.TryParse(
						input,
						NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign | NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite,
						CultureInfo.InvariantCulture,
						out var parsed);

					// Output is assigned before the checks because an out parameter must be set on
					// every return path.
					output = parsed;
					if (!result)
						return false;

					// A null bound is skipped, so either end of the range can be left open.
					if (min != null && parsed < min)
						return false;

					if (max != null && parsed > max)
						return false;

					return true;
				},
				StringConverter = o => ((decimal)o).ToString(CultureInfo.InvariantCulture)
			};
		}

		/// <summary>
		/// Factory function for trait that will parse double expressions between the two bounds.
		/// </summary>
		/// <param name="id"></param>
		/// <param name="name"></param>
		/// <param name="min"></param>
		/// <param name="max"></param>
		/// <param name="canUseDescriptive">Determines if the trait can take part in descriptive statistics</param>
		/// <returns></returns>
		public static IStaticTrait CreateDoubleTrait(string id, string name, double? min, double? max, bool canUseDescriptive = false)
		{
			return new StaticTrait
			{
				ID = id,
				Name = name,
				ValueType = typeof(double),
				UseInDescriptiveStatistics = canUseDescriptive,
				Parser = delegate(string input, out object output, Student context)
				{
					// Same rules as the decimal parser; the StringConverter formats with the same
					// invariant culture.
					var result = double.TryParse(
						input,
						NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign | NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite,
						CultureInfo.InvariantCulture,
						out var parsed);

					output = parsed;
					if (result == false)
						return false;

					if (min != null && parsed < min)
						return false;

					if (max != null && parsed > max)
						return false;

					return true;
				},
				StringConverter = o => ((double)o).ToString(CultureInfo.InvariantCulture)
			};
		}

		/// <summary>
		/// Factory function for text trait
		/// </summary>
		/// <param name="id"></param>
		/// <param name="name"></param>
		/// <returns></returns>
		public static IStaticTrait CreateTextTrait(string id, string name)
		{
			return new TextTrait(id, name);
		}

		/// <summary>
		/// Factory function for TraitS that hold booleans (ie. Yes or No), which are parsed from the input string.
		/// </summary>
		/// <param name="id"></param>
		/// <param name="name"></param>
		/// <param name="yes">The string shown for "true".</param>
		/// <param name="no">The string shown for "false".</param>
		/// <returns></returns>
		public static StaticTrait CreateYesNoTrait([Localizable(false)] string id, string name, string yes, string no)
		{
			return new StaticTrait
			{
				ID = id,
				Name = name,
				ValueType = typeof(bool),
				Parser = delegate(string input, out object output, Student context)
				{
					output = null;

					var noStrings = new[] { "0", "nie", "false", "n", "no" };
					var yesStrings = new[] { "1", "tak", "true", "t", "y", "yes" };

					if (noStrings.Any(t => t.Equals(input, StringComparison.InvariantCultureIgnoreCase)))
						output = false;

					if (yesStrings.Any(t => t.Equals(input, StringComparison.InvariantCultureIgnoreCase)))
						output = true;

					// Any input matching neither list leaves output null and fails the parse.
					return output != null;
				},
				StringConverter = value =>
				{
					// Non-bool values, including null, format as an empty string.
					if (value is bool)
						return (bool)value ? yes : no;
					return "";
				}
			};
		}

		#endregion
		/// <summary>
		/// Builds a user trait ID, e.g. " Body Height " becomes "user.body_height"; dots and the
		/// underscores that replace spaces are kept.
		/// </summary>
		public static string GetUserTraitID(string traitName)
		{
			traitName = traitName.Trim().ToLower();
			traitName = traitName.Replace(' ', '_');
			// Everything outside lowercase letters, digits, dots and underscores is removed.
			traitName = Regex.Replace(traitName, "[^a-z0-9\\._]", ""); // Regex to remove characters that aren't valid in ID
			return "user." + traitName;
		}
		#region Equality

		/// <summary>
		/// Equal if and only if they have the same ID.
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public override bool Equals(object obj)
		{
			// Equality depends on ID alone, so traits of different classes with the same ID are
			// equal.
			return obj is ITrait && object.Equals(((ITrait)obj).ID, this.ID);
		}

		/// <summary>
		/// The hash code is based on the ID.
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode()
		{
			// Throws NullReferenceException when ID is null.
			return ID.GetHashCode();
		}

		#endregion Equality

		/// <summary>
		/// A specialized version of <see cref="StaticTrait" /> that handles integer ranges.
		/// </summary>
		[DataContract]
		public sealed class IntTrait : StaticTrait
		{
			/// <summary>
			/// The minimum allowed value (inclusive) for the trait
			/// </summary>
			[DataMember]
			public readonly int? Min;

			/// <summary>
			/// The maximum allowed value (inclusive) for the trait
			/// </summary>
			[DataMember]
			public readonly int? Max;

			/// <summary>
			/// Delegates are not data members, so Init must run here and again after
			/// deserialization.
			/// </summary>
			public IntTrait(string id, string name, int? min, int? max, bool canUseDescriptive = false)
			{
				this.ID = id;
				this.Name = name;
				this.Min = min;
				this.Max = max;
				this.UseInDescriptiveStatistics = canUseDescriptive;
				this.Init();
			}

			/// <summary>
			/// Reinitializes delegates for serialization.
			/// </summary>
			/// <param name="sc"></param>
			[OnDeserialized]
			public void OnDeserialized(StreamingContext sc)
			{
				this.Init();
			}

			private void Init()
			{
				// Parser and ValueType are not serialized, so they are restored from code each
				// time.
				this.Parser = this.Parse;
				this.ValueType = typeof(int);
			}

			private bool Parse(string input, out object output, Student context)
			{
				int inputInt;
				// Parses with the current culture and default integer style.
				var result = int.TryParse(input, out inputInt);

				// The integer is always set on output.
				output = inputInt;

				// If this was a successful parse, and the range is non-existing or within bounds, return true.
				if (result && (this.Min == null || inputInt >= this.Min) && (this.Max == null || inputInt <= this.Max))
					return true;

				// Failure if no success in parsing or out of range.
				return false;
			}
		}

		/// <summary>
		/// A trait whose parser accepts any string, null included, and returns it unchanged.
		/// </summary>
		[DataContract]
		public sealed class TextTrait : StaticTrait
		{
			public TextTrait(string id, string name)
			{
				this.Name = name;
				this.ID = id;
				this.ValueType = typeof(string);
				this.Init();
			}

			private void Init()
			{
				this.ValueType = typeof(string);
				this.Parser = this.Parse;
			}

			/// <summary>
			/// Any text is a valid text expression.
			/// </summary>
			/// <param name="input"></param>
			/// <param name="context"></param>
			/// <param name="output"></param>
			/// <returns></returns>
			private bool Parse(string input, out object output, Student context)
			{
				output = input;
				return true;
			}

			[OnDeserialized]
			private void OnDeserialized(StreamingContext sc)
			{
				this.Init();
			}

		}

		/// <summary>
		/// Represents a yes/no trait.
		/// </summary>
		[DataContract]
		public sealed class YesNoTrait : StaticTrait
		{
			/// <summary>
			/// Display strings come from resources once per process, so Yes and No follow the
			/// culture active at type initialization.
			/// </summary>
			static readonly string Yes = LORVAVEX.Core.Properties.Resources.Yes;
			static readonly string No = LORVAVEX.Core.Properties.Resources.No;

			public YesNoTrait(string id, string name)
			{
				ID = id;
				Name = name;
				this.Init();
			}

			[OnDeserialized]
			private void OnDeserialized(StreamingContext sc)
			{
				this.Init();
			}

			private void Init()
			{
				this.ValueType = typeof(bool);
				this.Parser = this.Parse;
				this.StringConverter = value =>
				{
					if (value is bool)
						return (bool)value ? YesNoTrait.Yes : YesNoTrait.No;
					return "";
				};
			}

			/// <summary>
			/// Same vocabulary as CreateYesNoTrait: strings in noStrings map to false, strings in
			/// yesStrings map to true.
			/// </summary>
			private bool Parse(string input, out object output, Student context)
			{
				output = null;

				var noStrings = new[] { "0", "nie", "false", "n", "no" };
				var yesStrings = new[] { "1", "tak", "true", "t", "y", "yes" };

				if (noStrings.Any(t => t.Equals(input, StringComparison.InvariantCultureIgnoreCase)))
					output = false;

				if (yesStrings.Any(t => t.Equals(input, StringComparison.InvariantCultureIgnoreCase)))
					output = true;

				return output != null;
			}
		}

		/// <summary>
		/// Represents a double-precision floating point number trait
		/// </summary>
		[DataContract]
		public sealed class DoubleTrait : StaticTrait
		{
			/// <summary>
			/// DoubleTrait always takes part in descriptive statistics and has no range bounds.
			/// </summary>
			public DoubleTrait(string id, string name)
			{
				this.ID = id;
				this.Name = name;
				this.ValueType = typeof(double);
				UseInDescriptiveStatistics = true;
				this.Init();
			}

			[OnDeserialized]
			private void OnDeserialized(StreamingContext sc)
			{
				this.Init();
			}

			private void Init()
			{
				this.ValueType = typeof(double);
				this.Parser = this.Parse;
			}

			private bool Parse(string input, out object output, Student context)
			{
				double inputDbl;
				var result = double.TryParse(
					input,
					NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign | NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite,
					CultureInfo.InvariantCulture,
					out inputDbl);

				output = inputDbl;
				// Any invariant-culture number is accepted; there is no range check.
				return result;
			}
		}

	}

	/// <summary>
	/// This holds a value expression whose value is computed only when the expression demands it.
	/// </summary>
	public class SimpleDynamicTrait : IDynamicTrait
	{
		/// <summary>
		/// Computes a trait value for a student on demand.
		/// </summary>
		public delegate object ValueDelegate(Student student);

		public ValueDelegate Expression { get; set; }

		#region ITrait

		public string Name { get; set; }
		public string ID { get; set; }
		public bool UseInDescriptiveStatistics { get; set; }
		public Type ValueType { get; set; }

		#endregion ITrait

		public object GetValue(Student student)
		{
			// With no Expression every student has a null value.
			if (Expression != null)
				return Expression(student);

			return null;
		}

		public bool HasValueFor(Student student)
		{
			// Evaluates Expression each call, so a caller using HasValueFor then GetValue runs it
			// twice.
			return Expression != null && Expression(student) != null;
		}
	}
}
