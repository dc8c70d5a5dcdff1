/*
 * Runs the program's real parts end to end: importing a semicolon-separated file into a new
 * project, saving a project and opening it again, and keeping an analysis's source and filter
 * through that round trip. Each test first calls Compose, so the service locator, trait registry,
 * panel providers and event aggregator are those of the composed program. The constructor gives
 * every test instance its own temporary directory and Dispose deletes it with its contents, so
 * files written by one test are not seen by another. Import writes the CSV there and drives the
 * reader, the mapping suggestions and the importer the way the import window does.
 */
using System;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using LORVAVEX.Common;
using LORVAVEX.Common.Processor;
using LORVAVEX.Common.StudentGroupingControl;
using LORVAVEX.Common.StudentGroupingControl.Filters;
using LORVAVEX.Core.Messages;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Models.Serialization;
using LORVAVEX.Core.Models.Traits;
using LORVAVEX.Core.Services;
using LORVAVEX.Core.Workspace;
using LORVAVEX.Modules.Gimnazjum.Common;
using LORVAVEX.Modules.SP.Common.Traits;
using LORVAVEX.Modules.Gimnazjum.Model;
using LORVAVEX.Modules.Importer.Models;
using LORVAVEX.Modules.Importer.Readers;
using LORVAVEX.Modules.Matura.Exams;
using LORVAVEX.Modules.SP.Common.Exams;
using LORVAVEX.Modules.SP.OBUT.Exams;
using LORVAVEX.Panels.Other;
using Microsoft.Practices.Prism.Events;
using Xunit;

namespace LORVAVEX.Tests
{
    /// <summary>
    /// The jobs that hold a whole <see cref="Project"/>: Mono loads it through the test stand-ins for the WPF types
    /// (tests/WpfTypes).
    /// </summary>
    [Collection(Composition.Collection)]
    public class ProjectTests : IDisposable
    {
        /// <summary>
        /// The GUID in the name keeps each test instance's directory apart from those of other
        /// tests and of earlier runs.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "lorvavex-project-" + Guid.NewGuid().ToString("N"));

        public ProjectTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            // Recursive, so the files the tests wrote, such as wyniki.csv and projekt.lvx, are
            // removed too.
            Directory.Delete(_dir, true);
        }

        /// <summary>
        /// Every part of Core, Common, the modules, the importer and the panels, as the program composes them.
        /// </summary>
        internal static CompositionContainer Compose()
        {
            // The returned container lets tests ask for exports such as panel providers and the
            // event aggregator. Composing matters even when the result is ignored, because Import
            // reaches the trait registry through ServiceLocator.Current.
            return Composition.Compose(new[]
            {
                typeof(Student), typeof(EventAggregator), typeof(LORVAVEXProcessor), typeof(Model2012), typeof(GraphInfos),
                typeof(MMAExam), typeof(SPExam), typeof(OBUTExam), typeof(Importer), typeof(OtherPanelProvider)
            });
        }

        /// <summary>
        /// Reads the file through the importer as the import window does: its columns mapped by the suggestions
        /// to the registry's traits and the importer's own.
        /// </summary>
        private Project Import(string csv, ImportConfiguration configuration)
        {
            var file = Path.Combine(_dir, "wyniki.csv");
            // Code page 1250 is the Central European Windows encoding, so the Polish letters in
            // headers such as "Płeć" are stored as its single bytes.
            File.WriteAllText(file, csv, Encoding.GetEncoding(1250));
            using (var reader = new CsvImportReader { Filename = file })
            {
                // The candidate traits are the registry's static traits plus the importer's own;
                // the registry comes from the container composed last, so Compose must run before
                // Import.
                var traits = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<ITraitRegistry>().StaticTraits
                    .Concat(ImporterTraits.Traits.Cast<IStaticTrait>()).ToList();
                var columns = reader.GetColumnNames(null).ToList();
                var suggestions = new HardcodedMappingSuggestions().SuggestTraits(columns, traits);
                foreach (var column in columns)
                    configuration.ColumnMapping[column] = new TraitSelection { Column = column, SelectedTrait = suggestions[column] };
                // The school name, type and year for the new project come from the configuration
                // given by the caller.
                return new Importer { ImportConfiguration = configuration }.ImportToCleanProject(reader);
            }
        }

        [Fact]
        public void ImportReadsSchoolYearClassesStudentsAndTheirValues()
        {
            Compose();
            // Three students in classes A and B; the SP, GH and GMP columns are scores that the
            // suggestions map to the raw score traits checked below.
            var csv = "Kod ucznia;Klasa;Płeć;SP;GH;GMP\r\nA01;A;K;25;60;45\r\nA02;A;M;30;70;50\r\nB01;B;K;12;40;35\r\n";

            var project = Import(csv, new ImportConfiguration { SchoolName = "Gimnazjum nr 1", SchoolType = SchoolType.Gimnazjum, SchoolYear = 2012 });

            var school = Assert.Single(project.Schools);
            Assert.Equal("Gimnazjum nr 1", school.Name);
            Assert.Equal(SchoolType.Gimnazjum, school.Type);
            var year = Assert.Single(school.SchoolYears);
            Assert.Equal(2012, year.EndYear);
            // Symbols come from the Klasa column: A holds A01 and A02, B holds B01, giving counts
            // 2 and 1.
            Assert.Equal(new[] { 'A', 'B' }, year.Classes.Select(c => c.Symbol));
            Assert.Equal(new[] { 2, 1 }, year.Classes.Select(c => c.Students.Count));
            var student = year.Classes[0].Students.Single(s => (string)s["common.student_code"] == "A02");
            Assert.Equal(StudentSex.M, student["common.student_sex"]);
            // Scores come back as ints rather than strings: 30, 70 and 50 for A02.
            Assert.Equal(new object[] { 30, 70, 50 }, new[] { "sp.score@raw", "gim.score.gh@raw", "gim.score.gmp@raw" }.Select(t => student[t]));
            // No column holds gim.entry_potential, yet the test expects High for A02, whose SP
            // score is 30, so the import fills it in.
            Assert.Equal(PotentialEnum.High, student["gim.entry_potential"]);

            // The same file with no SchoolName set is refused with an ImporterException.
            Assert.Throws<ImporterException>(() => Import(csv, new ImportConfiguration { SchoolType = SchoolType.Gimnazjum, SchoolYear = 2012 }));
        }

        [Fact]
        public void ImportKeepsAMaturaScoreWithinTheMaximumAndRefusesOneAbove()
        {
            Compose();
            var configuration = new ImportConfiguration { SchoolName = "I LO", SchoolType = SchoolType.Liceum, SchoolYear = 2015 };

            // MMA P and MMA R map to the mma-p and mma-r raw score traits; 50 and 20 are kept as
            // given.
            var student = Import("Kod ucznia;Klasa;MMA P;MMA R\r\nA01;A;50;20\r\n", configuration).AllStudents.Single();
            Assert.Equal(50, student["mat.score.mma-p@raw"]);
            Assert.Equal(20, student["mat.score.mma-r@raw"]);

            // 51 is one above the 50 accepted earlier and is refused. A new configuration is built
            // because Import fills the ColumnMapping of the one it gets.
            Assert.Throws<ImporterException>(() => Import("Kod ucznia;Klasa;MMA P\r\nA01;A;51\r\n", new ImportConfiguration { SchoolName = "I LO", SchoolType = SchoolType.Liceum, SchoolYear = 2015 }));
        }

        [Fact]
        public void SavedProjectOpensWithItsSchoolsStudentsAndAnalyses()
        {
            var container = Compose();
            var project = new Project("Projekt");
            // The School, SchoolYear and Class are each built with their parent; the project's
            // Schools collection yields them after loading, as the asserts below check.
            var clazz = new Class(new SchoolYear(new School(SchoolType.Gimnazjum, project, "Gimnazjum nr 1"), 2012), 'C');
            // The class gets only the two traits the student receives below.
            clazz.SetTraits(clazz.TraitRegistry.StaticTraits.Where(t => t.ID == "sp.score@raw" || t.ID == "common.student_sex"));
            var student = new Student(clazz);
            student["sp.score@raw"] = 28;
            student["common.student_sex"] = StudentSex.K;
            // The table panel's info is taken from the composed providers, and CreateContext makes
            // a new model of its ContextType.
            var info = container.GetExportedValues<IPanelProvider>().SelectMany(p => p.PanelInfos).First(i => i.ContextType == typeof(TablePanel.Model));
            var panel = info.CreateContext();
            panel.Name = "Tabela";
            project.PanelModels.Add(panel);
            // The panel goes both into PanelModels and into the root group; the Assert.Same after
            // loading checks that both still hold one object.
            project.PanelModelGroupsRoot.Contents.Add(panel);
            var file = Path.Combine(_dir, "projekt.lvx");

            // SaveToFile reports success as a bool, which must be true before the file is opened
            // again.
            Assert.True(new ProjectDataContractSerializer().SaveToFile(project, file, CancellationToken.None, null, false));
            var opened = new ProjectDataContractSerializer().LoadFromFile(file, CancellationToken.None);

            Assert.Equal("Projekt", opened.Name);
            var school = Assert.Single(opened.Schools);
            Assert.Equal("Gimnazjum nr 1", school.Name);
            var openedClass = Assert.Single(Assert.Single(school.SchoolYears).Classes);
            Assert.Equal('C', openedClass.Symbol);
            var openedStudent = Assert.Single(openedClass.Students);
            Assert.Equal(28, openedStudent["sp.score@raw"]);
            Assert.Equal(StudentSex.K, openedStudent["common.student_sex"]);
            var openedPanel = Assert.Single(opened.PanelModels);
            Assert.IsType(info.ContextType, openedPanel);
            Assert.Equal("Tabela", openedPanel.Name);
            Assert.Same(openedPanel, Assert.Single(opened.PanelModelGroupsRoot.Contents));

            // Without a dialog service to tell the user, the error handler hands the error on.
            File.WriteAllText(file, "not a project");
            Assert.Throws<SerializationException>(() => new ProjectDataContractSerializer().LoadFromFile(file, CancellationToken.None));
        }

        [Fact]
        public void SavedAnalysisOverAYearKeepsItsClassFilterAndItsSourcesGuidName()
        {
            var container = Compose();
            var project = new Project("Projekt");
            var year = new SchoolYear(new School(SchoolType.Gimnazjum, project, "Gimnazjum nr 1"), 2012);
            // "AAB" makes two students in class A, the second reusing the class found by
            // FirstOrDefault, and one in class B.
            foreach (var symbol in "AAB")
                new Student(year.Classes.FirstOrDefault(c => c.Symbol == symbol) ?? new Class(year, symbol));
            var info = container.GetExportedValues<IPanelProvider>().SelectMany(p => p.PanelInfos).First(i => i.ContextType == typeof(TablePanel.Model));
            var panel = (TablePanel.Model)info.CreateContext();
            project.PanelModels.Add(panel);
            var viewModel = new StudentGroupingControlViewModel(panel.GroupingModel);
            // Adding the year as a source must offer a grouping by class, which the Contains check
            // confirms.
            viewModel.AddSource(year);
            Assert.Contains(viewModel.StudentGroupings, g => g is ModelGroups.ClassGrouping);
            // The class trait is the one FilterCreatorViewModel offers for the given source under
            // the ID filtercreator.class.
            var classTrait = new FilterCreatorViewModel(new ITrait[0], new IStudentSource[] { year }).Traits.Single(t => t.ID == "filtercreator.class");
            var classA = year.Classes[0].Label;
            viewModel.AddFilter(new Filter(classTrait, Operation.EqualsTo, classA, false));
            // The GuidName of the source group is read before saving so that it can be compared
            // with the loaded one.
            var guidName = ((SourceStudentGroup)panel.GroupingModel.Sources.Single()).GuidName;
            Assert.NotNull(guidName);
            var file = Path.Combine(_dir, "projekt.lvx");

            Assert.True(new ProjectDataContractSerializer().SaveToFile(project, file, CancellationToken.None, null, false));
            // ProjectOpeningEvent is published on the composed aggregator before the saved file is
            // loaded.
            container.GetExportedValue<IEventAggregator>().GetEvent<ProjectOpeningEvent>().Publish(new ProjectOpeningMsg());
            var opened = (TablePanel.Model)new ProjectDataContractSerializer().LoadFromFile(file, CancellationToken.None).PanelModels.Single();

            var source = (SourceStudentGroup)opened.GroupingModel.Sources.Single();
            Assert.Equal(guidName, source.GuidName);
            var filter = (Filter)opened.GroupingModel.Filters.Single();
            // Of the three students only the two in class A pass the loaded filter, so its class
            // value still matches the loaded students.
            Assert.Equal(new[] { 'A', 'A' }, source.Students.Where(filter.Predicate).Select(s => s.Class.Symbol));
            // Editing the loaded filter offers the sources' classes and keeps its value.
            var editor = new FilterCreatorViewModel(new ITrait[0], new[] { source.Source }, (Filter)filter.Clone());
            // The editor offers the labels of the year's classes, A and B, though it was given
            // only the loaded source, and it keeps A's label as its value.
            Assert.Equal(year.Classes.Select(c => c.Label), ((FilterCreatorViewModel.IFilterCreatorMetaTrait)editor.Trait).Values);
            Assert.Equal(classA, editor.Value);
        }
    }
}
