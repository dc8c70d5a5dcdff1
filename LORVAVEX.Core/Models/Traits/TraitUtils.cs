/*
 * Offers helpers that read a student's trait value as a double and split trait IDs at the first
 * '@' into a trait part and a scale part. A comparer uses only the trait part.
 */
using System;
using LORVAVEX.Core.Models.Traits;
using System.Collections.Generic;

namespace LORVAVEX.Core.Models.Traits
{
    public static class TraitUtils
    {
        /// <summary>
        /// Boxed int and decimal values are converted to double, and null gives null. Any other
        /// boxed type must be a double, or the unboxing throws InvalidCastException.
        /// </summary>
        public static double? NumericTrait(this Student s, [System.ComponentModel.Localizable(false)]string traitID) {
            var value = s[traitID];
            return value == null ? (double?)null : 
                       value is int ? (int)value : 
                       value is decimal ? Convert.ToDouble((decimal)value) :
                       (double?)value;
        }

        public static string IDTraitPart(string s) {
            var pos = s.IndexOf('@');
            // For example, "x@raw" gives "x", and an ID with no '@' is returned whole.
            return pos == -1 ? s : s.Substring(0, pos);
        }

        public static string IDScalePart(string s) {
            var pos = s.IndexOf('@');
            // For example, "x@raw" gives "raw", while "x@" and "x" both give null.
            return pos == -1 || pos == s.Length - 1 ? null : s.Substring(pos + 1);
        }

        /// <summary>
        /// Klasa porównująca tylko raw.cecha. porównana je niezależnie od wielkości znaków.
        /// </summary>
        public class LogicalTraitComparer : IComparer<ITrait>, IEqualityComparer<ITrait>
        {
            /// <summary>
            /// "Mat.x@raw" and "mat.x@percent" compare equal because only "mat.x" is compared,
            /// ignoring case.
            /// </summary>
            public static int Compare(ITrait x, ITrait y) {
                return String.Compare(IDTraitPart(x.ID), IDTraitPart(y.ID), StringComparison.InvariantCultureIgnoreCase);
            }

            int IComparer<ITrait>.Compare(ITrait x, ITrait y) {
                return Compare(x, y);
            }

            public bool Equals(ITrait x, ITrait y) {
                return Compare(x, y) == 0;
            }

            public int GetHashCode(ITrait obj) {
                // Hashes the same case-insensitive trait part, so traits that compare equal always
                // share a hash.
                return StringComparer.InvariantCultureIgnoreCase.GetHashCode(IDTraitPart(obj.ID));
            }
        }
    }
    
}
