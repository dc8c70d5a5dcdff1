/*
 * Keeps traits in a dictionary keyed by trait ID, plus lists of student groupings and trait
 * categories. Those lists are exposed mutable through public properties and as plain enumerables
 * through explicit ITraitRegistry members.
 */
using System.Collections.Generic;
using System.Linq;

namespace LORVAVEX.Core.Models.Traits
{
    public class SimpleTraitRegistry : ITraitRegistry
    {
        private readonly IDictionary<string, ITrait> _traits;

        public SimpleTraitRegistry()
        {
            _traits = new Dictionary<string, ITrait>();
            StudentGroupings = new List<IStudentGrouping>();
            TraitCategories = new List<TraitCategory>();
        }

        public SimpleTraitRegistry(IEnumerable<ITrait> traits)
        {
            // ToDictionary throws ArgumentException when two traits share an ID, so the input must
            // have unique IDs.
            _traits = traits.ToDictionary(t => t.ID);
            StudentGroupings = new List<IStudentGrouping>();
            TraitCategories = new List<TraitCategory>();
        }

        #region ITraitRegistry

        public List<IStudentGrouping> StudentGroupings { get; private set; }
        public IList<TraitCategory> TraitCategories { get; private set; }

        IEnumerable<TraitCategory> ITraitRegistry.TraitCategories
        {
            get { return TraitCategories; }
        }

        public ITrait this[string traitID]
        {
            get
            {
                // An unknown ID yields null rather than an exception; the setter, like AddTrait,
                // replaces any trait already stored under that ID.
                return _traits.ContainsKey(traitID) ? _traits[traitID] : null;
            }
            set
            {
                _traits[traitID] = value;
            }
        }

        /// <summary>
        /// This is a live view of the dictionary, so adding a trait while enumerating it makes the
        /// enumeration throw InvalidOperationException.
        /// </summary>
        public IEnumerable<ITrait> Traits
        {
            get { return _traits.Values; }
        }

        /// <summary>
        /// OfType keeps only traits implementing IStaticTrait and skips the rest.
        /// </summary>
        public IEnumerable<IStaticTrait> StaticTraits
        {
            get { return _traits.Values.OfType<IStaticTrait>(); }
        }

        IEnumerable<IStudentGrouping> ITraitRegistry.StudentGroupings
        {
            get { return StudentGroupings; }
        }


        public void AddTrait(ITrait trait)
        {
            _traits[trait.ID] = trait;
        }
        #endregion
    }
}
