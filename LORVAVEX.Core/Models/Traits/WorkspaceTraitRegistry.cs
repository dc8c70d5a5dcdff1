/*
 * Gathers traits exported through MEF, keyed by ID, and merges them with the open project's user
 * traits each time a list is read. The constructor fills the dictionary, categories and groupings
 * from the imports, then gets the shell view model from the service locator. User traits are
 * re-read from the project on every access, so they can change while imported ones stay fixed.
 * Each user trait gets one grouping, built lazily and cached.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using LORVAVEX.Core.Workspace;
using Microsoft.Practices.ServiceLocation;

namespace LORVAVEX.Core.Models.Traits
{
	[Export(typeof(ITraitRegistry))]
	public class WorkspaceTraitRegistry : ITraitRegistry
	{
		private readonly List<TraitCategory> _categories;
		private readonly List<IStudentGrouping> _groupings;
		private readonly IShellViewModel _shellVM;
		private readonly IDictionary<string, ITrait> _traitDictionary;
		private IList<IStaticTrait> _staticTraits;
		/// <summary>
		/// Keyed by trait instance, so repeated reads return the same grouping object for a given
		/// user trait.
		/// </summary>
		private readonly Dictionary<IStaticTrait, IStudentGrouping> _userGroupingCache = new Dictionary<IStaticTrait, IStudentGrouping>();

		[ImportingConstructor]
		public WorkspaceTraitRegistry([ImportMany] IEnumerable<ITrait> importedTraits, [ImportMany] IEnumerable<ITraitProvider> importedProviders)
		{
			_traitDictionary = new Dictionary<string, ITrait>();
			_groupings = new List<IStudentGrouping>();
			_categories = new List<TraitCategory>();
			RegisterImportedTraits(importedTraits, importedProviders);
			_shellVM = ServiceLocator.Current.GetInstance<IShellViewModel>();
		}

		private IEnumerable<IStaticTrait> UserTraits
		{
			get
			{
				// Without a shell or project, user traits read as an empty sequence.
				if(_shellVM != null && _shellVM.Project != null)
					return _shellVM.Project.UserTraits;
				return Enumerable.Empty<IStaticTrait>();
			}
		}

		private IEnumerable<IStudentGrouping> UserGroupings
		{
			get
			{
				return UserTraits.Select(GetUserGrouping);
			}
		}

		public ITrait this[string traitID]
		{
			get
			{
				ITrait trait;
				// Imported traits take precedence, so a user trait sharing an imported ID is never
				// returned here, although Traits lists both.
				if(_traitDictionary.TryGetValue(traitID, out trait))
					return trait;
				// Yields null when neither source has the ID.
				trait = UserTraits.FirstOrDefault(x => x.ID == traitID);
				return trait;
			}
		}

		public IEnumerable<ITrait> Traits
		{
			get { return _traitDictionary.Values.Concat(UserTraits); }
		}

		public IEnumerable<IStaticTrait> StaticTraits
		{
			get
			{
				// The imported part is filtered once and kept, since the dictionary is not changed
				// after construction. User traits are appended fresh on each read.
				IList<IStaticTrait> traits = _staticTraits ?? (_staticTraits = _traitDictionary.Values.OfType<IStaticTrait>().ToList());
				return traits.Concat(UserTraits);
			}
		}

		public IEnumerable<IStudentGrouping> StudentGroupings
		{
			get { return _groupings.Concat(UserGroupings); }
		}

		public IEnumerable<TraitCategory> TraitCategories
		{
			get { return _categories; }
		}

		private IStudentGrouping GetUserGrouping(IStaticTrait userTrait)
		{
			IStudentGrouping grouping;
			if(_userGroupingCache.TryGetValue(userTrait, out grouping))
				return grouping;
			grouping = new DistinctTraitGrouping(userTrait);
			_userGroupingCache[userTrait] = grouping;
			return grouping;
		}

		private void RegisterImportedTraits(IEnumerable<ITrait> importedTraits, IEnumerable<ITraitProvider> importedProviders)
		{
			if(importedTraits != null)
			{
				foreach(ITrait trait in importedTraits)
					_traitDictionary[trait.ID] = trait;
			}

			// Providers run after the direct imports, so a provider trait overwrites a direct
			// import with the same ID.
			if(importedProviders != null)
			{
				foreach(ITraitProvider provider in importedProviders)
				{
					foreach(ITrait trait in provider.Traits)
						_traitDictionary[trait.ID] = trait;
					_categories.AddRange(provider.Categories);
					_groupings.AddRange(provider.Groupings);
				}
			}
		}
	}

}
