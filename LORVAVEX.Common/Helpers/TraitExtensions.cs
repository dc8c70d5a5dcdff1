/*
 * Both extension checks give the same answer: true exactly when the trait ID contains
 * "mat.score.mma-r".
 */
using System;
using System.Linq;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Models.Traits;

namespace LORVAVEX.Common.Helpers
{
	public static class TraitExtensions
	{
		public static bool ShouldExcludeNullsInFilters(this ITrait trait)
		{
			return trait.ID.Contains("mat.score.mma-r");
		}

		public static bool IsNullDefault(this ITrait trait)
		{
            return trait.ID.Contains("mat.score.mma-r");
		}
	}
}
