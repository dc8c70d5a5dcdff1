using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using LORVAVEX.Core.Messages;
using LORVAVEX.Core.Models;
using LORVAVEX.Core.Workspace;
using LORVAVEX.Modules.Workspace;
using LORVAVEX.Modules.Workspace.Version;
using LORVAVEX.Modules.Workspace.Workspace.PanelSelection;
using Microsoft.Practices.Prism.Events;
using Xunit;

namespace LORVAVEX.Tests
{
    /// <summary>
    /// The workspace's parts that touch no WPF type: the list of recently used projects and the
    /// release notes shown on the welcome pane.
    /// </summary>
    [Collection(WorkspaceTests.RecentProjectsFile)]
    public class WorkspaceTests : IDisposable
    {
        /// <summary>
        /// RecentlyUsedProjects.Filepath is static, so the tests that change it run one at a time.
        /// </summary>
        public const string RecentProjectsFile = "RecentProjectsFile";

        private readonly string _originalFilepath;
        private readonly string _file;

        public WorkspaceTests()
        {
            _originalFilepath = RecentlyUsedProjects.Filepath;
            _file = Path.Combine(Path.GetTempPath(), "lorvavex-recent-" + Guid.NewGuid().ToString("N"));
            RecentlyUsedProjects.Filepath = _file;
        }

        public void Dispose()
        {
            RecentlyUsedProjects.Filepath = _originalFilepath;
            if (File.Exists(_file)) File.Delete(_file);
        }

        /// <summary>
        /// Project's constructor makes a list of PanelModel, a type that cannot load under Mono (it
        /// holds a BitmapImage), so the project is made without it: StoreProjectData reads only
        /// Name and Filename.
        /// </summary>
        private static void Store(string name, string filename)
        {
            var project = (Project)FormatterServices.GetUninitializedObject(typeof(Project));
            project.Name = name;
            project.Filename = filename;
            RecentlyUsedProjects.StoreProjectData(project);
        }

        [Fact]
        public void MissingFileGivesAnEmptyListAndIsCreated()
        {
            Assert.Empty(RecentlyUsedProjects.GetMRUProjects());
            Assert.True(File.Exists(_file));
        }

        [Fact]
        public void NewestProjectComesFirst()
        {
            Store("Wiosna", "/d/wiosna.prj");
            Store("Lato", "/d/lato.prj");
            Store("Jesień", "/d/jesien.prj");

            var projects = RecentlyUsedProjects.GetMRUProjects();

            Assert.Equal(new[] { "Jesień", "Lato", "Wiosna" }, projects.Select(p => p.Name));
            Assert.Equal(new[] { "/d/jesien.prj", "/d/lato.prj", "/d/wiosna.prj" }, projects.Select(p => p.FilePath));
        }

        [Fact]
        public void StoringAProjectAgainMovesItToTheFrontWithoutADuplicate()
        {
            Store("Wiosna", "/d/wiosna.prj");
            Store("Lato", "/d/lato.prj");
            Store("Wiosna 2", "/d/wiosna.prj");

            var projects = RecentlyUsedProjects.GetMRUProjects();

            Assert.Equal(new[] { "/d/wiosna.prj", "/d/lato.prj" }, projects.Select(p => p.FilePath));
            Assert.Equal("Wiosna 2", projects[0].Name);
            Assert.True(projects[0].LastAccess >= projects[1].LastAccess);
        }

        [Fact]
        public void UnreadableFileIsResetToAnEmptyList()
        {
            File.WriteAllText(_file, "to nie jest lista projektów");

            Assert.Empty(RecentlyUsedProjects.GetMRUProjects());
            // The file now holds an empty list, which reads back without error.
            Assert.Empty(RecentlyUsedProjects.GetMRUProjects());

            Store("Wiosna", "/d/wiosna.prj");
            Assert.Equal("Wiosna", RecentlyUsedProjects.GetMRUProjects().Single().Name);
        }

        [Fact]
        public void VersionsAreListedNewestFirst()
        {
            var names = VersionInfoList.VersionInfos.Select(v => v.VersionName).ToArray();

            Assert.Equal(new[] { "1.4.1", "1.4.0", "1.3.9", "1.3.7", "1.3.6", "1.3.4", "1.3.3", "1.3.0", "1.2.8", "1.2.7", "1.2.6", "1.2.0", "1.1.3" }, names);
        }

        [Fact]
        public void EachVersionHasItsTitleAndNotes()
        {
            foreach (var info in VersionInfoList.VersionInfos)
            {
                Assert.Equal("Nowości w wersji " + info.VersionName + ":", info.VersionTitle);
                Assert.NotEmpty(info.NewFunctionalityList);
                Assert.NotEmpty(info.EnhancementList);
                Assert.DoesNotContain(info.NewFunctionalityList.Concat(info.EnhancementList), line => line.Contains("\r") || line.Contains("\n"));
            }

            var oldest = VersionInfoList.VersionInfos.Last();
            Assert.Equal(new[] { "Moduł maturalny" }, oldest.NewFunctionalityList);
        }
    }

    /// <summary>
    /// The Analyses tab composed as the program composes it. The WorkspaceController, which on PanelCreatedEvent
    /// adds the panel to the project (into the message's group, or the root group), cannot load under Mono (its
    /// fields hold AvalonDock tabs and a MetroWindow), so the test ends at the event it receives.
    /// </summary>
    [Collection(Composition.Collection)]
    public class PanelSelectionTests
    {
        [Fact]
        public void AnalysesTabOffersEveryProvidersPanelTypeAndCreatesTheChosenOne()
        {
            var container = ProjectTests.Compose();
            var offered = container.GetExportedValues<IPanelProvider>().SelectMany(p => p.PanelInfos).ToList();
            var directory = new PanelsDirectory();

            Assert.Equal(offered, directory.PanelTypes.SelectMany(g => g).OrderBy(offered.IndexOf));
            Assert.All(directory.PanelTypes, g => Assert.All(g, info => Assert.Equal(g.Key, info.Category)));

            PanelCreatedMsg created = null;
            container.GetExportedValue<IEventAggregator>().GetEvent<PanelCreatedEvent>().Subscribe(msg => created = msg);
            var chosen = offered.Last();
            directory.CreatePanel.Execute(chosen);

            Assert.IsType(chosen.ContextType, created.Panel);
            Assert.Null(created.Group);
        }
    }
}
