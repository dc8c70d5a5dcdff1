/*
 * Defines an integer trait whose parser accepts input only if it parses as an int and lies between
 * 0 and a maximum computed from the student context. When that maximum is null, there is no upper
 * limit.
 */
using System;

namespace LORVAVEX.Core.Models.Traits {
	public class VariableMaxIntTrait : StaticTrait {
		public VariableMaxIntTrait(string id, string name, bool canUseDescriptive, Func<Student, int?> maxExpression) {
			Initialize(id, name, canUseDescriptive, maxExpression);
		}

		private void Initialize(string id, string name, bool canUseDescriptive, Func<Student, int?> maxExpression) {
			int min = 0;
			ID = id;
			Name = name;
			ValueType = typeof(int);
			UseInDescriptiveStatistics = canUseDescriptive;
			Parser = delegate(string input, out object output, Student context) {
				int i;
				bool success = int.TryParse(input, out i);
				output = i;
				int? max = maxExpression(context);

				// Example: input "7" fails when the maximum is 5 and passes when the maximum is
				// null. Input "-1" always fails.
				if(success && i >= min) {
					if(max.HasValue) {
						return (i <= max) && max.HasValue;
					} else {
						return true;
					}
				} else {
					return false;
				}
			};
		}
	}
}
