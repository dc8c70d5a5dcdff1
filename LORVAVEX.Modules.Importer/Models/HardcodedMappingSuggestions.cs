/*
 * Suggests which trait each import column holds by matching normalized column headers against
 * fixed alias lists. The static constructor runs once, before any member is used, and inverts the
 * trait-to-aliases tables into alias-to-id lookups. ResolveColumn lowercases the text, replaces
 * the listed Polish letters and punctuation, collapses spaces, then looks it up in either the
 * trait table or the school type table, chosen by its flag. SuggestTraits runs each column through
 * ResolveColumn and keeps only the columns whose id matches a trait in the supplied list.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using LORVAVEX.Core.Models.Traits;

namespace LORVAVEX.Modules.Importer.Models
{
    [Localizable(false)]
    public class HardcodedMappingSuggestions : ITraitMappingSuggestions
    {
        /// <summary>
        /// Maps a trait id to its accepted header aliases. Aliases are stored already normalized
        /// (lowercase, single spaces, no underscores, hyphens or listed diacritics), because an
        /// alias in any other form could never equal what ResolveColumn produces.
        /// </summary>
        private static readonly IDictionary<string, IList<string>> TraitToColumnsMappings;
        /// <summary>
        /// Inverse of TraitToColumnsMappings, from alias to trait id, filled by the static
        /// constructor and read by ResolveColumn.
        /// </summary>
        private static readonly IDictionary<string, string> SuggestionDictionary;

        /// <summary>
        /// Maps a school type id to the aliases accepted for values of a school type column. It is
        /// kept apart from the trait table, so an alias such as "sp" can appear in both without
        /// clashing.
        /// </summary>
        private static readonly IDictionary<string, IList<string>> SchoolTypeMapping;
        /// <summary>
        /// Alias to school type id, the inverse of SchoolTypeMapping, searched only when
        /// ResolveColumn is called with its flag set.
        /// </summary>
        private static IDictionary<string, string> _schoolTypeDictionary;

        static HardcodedMappingSuggestions()
        {
            TraitToColumnsMappings = new Dictionary<string, IList<string>>
            {
                {"common.importer.school_name", new List<string> {"nazwa szkoly", "szkola", "nazwa", "school", "school_name"}},
                {"common.importer.school_year", new List<string> {"rocznik", "rok", "rok ukonczenia szkoly"}},
                {"common.importer.school_code", new List<string> {"kod szkoly", "kod szk", "kod g"}},
                {"common.importer.class_symbol", new List<string> {"klasa", "litera klasy", "klasa m", "klasa mat", "klasa gim", "klasa g", "klasa mma p", "klasa lo", "klasa t" }},
                {"common.student_code", new List<string> {"kod ucznia", "kod ucz", "kod", "kod uczn"}},
                {"common.student_sex", new List<string> {"plec ucznia", "plec", "k", "f"}},
                {"common.lp", new List<string> {"lp", "id"}},
                {"gim.sp_year", new List<string> {"sp year", "rok sp", "sp rok", "rok s", "rok spr", "rok pisania sprawdzianu"}},
                {"sp.score@raw", new List<string> {"sp", "spr", "wynik sp", "w sp", "wyn sp", "wynik sprawdzianu", "s", "sprawdzian", "punkty sp", "wynik sprawdzianu punkty"}},
                {"gim.score.gh@raw", new List<string> {"gh", "wynik gh", "w gh", "wyn gh", "wynik gh", "wynik gh punkty"}},
                {"gim.score.gmp@raw", new List<string> {"gmp", "wynik gmp", "w gmp", "wyn gmp", "wynik gmp", "gm", "w gm", "wynik gm", "wynik gmp punkty"}},
                {"gim.score.gh-h@raw", new List<string> {"gh h", "ghh", "wynik ghh", "wynik gh h", "suma gh h", "wynik gh h punkty"}},
                {"gim.score.gh-h@percent", new List<string> {"gh h proc", "ghh proc", "wynik ghh proc", "wynik gh h proc", "suma gh h proc", "gh h procent", "ghh procent", "wynik ghh procent", "wynik gh h procent", "suma gh h procent"}},
                {"gim.score.gh-p@raw", new List<string> {"gh p", "ghp", "wynik ghp", "wynik gh p", "suma gh p", "wynik gh p punkty"}},
                {"gim.score.gh-p@percent", new List<string> {"gh p proc", "ghp proc", "wynik ghp proc", "wynik gh p proc", "suma gh p proc", "gh p procent", "ghp procent", "wynik ghp procent", "wynik gh p procent", "suma gh p procent"}},
                {"gim.score.gm-p@raw", new List<string> {"gm p", "wynik gm p", "suma gm p", "wynik gm p punkty"}},
                {"gim.score.gm-p@percent", new List<string> {"gm p proc", "wynik gm p proc", "suma gm p proc", "gm p procent", "wynik gm p procent", "suma gm p procent"}},
                {"gim.score.gm-m@raw", new List<string> {"gm m", "gmm", "wynik gmm", "wynik gm m", "suma gm m", "wynik gm m punkty" }},
                {"gim.score.gm-m@percent", new List<string> {"gm m proc", "gmm proc", "wynik gmm proc", "wynik gm m proc", "suma gm m proc", "gm m procent", "gmm procent", "wynik gmm procent", "wynik gm m procent", "suma gm m procent" }},
                {"gim.dyslexia", new List<string> {"dysgim", "dys", "dysleksja gim", "dysleksja g", "dys g", "dys gim", "d gim", "dysl gim", "dysl g", "dysleksja gimnazjum"}},
                {"sp.dyslexia", new List<string> {"dyssp", "dysleksja sp", "dysleksja sp", "dys sp", "d sp", "dysl sp", "dysl sp", "dysl spr", "dysl s", "dys s", "d s", "dysleksja s", "dys p", "dysl p", "dysleksja sp ", "dys", "d", "dysl", "dysleksja"}},
                {"mat.dyslexia", new List<string> {"dysmat", "dysleksja mat", "dysleksja matura", "dysleksja m", "dys m", "dys mat", "d mat", "dysl mat", "dysl m", "dys matura", "dysl matura", "dysleksja matura", "dysl lo", "dysl t", "dys lo", "dys t", "d lo", "d t", "dysleksja lo", "dysleksja t"}},
                {"mat.score.mma-p@raw", new List<string> {"mma p", "mmap", "matura mat p", "matematyka podstawowa", "matematyka p", "mmat p", "wynik mmap", "wynik mma p", "wynik matura p", "mat p", "wynik mma p punkty", "wynik m mat p"}},
                {"mat.score.mma-r@raw", new List<string> {"mma r", "mmar", "matura mat r", "matematyka rozszerzona", "matematyka r", "mmat r", "wynik mmar", "wynik mma r", "wynik matura r", "mat r", "wynik mma r punkty", "wynik m mat r"}},
                {"mat.score.mma-p@percent", new List<string> {"mma p proc", "mmap proc", "matura mat p proc", "wynik mmap proc", "wynik mma p proc", "wynik matura p proc", "mma p procenty", "mmap procenty", "matura mat p procenty", "wynik mmap procenty", "wynik mma p procenty", "wynik matura p procenty"}},
                {"mat.score.mma-r@percent", new List<string> {"mma r proc", "mmar proc", "matura mat r proc", "wynik mmar proc", "wynik mma r proc", "wynik matura r proc", "mma r procenty", "mmar procenty", "matura mat r procenty", "wynik mmar procenty", "wynik mma r procenty", "wynik matura r procenty"}},
                {"mat.gim_year", new List<string> {"rok g", "g rok", "rok gim", "gim rok", "rok pisania egzaminu gimnazjalnego"}},
                {"obut.score.obut.pol@raw", new List<string> {"obut p", "obut pol", "obut polski", "obut j.polski", "wynik obut j. polski punkty"}},
                {"obut.score.obut.mat@raw", new List<string> {"obut m", "obut mat", "obut matematyka", "wynik obut matematyka punkty"}},
                {"common.importer.schooltype", new List<string> {"typ szkoly" } }
            };

            SchoolTypeMapping = new Dictionary<string, IList<string>>()
            {
                {"common.importer.schooltype.sp", new List<string> {"sp", "podstawowka", "podstawowa", "szkola podstawowa"}},
                {"common.importer.schooltype.gim", new List<string> {"g", "gim", "gimnazjum"}},
                {"common.importer.schooltype.technikum", new List<string> {"t", "technikum"}},
                {"common.importer.schooltype.lo", new List<string> {"lo", "l", "liceum"}}
            };

            SuggestionDictionary = new Dictionary<string, string>();
            // If an alias is listed under two trait ids, the indexer overwrites and the alias
            // keeps whichever key is enumerated last. For example, "dys" is listed under both
            // gim.dyslexia and sp.dyslexia, so it resolves to just one of them. A repeat within
            // one list only rewrites the same entry.
            foreach (var kvp in TraitToColumnsMappings)
            {
                foreach (var value in kvp.Value)
                {
                    SuggestionDictionary[value] = kvp.Key;
                }
            }

            _schoolTypeDictionary = new Dictionary<string, string>();
            // Same inversion as above, for school type values.
            foreach (var kvp in SchoolTypeMapping)
            {
                foreach (var value in kvp.Value)
                {
                    _schoolTypeDictionary[value] = kvp.Key;
                }
            }
        }

        /// <summary>
        /// Builds the column-to-trait map. Columns that do not resolve, or that resolve to an id
        /// absent from allTraits, are left out, so the result may be smaller than columns and is
        /// empty for an empty list. Keys are the column names as given, not normalized: "
        /// Kod_Ucznia " stays the key while matching happens on "kod ucznia".
        /// </summary>
        public IDictionary<string, IStaticTrait> SuggestTraits(IList<string> columns, IList<IStaticTrait> allTraits)
        {
            var dictionary = new Dictionary<string, IStaticTrait>();

            foreach (var column in columns)
            {
                string id = ResolveColumn(column);
                if (id == null)
                {
                    continue;
                }

                // Linear search for each column; if allTraits holds several traits with the same
                // ID, the first one wins.
                var trait = allTraits.FirstOrDefault(t => t.ID == id);

                if (trait != null)
                {
                    // A repeated column name maps to the same trait again and overwrites its own
                    // entry.
                    dictionary[column] = trait;
                }
            }

            return dictionary;
        }

        /// <summary>
        /// Normalizes a header or cell value and returns the matching id, or null when the text is
        /// not a known alias. column must not be null, because Trim is called on it first. With
        /// isSchoolTypeBeingResolved set, only school type aliases are searched; otherwise only
        /// trait aliases. So "sp" gives sp.score@raw or common.importer.schooltype.sp depending on
        /// the flag.
        /// </summary>
        public static string ResolveColumn(string column, bool isSchoolTypeBeingResolved = false)
        {
            // Lowercasing comes before the replacements, so an uppercase 'Ł' becomes 'ł' and is
            // then mapped to 'l'. Letters outside the list, such as 'ó', stay as they are.
            var sb = new StringBuilder(column.Trim().ToLowerInvariant());

            sb.Replace('_', ' ')
                .Replace('-', ' ')
                .Replace('ą', 'a')
                .Replace('ć', 'c')
                .Replace('ę', 'e')
                .Replace('ł', 'l')
                .Replace('ń', 'n')
                .Replace('ś', 's')
                .Replace('ź', 'z')
                .Replace('ż', 'z')
                .Replace('(', ' ')
                .Replace(')', ' ');

            column = sb.ToString().Trim();
            // Worked example: "Wynik (GH-H)" becomes "wynik (gh-h)", then "wynik  gh h " after the
            // replacements, then "wynik  gh h" after the trim. The regex then collapses the double
            // space to give "wynik gh h", which maps to gim.score.gh-h@raw.
            column = Regex.Replace(column, @"\s+", " ");

            string id;
            if (!isSchoolTypeBeingResolved)
            {
                if (SuggestionDictionary.TryGetValue(column, out id))
                {
                    return id;
                }
            }
            else
            {
                if (_schoolTypeDictionary.TryGetValue(column, out id))
                {
                    return id;
                }
            }

            return null;
        }
    }
}
