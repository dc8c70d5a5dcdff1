/*
 * Builds the traits for one exam score under a shared base ID. These are raw points ("@raw"), a
 * percentage ("@percent") and, optionally, a "@100/15" value looked up in a per-student table.
 * Each trait is backed by a private Derive method that reads the student's other values by ID. The
 * maximum score comes from IExam or, when there is no exam, from the raw IntTrait's Max. The raw
 * trait is created inside the iterator and stored in _rawTrait, which DerivePercent and DeriveRaw
 * read. Those methods therefore see it only after the set has been enumerated past its first
 * element.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using LORVAVEX.Core.Models.Traits;
using LORVAVEX.Core.Properties;
using Microsoft.Practices.ServiceLocation;

namespace LORVAVEX.Core.Models.Traits
{
    public class TraitScaleHelper
    {
        /// <summary>
        /// Returns an array indexed by raw points, or null when the student has no table.
        /// </summary>
        public delegate double[] NormalScaleProvider(Student s);

        private readonly string _baseID;
        private readonly string _baseName;
        /// <summary>
        /// An optional factory that receives the raw key and label and supplies the raw trait in
        /// place of a plain int trait.
        /// </summary>
        private readonly Func<string, string, IStaticTrait> _getRawTrait;
        private readonly NormalScaleProvider _getScale;
        private readonly IExam _exam;

        private IStaticTrait _rawTrait;

        public TraitScaleHelper([Localizable(false)] string baseID, string baseName, IExam exam, NormalScaleProvider provider, Func<string, string, IStaticTrait> rawTraitProvider = null) {
            _baseID = baseID;
            _baseName = baseName;
            _exam = exam;
            _getScale = provider;
            _getRawTrait = rawTraitProvider;
        }

        /// <summary>
        /// This is a lazy iterator, so each enumeration creates new trait objects and reassigns
        /// _rawTrait. When use10015 is false, it yields only the raw and percent traits.
        /// </summary>
        public IEnumerable<ITrait> CreateThreeScaleTraitSet(bool useDescriptive = true, bool use10015 = true)
        {
            // surowy wynik
            var rawKey = _baseID + "@raw";
            var rawLabel = String.Format(Resources.TraitScaleHelper_CreateThreeScaleTraitSet__0___punkty_, _baseName);

            IStaticTrait raw;
            if (_getRawTrait == null)
                _rawTrait = raw = StaticTrait.CreateIntTrait(rawKey, rawLabel, 0, null, useDescriptive);
            else
                _rawTrait = raw = _getRawTrait(rawKey, rawLabel);

            // _rawTrait keeps the undecorated trait, while callers receive the decorator that
            // carries DeriveRaw.
            raw = new DynamicTraitDecorator(raw, DeriveRaw);
            yield return raw;


            // procent
            IStaticTrait percent = StaticTrait.CreatePercentageTrait(_baseID + "@percent", String.Format(Resources.TraitScaleHelper_CreateThreeScaleTraitSet__0___procent_, _baseName), useDescriptive);
            percent = new DynamicTraitDecorator(percent, DerivePercent);
            yield return percent;

            if (use10015) {            
                // skala 100/15
                var normalKey = _baseID + "@100/15";

                var normal = new SimpleDynamicTrait {
                    Expression = DeriveNormal,
                    ID = normalKey,
                    Name = String.Format(Resources.TraitScaleHelper_CreateThreeScaleTraitSet__0___100_15_, _baseName),
                    UseInDescriptiveStatistics = useDescriptive,
                    ValueType = typeof(double)
                };

                yield return normal;
            }
        }

        private object DeriveNormal(Student student)
        {
            // A null table means no value, before any score is read.
            var scale = _getScale(student);
            if (scale == null)
                return null;

            var raw = student[_baseID + "@raw"];
            // A stored raw score takes priority; the percentage is used only when no raw score is
            // present.
            if (raw != null)
                return RawTo10015((int)raw, scale);

            if (student.HasTraitValue(_baseID + "@percent"))
            {
                var percent = (decimal)student[_baseID + "@percent"];
                // For example, a maximum of 50 and 40 percent give 20 points, which are then
                // looked up as scale[20].
                var value = Convert.ToInt32(_exam.GetMax(student) * percent / 100);

                return RawTo10015(value, scale);
            }

            return null;
        }

        private static double? RawTo10015(int raw, double[] scale) 
        {
            // A table of length 51 covers raw scores 0 to 50, and anything outside that range
            // gives null.
            if (raw < 0 || raw >= scale.Length)
                return null;
            
            return scale[raw];
        }

        [Obsolete]
        private static int RawFrom10015(double value, double[] scale) 
        {
            // Searches linearly for the index whose value lies nearest to the input. The strict
            // comparison keeps the lower index on ties.
            var nearest = 0;
            var nearestDiff = Math.Abs(scale[0] - value);

            for (var i = 1; i < scale.Length; i++) {
                var val = Math.Abs(scale[i] - value);
                if (val < nearestDiff) {
                    nearestDiff = val;
                    nearest = i;
                }
            }

            return nearest;
        }

        private object DerivePercent(Student student)
        {
            int raw;
            
            var rawVal = student[_baseID + "@raw"];
            if (rawVal != null)
                raw = (int)rawVal;
            else
                return null;

            // When there is no exam and the raw trait is not an IntTrait or has no Max, the
            // divisor stays 1.
            var max = 1;

            if (_exam == null) {
                var trait = _rawTrait as StaticTrait.IntTrait;
                if (trait != null)
                    max = trait.Max ?? 1;
            } else {
                max = _exam.GetMax(student);
            }

            // For example, 30 of 40 gives 75. Math.Round on a decimal rounds halves to even, so
            // 62.5 becomes 62.
            return Math.Round((Convert.ToDecimal(raw) / max) * 100);
        }

        private object DeriveRaw(Student student)
        {
            var schoolType = student.School == null ? SchoolType.Unknown : student.School.Type;
            var percentId = _baseID + "@percent";

            if (student.HasTraitValue(percentId))
            {
                // The stored percentage is unboxed as a decimal, the same type DerivePercent
                // returns.
                var val = (decimal)student[percentId];

                if (_exam == null)
                {
                    var trait = _rawTrait as StaticTrait.IntTrait;
                    var max = trait != null ? trait.Max ?? 1 : 1;
                    // For example, a Max of 40 and 75 percent give 30 points.
                    return Convert.ToInt32(Math.Round(max * val / 100));
                }

                if (_exam.Level == Exam.ExamLevelFromSchoolType(schoolType))
                    return Convert.ToInt32(Math.Round(_exam.GetMax(student) * val / 100));
                else
                    return Convert.ToInt32(Math.Round(_exam.GetMax(student) * val / 100));
            }
            
            return null;
        }
    }
}
