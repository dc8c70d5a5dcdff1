/*
 * A MEF-exported registry built from every imported IModelProvider. It merges each provider's
 * named models into one dictionary and gathers the (year, flag) pairs for each school type.
 * Lookups return default or empty results when a name or school type is absent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using LORVAVEX.Core.Models;

namespace LORVAVEX.Core.Services
{
    [Export(typeof(IModelRegistry))]
    public class ComposedModelRegistry : IModelRegistry
    {
        private readonly IDictionary<string, object> _registeredModels;
        private readonly Dictionary<SchoolType, List<Tuple<int, bool>>> _availableYears;

        [ImportingConstructor]
        public ComposedModelRegistry([ImportMany] IEnumerable<IModelProvider> providers)
        {
            _registeredModels = new Dictionary<string, object>();
            _availableYears = new Dictionary<SchoolType, List<Tuple<int, bool>>>();

            if (providers == null)
                return;

            foreach (var provider in providers)
            {
                // Each model is added as a key/value pair, so two providers supplying the same
                // name make the constructor throw ArgumentException.
                foreach (var model in provider.Models)
                    _registeredModels.Add(model);

                foreach (var tuple in provider.SchoolTypeYears)
                {
                    if (!_availableYears.ContainsKey(tuple.Item1))
                        _availableYears[tuple.Item1] = new List<Tuple<int, bool>>();

                    // Tuples compare by value, so a repeated (year, flag) pair for a school type
                    // is stored once. The same year with a different flag is kept as a separate
                    // entry.
                    if (!_availableYears[tuple.Item1].Contains(new Tuple<int, bool>(tuple.Item2, tuple.Item3)))
                        _availableYears[tuple.Item1].Add(new Tuple<int, bool>(tuple.Item2, tuple.Item3));
                }
                    
            }
        }


        public IEnumerable<Tuple<int, bool>> GetAvailableYearsFor(SchoolType schoolType)
        {
            // A school type with no entries gets a fresh empty list.
            if (_availableYears.ContainsKey(schoolType))
                return _availableYears[schoolType];
            else
                return new List<Tuple<int, bool>>();
        }

        public T Get<T>(string modelName)
        {
            if (!Exists(modelName))
                return default(T);

            // A missing name returns default(T), while a stored model of another type makes this
            // cast throw InvalidCastException.
            return (T)_registeredModels[modelName];
        }

        public bool Exists(string modelName)
        {
            return _registeredModels.ContainsKey(modelName);
        }
    }
}
