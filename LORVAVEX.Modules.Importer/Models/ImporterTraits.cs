/*
 * Provides the importer's five traits: school code, school name, school year, class symbol and
 * school type. They are exposed through ITraitProvider with no groupings and no categories. The
 * list is built on the first read of Traits and kept in a static field. The nested school-type
 * trait turns free text into a SchoolType by looking for known keywords.
 */
using LORVAVEX.Core.Models.Traits;
using System;
using System.Linq;
using System.Collections.Generic;
using LORVAVEX.Core.Models;

namespace LORVAVEX.Modules.Importer.Models
{
    public class ImporterTraits : ITraitProvider
    {
        public static readonly IStaticTrait SchoolCode = StaticTrait.CreateTextTrait(Properties.Resources.SchoolCodeTraitID, Properties.Resources.SchoolCodeString);
        public static readonly IStaticTrait SchoolName = StaticTrait.CreateTextTrait(Properties.Resources.SchoolNameTraitID, Properties.Resources.SchoolNameString);
        public static readonly IStaticTrait SchoolYear = StaticTrait.CreateIntTrait(Properties.Resources.SchoolYearTraitID, Properties.Resources.SchoolYearEndString, 1970, 9999);
        public static readonly IStaticTrait ClassSymbol = StaticTrait.CreateTextTrait(Properties.Resources.ClassSymbolTraitID, Properties.Resources.ClassSymbolString);
        public static readonly IStaticTrait SchoolType = new ClassTypeTrait();

        private static IList<ITrait> _traits;

        /// <summary>
        /// The first read fills _traits through CreateTraits, and later reads return that same list
        /// instance.
        /// </summary>
        public static IList<ITrait> Traits { get { return _traits ?? CreateTraits(); } }

        IList<ITrait> ITraitProvider.Traits { get { return Traits; } }

        private static IList<ITrait> CreateTraits()
        {
            _traits = new List<ITrait>
                          {
                              SchoolCode,
                              SchoolName,
                              SchoolYear,
                              ClassSymbol,
                              SchoolType
                          };
            return _traits;
        }

        /// <summary>
        /// A new empty list is returned on every read, so anything a caller adds to it is not kept.
        /// </summary>
        public IList<IStudentGrouping> Groupings { get { return new List<IStudentGrouping>(); } }

        public IEnumerable<TraitCategory> Categories { get { return Enumerable.Empty<TraitCategory>(); } }

        private class ClassTypeTrait : IStaticTrait
        {
            /// <summary>
            /// Maps each lowercase keyword to its SchoolType, so one type can have several
            /// spellings.
            /// </summary>
            private readonly Dictionary<string, SchoolType> _lookup;

            public ClassTypeTrait()
            {
                Name = Properties.Resources.ClassTypeTrait_ClassTypeTrait_Typ_szkoły;
                ID = Properties.Resources.ClassTypeTrait_ClassTypeTrait_Typ_szkołyID;
                UseInDescriptiveStatistics = false;
                ValueType = typeof(SchoolType);
                var names = new Dictionary<SchoolType, string[]>
                                {
                                    { LORVAVEX.Core.Models.SchoolType.Podstawowa, new[] { "podstawowa", "podstawówka" } },
                                    { LORVAVEX.Core.Models.SchoolType.Gimnazjum, new[] { "gimnazjum" } },
                                    { LORVAVEX.Core.Models.SchoolType.Liceum, new[] { "liceum" } },
                                    { LORVAVEX.Core.Models.SchoolType.Technikum, new[] { "technikum" } },
                                };
                // Flattens the arrays so that every keyword becomes its own key, for example both
                // "podstawowa" and "podstawówka" map to Podstawowa. ToDictionary would throw if
                // the same keyword were listed twice.
                _lookup = names.SelectMany(kv => kv.Value, (kv, str) => new KeyValuePair<string, SchoolType>(str, kv.Key)).ToDictionary(x => x.Key, x => x.Value);
            }

            public string Name { get; private set; }

            public string ID { get; private set; }

            public bool UseInDescriptiveStatistics { get; private set; }

            public Type ValueType { get; private set; }

            public object Convert(string value, Student context)
            {
                try
                {
                    // Lowercases the input and takes the first keyword that it contains. For
                    // example, "Liceum Ogólnokształcące" becomes "liceum ogólnokształcące", which
                    // contains "liceum", so the result is Liceum. If the text holds several
                    // keywords, the dictionary's enumeration order decides which one wins. When no
                    // keyword is present, First throws, and that exception is rethrown as a
                    // FormatException.
                    return _lookup.First(x => value.ToLowerInvariant().Contains(x.Key)).Value;
                }
                catch (InvalidOperationException)
                {
                    throw new FormatException();
                }
            }

            public bool IsValid(string s, Student context)
            {
                // Uses the same containment test as Convert, so a string is reported valid exactly
                // when Convert would find a type for it.
                return _lookup.Any(x => s.ToLowerInvariant().Contains(x.Key));
            }

            public string Format(object value)
            {
                // Formatting uses the enum's description, not the keywords, so formatted text does
                // not have to convert back to the same value.
                var type = (SchoolType)value;
                return type.GetDescription();
            }
        }
    }
}
