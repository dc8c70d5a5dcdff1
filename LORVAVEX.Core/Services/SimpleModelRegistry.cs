/*
 * Holds named model objects in a string-keyed dictionary and, separately, the distinct year
 * entries each school type offers. Add merges a provider in by copying its models and grouping its
 * school-type, year and flag triples by school type without duplicates. Lookups then read from the
 * two stores independently.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using LORVAVEX.Core.Models;

namespace LORVAVEX.Core.Services
{
    public class SimpleModelRegistry : IModelRegistry, IEnumerable<KeyValuePair<string, object>>
    {
        public SimpleModelRegistry()
        {
            Models = new Dictionary<string, object>();
            _availableYears = new  Dictionary<SchoolType, List<Tuple<int, bool>>>();
        }

        public IDictionary<string, object> Models { get; set; }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            return Models.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public T Get<T>(string modelName)
        {
            // A missing name yields the type's default, null for reference types, instead of
            // throwing; a stored value of an incompatible type throws InvalidCastException at the
            // cast.
            if (!Models.ContainsKey(modelName)) return default(T);
            return (T)Models[modelName];
        }

        public bool Exists(string modelName)
        {
            return Models.ContainsKey(modelName);
        }

        public IEnumerable<Tuple<int, bool>> GetAvailableYearsFor(SchoolType schoolType)
        {
            if (!_availableYears.ContainsKey(schoolType))
                return new List<Tuple<int, bool>>();

            // Returns the stored list itself, so later provider additions appear in it; unknown
            // school types get a new empty list.
            return _availableYears[schoolType];
        }

        public void Add(string key, object o)
        {
            // With the default Dictionary, a duplicate key throws ArgumentException; provider
            // models added below follow the same rule.
            Models.Add(key, o);
        }

        public void Add(IModelProvider provider)
        {
            foreach (var i in provider.Models)
                Models.Add(i);

            foreach (var schoolTypeYear in provider.SchoolTypeYears)
            {
                if (!_availableYears.ContainsKey(schoolTypeYear.Item1))
                    _availableYears[schoolTypeYear.Item1] = new List<Tuple<int, bool>>();

                // Tuple compares by value, so a repeated triple such as two copies of (type, 3,
                // true) is stored once per school type.
                if (_availableYears[schoolTypeYear.Item1].Contains(new Tuple<int, bool>(schoolTypeYear.Item2, schoolTypeYear.Item3)))
                    continue;
                _availableYears[schoolTypeYear.Item1].Add(new Tuple<int, bool>(schoolTypeYear.Item2, schoolTypeYear.Item3));
            }
        }

        readonly Dictionary<SchoolType, List<Tuple<int, bool>>> _availableYears;
    }
}
