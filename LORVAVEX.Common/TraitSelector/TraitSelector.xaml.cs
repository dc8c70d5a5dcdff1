/*
 * Shows a trait list as a tree, placing each trait under the first registry category whose ID
 * prefix its ID starts with. The tree is rebuilt whenever Traits changes. A selection made in the
 * tree updates SelectedTrait and raises TraitSelectionChanged, while setting SelectedTrait from
 * code selects the node without raising the event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using LORVAVEX.Core.Models.Traits;
using Microsoft.Practices.ServiceLocation;

namespace LORVAVEX.Common.TraitSelector
{
    /// <summary>
    /// Tree of the given traits, grouped under the trait categories of the registry whose ID prefix
    /// they carry; a trait of no category stands at the top level.
    /// </summary>
    public partial class TraitSelector : UserControl
    {
        /// <summary>
        /// The change callback runs only when the value changes, so the tree is first built when
        /// Traits is set.
        /// </summary>
        public static readonly DependencyProperty TraitsProperty =
            DependencyProperty.Register("Traits", typeof(IEnumerable<ITrait>), typeof(TraitSelector),
                new PropertyMetadata(null, (d, e) => ((TraitSelector)d).BuildTree()));

        private ITrait _selectedTrait;

        public TraitSelector()
        {
            InitializeComponent();
        }

        public event EventHandler<ITrait> TraitSelectionChanged;

        public IEnumerable<ITrait> Traits
        {
            get { return (IEnumerable<ITrait>)GetValue(TraitsProperty); }
            set { SetValue(TraitsProperty, value); }
        }

        public ITrait SelectedTrait
        {
            get { return _selectedTrait; }
            set
            {
                // Setting the same instance again does nothing; setting null clears the field but
                // leaves the tree's selection as it is.
                if (ReferenceEquals(_selectedTrait, value))
                    return;
                _selectedTrait = value;
                if (value != null)
                    TraitTree.SelectItem(value);
            }
        }

        private void BuildTree()
        {
            var traits = (Traits ?? Enumerable.Empty<ITrait>()).ToList();
            var registry = ServiceLocator.Current.GetInstance<ITraitRegistry>();
            // Without a registry every trait stands at the top level; categories with no prefix
            // are left out, so they never take in traits.
            var categories = registry == null ? new List<TraitCategory>() : registry.TraitCategories.Where(c => !string.IsNullOrEmpty(c.IDPrefix)).ToList();

            var items = new List<object>();
            var categoryItems = new Dictionary<TraitCategory, TraitCategoryViewModel>();
            foreach (var trait in traits)
            {
                // When prefixes overlap, the category listed first in the registry wins; a trait
                // whose ID is null stays at the top level.
                var category = categories.FirstOrDefault(c => trait.ID != null && trait.ID.StartsWith(c.IDPrefix, StringComparison.Ordinal));
                if (category == null)
                {
                    items.Add(trait);
                    continue;
                }

                TraitCategoryViewModel categoryItem;
                // One node per category, put in items at the place of that category's first trait,
                // so the top level keeps the order in which traits and categories first appear.
                if (!categoryItems.TryGetValue(category, out categoryItem))
                {
                    categoryItem = new TraitCategoryViewModel { Category = category };
                    categoryItems.Add(category, categoryItem);
                    items.Add(categoryItem);
                }
                categoryItem.NestedTraits.Add(trait);
            }

            TraitTree.ItemsSource = items;
        }

        private void OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Selecting a category node is ignored, since it is not a trait.
            var trait = e.NewValue as ITrait;
            if (trait == null || ReferenceEquals(trait, _selectedTrait))
                return;
            // The field is set before the event is raised, so a handler reading SelectedTrait
            // already sees the new trait.
            _selectedTrait = trait;
            var handler = TraitSelectionChanged;
            if (handler != null)
                handler(this, trait);
        }
    }
}
