/*
 * Checks the panels' CSV and HTML table builders and the measure selector view model. The selector
 * tests go through BuildSelector, which writes category prefixes and measures into TestParts'
 * static fields and then composes TestParts, TestStatistics and TestRegistry, whose exports read
 * those fields on each access. The fields are shared by every test, so the class runs in the
 * Composition collection, and each selector test calls BuildSelector before it creates or queries
 * a selector. Describe turns the selector's tree of categories and measures into one bracketed
 * string, so a single assertion compares the whole nesting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Models.GroupMeasures;
using LORVAVEX.Core.Models.Traits;
using LORVAVEX.Panels.Other;
using Xunit;

namespace LORVAVEX.Tests
{
    [Collection(Composition.Collection)]
    public class PanelsTests
    {
        /// <summary>
        /// A measure with a fixed ID and availability that computes nothing: GetMeasure returns
        /// null, and IsAvailableFor returns the constructor's flag whatever school type or year it
        /// is given, so the availability tests set the outcome directly.
        /// </summary>
        private class FakeMeasure : IGroupMeasure
        {
            public FakeMeasure(string id, bool available = true)
            {
                ID = id;
                Name = "Miernik " + id;
                Available = available;
            }

            public string Name { get; private set; }
            public string ID { get; private set; }
            public bool Available { get; private set; }

            public object GetMeasure(IStudentGroup group, Action<Issue> issueCallback, object context)
            {
                return null;
            }

            public bool IsAvailableFor(SchoolType schoolType, int year)
            {
                return Available;
            }
        }

        /// <summary>The measures and trait categories the selector finds through the locator.</summary>
        public class TestParts
        {
            /// <summary>
            /// Empty arrays by default. First reads Measures[0], so BuildSelector needs at least
            /// one measure; every call in this class passes three or four.
            /// </summary>
            public static IGroupMeasure[] Measures = new IGroupMeasure[0];
            public static string[] CategoryPrefixes = new string[0];

            // The first measure comes as a group measure, the rest as descriptive statistics.
            [Export(typeof(IGroupMeasure))]
            public IGroupMeasure First { get { return Measures[0]; } }
        }

        /// <summary>
        /// Exported as IDescriptiveStatistics. Together with TestParts.First, which is the first
        /// measure, each measure passed to BuildSelector reaches the selector once.
        /// </summary>
        [Export(typeof(IDescriptiveStatistics))]
        public class TestStatistics : IDescriptiveStatistics
        {
            public IEnumerable<IGroupMeasure> AvailableStatistics
            {
                // Read on every access, so it reflects what BuildSelector last stored; for ABx,
                // Ay, z, Cq this yields Ay, z, Cq.
                get { return TestParts.Measures.Skip(1); }
            }

            public IEnumerable<Type> GetPossibleTypes
            {
                get { return new Type[0]; }
            }
        }

        /// <summary>
        /// Exported as ITraitRegistry with no traits or groupings; only TraitCategories carries
        /// data, one category per prefix.
        /// </summary>
        [Export(typeof(ITraitRegistry))]
        public class TestRegistry : ITraitRegistry
        {
            public ITrait this[string traitID] { get { return null; } }
            public IEnumerable<ITrait> Traits { get { return new ITrait[0]; } }
            public IEnumerable<IStaticTrait> StaticTraits { get { return new IStaticTrait[0]; } }
            public IEnumerable<IStudentGrouping> StudentGroupings { get { return new IStudentGrouping[0]; } }

            public IEnumerable<TraitCategory> TraitCategories
            {
                // Prefix "AB" becomes a category named "Kategoria AB" with IDPrefix "AB"; a new
                // list is built on every read.
                get { return TestParts.CategoryPrefixes.Select(p => new TraitCategory { Name = "Kategoria " + p, IDPrefix = p }).ToList(); }
            }
        }

        /// <summary>
        /// The order matters: the static fields are set before composing so the parts see this
        /// test's data, and the selector is created after composing so it finds those parts.
        /// </summary>
        private static MeasureSelectorViewModel BuildSelector(string[] categories, params IGroupMeasure[] measures)
        {
            TestParts.CategoryPrefixes = categories;
            TestParts.Measures = measures;
            // Only the three nested test classes are passed as parts, so the selector sees just
            // the measures and categories this test supplies.
            Composition.Compose(new Type[0], typeof(TestParts), typeof(TestStatistics), typeof(TestRegistry));
            return new MeasureSelectorViewModel();
        }

        /// <summary>
        /// A measure shows as its ID, a category (an internal MeasureCategory) as "[prefix: children]".
        /// </summary>
        private static string Describe(object item)
        {
            var selection = item as MeasureSelection;
            if (selection != null)
                return selection.Measure.ID;
            // Any item that is not a MeasureSelection is read as a category by reflection; if it
            // lacks an ID or NestedMeasures property, GetProperty returns null and this line
            // throws.
            var id = (string)item.GetType().GetProperty("ID").GetValue(item, null);
            var nested = (IEnumerable)item.GetType().GetProperty("NestedMeasures").GetValue(item, null);
            // Recurses into the nested items, so a category inside a category prints as "[A: Ay,
            // [AB: ABx]]".
            return "[" + id + ": " + string.Join(", ", nested.Cast<object>().Select(Describe)) + "]";
        }

        private static string Describe(IEnumerable<object> items)
        {
            // Top-level items are joined with ", " and get no brackets of their own.
            return string.Join(", ", items.Select(Describe));
        }

        [Fact]
        public void CsvBuilder_WritesHeaderThenRowsInOrder_SeparatedBySemicolons()
        {
            var csv = new CsvBuilder();
            csv.AddHeader(new[] { "Nazwa grupy", "Liczba uczniów", "Średnia" });
            csv.AddRow(new[] { "1A", "25", "101,5" }, new[] { "klasa 1A" });
            csv.AddRow(new[] { "1B", "23", "-" }, new[] { "klasa 1B" });

            var nl = Environment.NewLine;
            // Cells are joined with ';' and every line, the last included, ends with
            // Environment.NewLine; the second argument of AddRow does not appear in the CSV, and
            // "-" is written as given.
            Assert.Equal("Nazwa grupy;Liczba uczniów;Średnia" + nl + "1A;25;101,5" + nl + "1B;23;-" + nl, csv.Content.ToString());

            // A new header starts a new table.
            csv.AddHeader(new[] { "x" });
            // Only "x" remains, so the earlier header and rows are gone rather than appended to.
            Assert.Equal("x" + nl, csv.Content.ToString());
        }

        [Fact]
        public void HtmlBuilder_WritesHeaderThenRows_WithTheDescriptionAsTheFirstCellsTitle()
        {
            // The calls CalculateAndRenderTable makes, in its order; text is HTML-encoded (WebUtility
            // writes Latin-1 letters such as ó as numeric references).
            var html = new HtmlBuilder();
            html.Clear();
            html.AddHeader(new[] { "Nazwa grupy", "Liczba uczniów", "A<B" });
            html.AddRow(new[] { "1A", "25", "101,5" }, new[] { "klasa \"1A\"" });

            // Only the first cell of a row carries the title attribute, made from the row's
            // description with quotes encoded as &quot;; the header row and each data row end with
            // Environment.NewLine.
            Assert.Equal("<html><head><meta charset=\"utf-8\"></head><body><table border=\"1\">" +
                "<tr><th>Nazwa grupy</th><th>Liczba uczni&#243;w</th><th>A&lt;B</th></tr>" + Environment.NewLine +
                "<tr><td title=\"klasa &quot;1A&quot;\">1A</td><td>25</td><td>101,5</td></tr>" + Environment.NewLine +
                "</table></body></html>", html.ToString());
        }

        [Fact]
        public void MeasureSelector_NestsMeasuresUnderLongestCategoryPrefix()
        {
            // Traced: ABx starts with both "A" and "AB" and goes under the longer "AB"; Ay goes
            // under "A", Cq under "C"; z matches no prefix.
            var selector = BuildSelector(new[] { "A", "AB", "C" },
                new FakeMeasure("ABx"), new FakeMeasure("Ay"), new FakeMeasure("z"), new FakeMeasure("Cq"));

            // Categories first, then measures without a category; "AB" sits inside "A".
            Assert.Equal("[A: Ay, [AB: ABx]], [C: Cq], z", Describe(selector.AvailableMeasures));
        }

        [Fact]
        public void MeasureSelector_DropsEmptyCategories_IncludingOnesHoldingOnlyEmptyCategories()
        {
            // "A" holds only the empty "AB"; "B" holds nothing.
            var selector = BuildSelector(new[] { "A", "AB", "B", "D", "E" },
                new FakeMeasure("Dx"), new FakeMeasure("Ey"), new FakeMeasure("z"));

            // So the output starts at D, and the uncategorized z still comes after the categories.
            Assert.Equal("[D: Dx], [E: Ey], z", Describe(selector.AvailableMeasures));
        }

        [Fact]
        public void MeasureSelector_FlattensASingleTopLevelCategory()
        {
            var selector = BuildSelector(new[] { "A" }, new FakeMeasure("Ax"), new FakeMeasure("Ay"), new FakeMeasure("z"));

            // With one top-level category, Ax and Ay stand at the top level beside z instead of
            // inside "[A: ...]".
            Assert.Equal("Ax, Ay, z", Describe(selector.AvailableMeasures));
        }

        [Fact]
        public void MeasureSelector_CategoryIsUnavailableWhenNoNestedMeasureIs()
        {
            // A holds only unavailable measures; in C, the single available measure Cy is enough
            // for C to count as available.
            var selector = BuildSelector(new[] { "A", "C" },
                new FakeMeasure("Ax", false), new FakeMeasure("Ay", false), new FakeMeasure("Cx", false), new FakeMeasure("Cy", true));

            // FakeMeasure ignores the school type and year, so only the flags passed above decide
            // the result.
            selector.UpdateMeasureAvailability(new List<SchoolType> { SchoolType.Liceum }, new List<int> { 2014 });

            // Two categories and no uncategorized measure here, so every top-level item has the ID
            // and Available properties this reflection reads.
            var available = selector.AvailableMeasures
                .ToDictionary(c => (string)c.GetType().GetProperty("ID").GetValue(c, null),
                              c => (bool)c.GetType().GetProperty("Available").GetValue(c, null));
            Assert.False(available["A"]);
            Assert.True(available["C"]);

            // Without school types or years nothing is filtered out.
            selector.UpdateMeasureAvailability(null, null);
            Assert.True((bool)selector.AvailableMeasures[0].GetType().GetProperty("Available").GetValue(selector.AvailableMeasures[0], null));
        }
    }
}
