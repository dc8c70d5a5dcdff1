/*
 * A MEF-exported provider that builds an Average and a Median measure for each registry trait
 * flagged UseInDescriptiveStatistics. The trait registry is fetched through the service locator,
 * and the list is built on the first read of AvailableStatistics and cached after that. Both
 * measure types format results to one decimal place, or return "-" when there is no value. They
 * decide their availability from the school type, the trait ID prefix and the last flagged
 * Gimnazjum year. That year is held in a static field shared by both types and is loaded from the
 * model registry on the first IsAvailableFor call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;
using LORVAVEX.Core.Models.Traits;
using LORVAVEX.Core.Services;
using LORVAVEX.Core.Properties;
using Microsoft.Practices.ServiceLocation;
using System.Runtime.Serialization;

namespace LORVAVEX.Core.Models.GroupMeasures
{
    [Export(typeof(IDescriptiveStatistics))]
    public class DescriptiveStatistics : IDescriptiveStatistics
    {
        private static readonly string Avg = Resources.Average;
        private static readonly string MedianStr = Resources.Median;

        private IEnumerable<IGroupMeasure> _statistics;
        /// <summary>
        /// Shared by Average and Median across all instances, and 0 means it has not been loaded
        /// yet.
        /// </summary>
        private static int _lastGimExitYear = 0;

        public IEnumerable<IGroupMeasure> AvailableStatistics {
            // The first read builds and caches the list; later reads return that same list.
            get { return _statistics ?? CreateStatistics(); }
        }

        public IEnumerable<Type> GetPossibleTypes {
            // Builds a new list on every read, naming the two nested measure types.
            get { return new List<Type> { typeof(Average), typeof(Median) }; }
        }

        private static void GetLastGimExitYear() {
            var registry = ServiceLocator.Current.GetInstance<IModelRegistry>();
            var availableYears = registry.GetAvailableYearsFor(SchoolType.Gimnazjum);
            // Keeps only the tuples whose flag is true and takes the maximum. Tuples compare by
            // Item1 first, so for (2010,true), (2012,true) and (2013,false) the result is 2012. If
            // no tuple is flagged, Max throws InvalidOperationException.
            _lastGimExitYear = availableYears.Where(ay => ay.Item2).Max().Item1;
        }

        private IEnumerable<IGroupMeasure> CreateStatistics() {

            var statisticsList = new List<IGroupMeasure>();
            var traitRegistry = ServiceLocator.Current.GetInstance<ITraitRegistry>();
            // Registry order is kept, and each trait adds its Average first and then its Median.
            var traitsToMeasure = traitRegistry.Traits.Where(t => t.UseInDescriptiveStatistics);

            foreach (var trait in traitsToMeasure)
            {
                statisticsList.AddRange(CreateStatisticsForTrait(trait));
            }

            _statistics = statisticsList;
            return _statistics;
        }

        private IEnumerable<IGroupMeasure> CreateStatisticsForTrait(ITrait trait) {
            return new List<IGroupMeasure> {
                new Average(trait),
                new Median(trait)
            };
        }

        /// <summary>
        /// Only the trait reference is serialized; the ID, the name and the result all derive from
        /// it.
        /// </summary>
        [DataContract]
        public class Average : IGroupMeasure
        {
            [DataMember]
            protected ITrait _trait;

            public Average(ITrait trait) {
                _trait = trait;
            }

            public Average() {
            }

            #region IGroupMeasure Members

            public virtual string ID {
                // For example, a trait ID "gim.x" gives "gim.x.avg".
                get { return _trait.ID + ".avg"; }
            }

            public virtual string Name {
                get { return DescriptiveStatistics.Avg + _trait.Name; }
            }

            public virtual object GetMeasure(IStudentGroup group, Action<Issue> issueCallback, object context) {

                if (!group.Students.Any())
                    return "-";

                // Average over nullable doubles skips nulls and returns null when every value is
                // null. For example, the values 3, null and 4 give 3.5, which is formatted as
                // "3.5" with the current culture's decimal separator.
                var avg = group.Students.Average(s => s.NumericTrait(_trait.ID));
                return avg.HasValue ? String.Format("{0:F1}", avg) : "-";
            }

            public virtual bool IsAvailableFor(SchoolType schoolType, int year) {
                if (_lastGimExitYear == 0)
                    GetLastGimExitYear();

                // The rules run in order and the first match returns false. For example, with the
                // loaded year at 2012, a Gimnazjum query for "gim.x" in 2013 returns false, while
                // the same query for 2012 falls through to true.
                if (schoolType == SchoolType.Liceum || schoolType == SchoolType.Technikum) {
                    // nie wyświetlaj statystyk o podstawówce w nizej wymienionych szkołach
                    if (_trait.ID.StartsWith("sp."))
                        return false;
                }

                if (schoolType == SchoolType.Gimnazjum && _trait.ID.StartsWith("mat.")) // nie wyświetlaj statystyk o maturze w gimnazjum
                    return false;

                if (schoolType == SchoolType.Gimnazjum && _trait.ID.StartsWith("gim.") && year > _lastGimExitYear) // nie wyświetlaj statystyk o gim700, jeżeli rok jest późniejszy niż ostani z egzaminami
                    return false;

                if (schoolType == SchoolType.Podstawowa) {
                    // nie wyświetlaj statystyk o gimnazjum i maturze w podstawowej
                    if (_trait.ID.StartsWith("gim.") || _trait.ID.StartsWith("mat."))
                        return false;
                }
                
                return true;
            }

            #endregion

            #region Equals

            public bool Equals(Average other) {
                if (ReferenceEquals(null, other))
                    return false;

                if (ReferenceEquals(this, other))
                    return true;

                // Two averages are equal when their traits are equal, so two instances built for
                // the same trait count as one measure.
                return Equals(other._trait, this._trait);
            }

            public override bool Equals(object obj) {
                if (ReferenceEquals(null, obj))
                    return false;

                if (ReferenceEquals(this, obj))
                    return true;

                // The exact-type check means an instance of a subclass never equals an Average.
                if (obj.GetType() != typeof(Average))
                    return false;

                return Equals((Average)obj);
            }

            public override int GetHashCode() {
                // Hashes on the trait alone, which matches Equals.
                return _trait == null ? 0 : _trait.GetHashCode();
            }

            #endregion
        }

        /// <summary>
        /// Works like Average except for its ID suffix ".median", its name prefix and how it
        /// computes the result.
        /// </summary>
        [DataContract]
        public class Median : IGroupMeasure
        {
            [DataMember]
            protected ITrait _trait;

            public Median(ITrait trait) {
                _trait = trait;
            }

            public Median() {
            }

            #region IGroupMeasure Members

            public virtual string ID {
                get { return _trait.ID + ".median"; }
            }

            public virtual string Name {
                get { return MedianStr + _trait.Name; }
            }

            public virtual object GetMeasure(IStudentGroup group, Action<Issue> issueCallback, object context) {
                // Students with no value are left out, and the rest are ordered by the stored
                // value. The query is deferred, so Count and each ElementAt run the filter and
                // sort again.
                var sorted = group.Students.Where(s => s[_trait] != null).OrderBy(s => s[_trait]);
                var count = sorted.Count();
                if (count == 0)
                    return "-";

                double result;
                // An even count averages the two middle elements. For example, 1, 2, 4 and 7 give
                // count 4, so indexes 2 and 1 hold 4 and 2, and the result is 3.0.
                if (count % 2 == 0) {
                    var a = sorted.ElementAt(count / 2).NumericTrait(_trait.ID);
                    var b = sorted.ElementAt((count / 2) - 1).NumericTrait(_trait.ID);

                    if (a == null && b == null)
                        return "-";

                    // If only one of the middle values converts to a number, that value stands for
                    // both, so the result equals it.
                    result = ((double)(a ?? b) + (double)(b ?? a)) * 0.5;
                } else {
                    // An odd count takes the middle element. For example, 1, 2 and 4 give index 1,
                    // which is 2.0.
                    var v = sorted.ElementAt(count / 2).NumericTrait(_trait.ID);
                    if (v == null)
                        return "-";

                    result = (double)v;
                }

                return String.Format("{0:F1}", result);
            }

            /// <summary>
            /// Applies the same availability rules as Average.IsAvailableFor.
            /// </summary>
            public virtual bool IsAvailableFor(SchoolType schoolType, int year) {
                if (_lastGimExitYear == 0)
                    GetLastGimExitYear();

                if (schoolType == SchoolType.Liceum || schoolType == SchoolType.Technikum) {
                    // nie wyświetlaj statystyk o podstawówce w nizej wymienionych szkołach
                    if (_trait.ID.StartsWith("sp."))
                        return false;
                }

                if (schoolType == SchoolType.Gimnazjum && _trait.ID.StartsWith("mat.")) // nie wyświetlaj statystyk o maturze w gimnazjum
                    return false;

                if (schoolType == SchoolType.Gimnazjum && _trait.ID.StartsWith("gim.") && year > _lastGimExitYear) // nie wyświetlaj statystyk o gim700, jeżeli rok jest późniejszy niż ostani z egzaminami
                    return false;

                if (schoolType == SchoolType.Podstawowa) {
                    // nie wyświetlaj statystyk o gimnazjum i maturze w podstawowej
                    if (_trait.ID.StartsWith("gim.") || _trait.ID.StartsWith("mat."))
                        return false;
                }

                return true;
            }

            #endregion

            #region Equals

            public bool Equals(Median other) {
                if (ReferenceEquals(null, other))
                    return false;

                if (ReferenceEquals(this, other))
                    return true;

                return Equals(other._trait, this._trait);
            }

            public override bool Equals(object obj) {
                if (ReferenceEquals(null, obj))
                    return false;

                if (ReferenceEquals(this, obj))
                    return true;

                if (obj.GetType() != typeof(Median))
                    return false;

                return Equals((Median)obj);
            }

            public override int GetHashCode() {
                return _trait == null ? 0 : _trait.GetHashCode();
            }

            #endregion
        }
    }
}
