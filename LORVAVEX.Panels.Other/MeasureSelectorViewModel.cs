#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Models.GroupMeasures;
using LORVAVEX.Core.Models.Traits;
using Microsoft.Practices.ServiceLocation;

#endregion

namespace LORVAVEX.Panels.Other
{
    // Contains state of measure selection GUI.
    //
    public class MeasureSelectorViewModel : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Members

        /// <summary>
        /// Starts with an empty handler, so PropertyChanged can be raised without a null check when
        /// nothing is bound.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region Model root

        private IList<object> _AvailableMeasures;

        // Bound to measure selector
        public IList<object> AvailableMeasures
        {
            get
            {
                return _AvailableMeasures;
            }
            set
            {
                _AvailableMeasures = value;
                OnPropertyChanged("AvailableMeasures");
            }
        }

        private ICommand _SelectMeasureCommand;
        public ICommand SelectMeasureCommand
        {
            get
            {
                return _SelectMeasureCommand;
            }
            set
            {
                _SelectMeasureCommand = value;
                OnPropertyChanged("SelectMeasureCommand");
            }
        }

        #endregion

        #region Public methods

        // Constructor.
        // Build list of available measures.
        //
        public MeasureSelectorViewModel()
        {
            // Get list of available measures and build a hierarchy of measure selections
            BuildAvailableMeasures();
        }

        // Bind measure availability to specific school type and year set
        public void UpdateMeasureAvailability(
            IList<SchoolType> schoolTypes,
            IList<int> schoolYears,
            IList<object> measures = null)
        {
            // The root call passes no list, and recursive calls pass each category's nested list.
            if (measures == null)
                measures = AvailableMeasures;

            // Update availability information according to selection
            // Availability information is important to provide information about
            // measures that are currently not available according to changed selection
            foreach (object item in measures)
            {
                if (item is MeasureSelection)
                {
                    var ms = item as MeasureSelection;
                    // If either list is null or empty, nothing filters and every measure counts as
                    // available. Otherwise a measure is available when any type-and-year pair
                    // allows it, so two types and three years give six pairs to check.
                    if (schoolTypes != null && schoolYears != null &&
                        schoolTypes.Any() && schoolYears.Any())
                        ms.Available = (from t in schoolTypes
                                       from y in schoolYears
                                       select new { t, y })
                            .Any(a => ms.Measure.IsAvailableFor(a.t, a.y));
                    else
                        ms.Available = true;
                }

                if (!(item is MeasureCategory)) continue;

                var category = item as MeasureCategory;
                // Children are updated first because the category's flag is derived from theirs.
                UpdateMeasureAvailability(schoolTypes, schoolYears, category.NestedMeasures);
                // A category is available when at least one nested item is. An empty category, or
                // one holding only other object types, is unavailable.
                category.Available = category.NestedMeasures.Any(nm =>
                    {
                        var ms = nm as MeasureSelection;
                        if (ms != null)
                            return ms.Available;

                        var mc = nm as MeasureCategory;
                        if (mc != null)
                            return mc.Available;

                        return false;
                    });
            }
        }

        // Build a hierarchy of measure selections based on their ID
        public void BuildAvailableMeasures()
        {
            // Collect group measures and descriptive statistics
            var groupMeasures = ServiceLocator.Current.GetAllInstances<IGroupMeasure>();
            var statisticalMeasures = ServiceLocator.Current.GetInstance<IDescriptiveStatistics>().AvailableStatistics;
            // Group measures come before descriptive statistics, and uncategorised ones keep this
            // order in the root list.
            var availableGroupMeasures = groupMeasures.Concat(statisticalMeasures);

            // Create measure selections from IGroupMeasure's
            var availableMeasures = availableGroupMeasures
                                    .Select(m => new MeasureSelection {Measure = m, Available = true})
                                    .ToList();

            // Create measure categories from TraitCategory's
            ITraitRegistry traitRegistry = ServiceLocator.Current.GetInstance<ITraitRegistry>();
            var traitCategories = traitRegistry.TraitCategories;
            var availableTraitCategories = traitCategories
                                           .Select(x => new MeasureCategory
                                           {
                                               Name = x.Name,
                                               ID = x.IDPrefix,
                                               Available = true
                                           })
                                           .ToList();

            // Start from the bottom - insert leaf nodes into "trait" groups
            // and place others in the root list
            var rootMeasures = new List<object>();

            foreach (var measureSelection in availableMeasures)
            {
                // The longest matching prefix wins, so with categories "A" and "AB" a measure
                // "ABC" goes into "AB".
                var category = (from x in availableTraitCategories
                                where measureSelection.Measure.ID.StartsWith(x.ID)
                                orderby x.ID.Length descending
                                select x).FirstOrDefault();

                // If trait category has been found, insert leaf node into it, otherwise place in root
                if (category != null)
                    category.NestedMeasures.Add(measureSelection);
                else rootMeasures.Add(measureSelection);
            }

            // Move up categories to the root list if they doesn't have closer parent
            List<object> rootCategories = availableTraitCategories.Cast<object>().ToList();
            // The index advances only when nothing is removed, because RemoveAt shifts the next
            // candidate into slot i.
            for (int i = 0; i < rootCategories.Count;)
            {
                var candidate = rootCategories[i];
                // A category nests under the other category with the longest prefix of its ID, so
                // "AB" goes under "A" instead of staying at the root.
                var parent = (from x in availableTraitCategories
                              where candidate != x && ((MeasureCategory)candidate).ID.StartsWith(x.ID)
                              orderby x.ID.Length descending
                              select x).FirstOrDefault();

                // If closer category has been found, insert candidate into it and remove from root.
                // Otherwise step to next element.
                if (parent != null)
                {
                    parent.NestedMeasures.Add(candidate);
                    rootCategories.RemoveAt(i);
                }
                else ++i;
            }

            // Empty categories are removed first, so a category is flattened as the only one at
            // its level only after its empty siblings are gone.
            RemoveEmptyCategories(rootCategories);
            // Only the category list is passed, so a single top-level category is flattened even
            // when uncategorised measures sit beside it.
            RemoveRedundantCategories(rootCategories);
            // Categories come first, then uncategorised measures. Assigning through the property
            // notifies the bound selector.
            AvailableMeasures = Enumerable.Empty<object>().Concat(rootCategories).Concat(rootMeasures).ToList();
        }

        // Remove redundant categories that contains only single expando element
        private void RemoveRedundantCategories(List<object> elements)
        {
            // Break nesting if list contains one category
            if (elements.Count == 1)
            {
                var mc = elements.First() as MeasureCategory;
                if (mc != null)
                {
                    // The children take the category's place at the end of the list, in their own
                    // order.
                    elements.AddRange(mc.NestedMeasures);
                    elements.Remove(mc);
                }
            }

            // Call recursively for rest
            foreach (var cat in elements.OfType<MeasureCategory>())
                RemoveRedundantCategories(cat.NestedMeasures);
        }

        // Remove empty categories (without members)
        public void RemoveEmptyCategories(List<object> elements)
        {
            // Call recursively first, so a category left with only empty categories is empty too
            foreach (var cat in elements.OfType<MeasureCategory>())
                RemoveEmptyCategories(cat.NestedMeasures);

            // Remove all categories without members
            elements.RemoveAll(e => e is MeasureCategory && !((MeasureCategory)e).NestedMeasures.Any());
        }

        #endregion
    }
}
