/*
 * Tests the DTE-backed Project, ProjectItemProxy and Solution against Moq mocks of EnvDTE
 * collections and items, which count from 1 as DTE does. The builders give each mocked item one
 * file path, a kind GUID and a child collection. The facts check lookup by name, how EnsureFolder
 * and EnsureFile choose between an existing item, a file system entry and a new one, kind naming,
 * and solution lookup.
 */
using System;
using System.IO;
using System.Linq;
using EnvDTE;
using Microsoft.VisualStudio;
using Moq;
using Norrovio.OntologyDesigner.IdeAccess;
using Xunit;
using Project = Norrovio.OntologyDesigner.IdeAccess.Project;
using Solution = Norrovio.OntologyDesigner.IdeAccess.Solution;

namespace Norrovio.OntologyDesigner.Tests
{
    public class IdeAccessTests : TempDirectoryTest
    {
        /// <summary>
        /// Kind strings in the braced GUID format that DTE items report.
        /// </summary>
        private static readonly string FileKind = VSConstants.GUID_ItemType_PhysicalFile.ToString("B");
        private static readonly string FolderKind = VSConstants.GUID_ItemType_PhysicalFolder.ToString("B");

        private static Mock<ProjectItems> Items(params ProjectItem[] children)
        {
            // Unset members such as AddFolder and AddFromFile return mocks instead of null, so the
            // calls under test succeed and can be verified later.
            var items = new Mock<ProjectItems> { DefaultValue = DefaultValue.Mock };
            items.Setup(i => i.Count).Returns(children.Length);
            // DTE collections are 1-based: index 1 returns the first child.
            items.Setup(i => i.Item(It.IsAny<object>())).Returns((object index) => children[(int)index - 1]);
            return items;
        }

        private static ProjectItem Item(string kind, string path, Mock<ProjectItems> children = null)
        {
            var item = new Mock<ProjectItem>();
            item.Setup(i => i.Kind).Returns(kind);
            item.Setup(i => i.FileCount).Returns(1);
            // Only index 1 yields the path, matching FileCount of 1.
            item.Setup(i => i.get_FileNames(It.IsAny<short>())).Returns((short index) => new[] { path }[index - 1]);
            item.Setup(i => i.ProjectItems).Returns((children ?? Items()).Object);
            return item.Object;
        }

        private static EnvDTE.Project DteProject(string name, params ProjectItem[] children)
        {
            var project = new Mock<EnvDTE.Project>();
            project.Setup(p => p.Name).Returns(name);
            project.Setup(p => p.ProjectItems).Returns(Items(children).Object);
            return project.Object;
        }

        [Fact]
        public void ProjectFindsItemsByFileNameIgnoringCase()
        {
            var project = new Project(DteProject("Site", Item(FolderKind, "/site/Definitions"), Item(FileKind, "/site/Test.definition")));

            // FileName(0) gives the last segment of the first file path, and the lookup matches
            // the file name regardless of case.
            Assert.Equal("Test.definition", project.GetItem("test.DEFINITION").FileName(0));
            // No match gives null, not an exception.
            Assert.Null(project.GetItem("Other.definition"));
        }

        [Fact]
        public void EnsureFolderUsesTheItemOrTheDirectoryOrMakesAFolder()
        {
            var items = Items(Item(FolderKind, Root + "/a/Folder/Existing"), Item(FileKind, Root + "/a/Folder/File"));
            var folder = new ProjectItemProxy(Item(FolderKind, Root + "/a/Folder", items));
            // the code joins with "\\": on Windows a path below Folder, here a name in Root
            var onDisk = Root + "/a\\Folder\\";

            // A matching child is returned, and its directory is created on disk under the
            // requested name.
            Assert.Equal("Folder", folder.EnsureFolder("existing").Kind);
            Assert.True(Directory.Exists(onDisk + "existing"));

            Directory.CreateDirectory(onDisk + "OnDisk");
            folder.EnsureFolder("OnDisk");
            // A directory that exists on disk but not in the project is added from that path.
            items.Verify(i => i.AddFromDirectory(onDisk + "OnDisk"));

            folder.EnsureFolder("New");
            // With neither, a folder is added by name, passing the folder kind upper-cased.
            items.Verify(i => i.AddFolder("New", FolderKind.ToUpperInvariant()));

            // A file with that name is not accepted as a folder, and an empty name is rejected as
            // an argument.
            Assert.Throws<InvalidOperationException>(() => folder.EnsureFolder("File"));
            Assert.Throws<ArgumentException>(() => folder.EnsureFolder(""));
        }

        [Fact]
        public void EnsureFileUsesTheItemOrTheFileOrMakesAFile()
        {
            var items = Items(Item(FileKind, Root + "/a/Folder/Existing.xml"), Item(FolderKind, Root + "/a/Folder/Sub"));
            var folder = new ProjectItemProxy(Item(FolderKind, Root + "/a/Folder", items));
            var onDisk = Root + "/a\\Folder\\";

            Assert.Equal("File", folder.EnsureFile("Existing.xml").Kind);
            Assert.True(File.Exists(onDisk + "Existing.xml"));

            File.WriteAllText(onDisk + "OnDisk.xml", "<kept />");
            folder.EnsureFile("OnDisk.xml");
            items.Verify(i => i.AddFromFile(onDisk + "OnDisk.xml"));
            // Adding a file that already exists leaves its content untouched.
            Assert.Equal("<kept />", File.ReadAllText(onDisk + "OnDisk.xml"));

            folder.EnsureFile("New.xml");
            items.Verify(i => i.AddFromFile(onDisk + "New.xml"));
            // A missing file is both created on disk and added from its path.
            Assert.True(File.Exists(onDisk + "New.xml"));

            // A folder with that name is not accepted as a file.
            Assert.Throws<InvalidOperationException>(() => folder.EnsureFile("Sub"));
        }

        [Fact]
        public void AFileHasNoSubitems()
        {
            var file = new ProjectItemProxy(Item(FileKind, "/site/Test.definition"));

            // A file has no children, so index lookup, name lookup and EnsureFile all throw rather
            // than return null.
            Assert.Throws<InvalidOperationException>(() => file.GetItem(0));
            Assert.Throws<InvalidOperationException>(() => file.GetItem("x"));
            Assert.Throws<InvalidOperationException>(() => file.EnsureFile("x"));
        }

        [Theory]
        [InlineData("{6BB5F8EE-4483-11D3-8BCF-00C04F8EC28C}", "File")]
        [InlineData("{6BB5F8EF-4483-11D3-8BCF-00C04F8EC28C}", "Folder")]
        [InlineData("{6BB5F8F0-4483-11D3-8BCF-00C04F8EC28C}", "VirtualFolder")]
        [InlineData("{EA6618E8-6E24-4528-94BE-6889FE16485C}", "Subproject")]
        [InlineData("{00000000-0000-0000-0000-000000000000}", "Unknown")]
        public void KindNamesTheItemType(string guid, string kind)
        {
            // Kind turns the item's GUID into the name paired with it in each case.
            Assert.Equal(kind, new ProjectItemProxy(Item(guid, "/site/x")).Kind);
        }

        [Fact]
        public void SolutionFindsProjectsByNameAndIndex()
        {
            var projects = new[] { DteProject("Site"), DteProject("Web") };
            var dteProjects = new Mock<Projects>();
            // Name lookup has to enumerate Projects, since Item here accepts only integer indexes.
            dteProjects.As<System.Collections.IEnumerable>().Setup(p => p.GetEnumerator()).Returns(() => projects.GetEnumerator());
            var dteSolution = new Mock<EnvDTE.Solution>();
            dteSolution.Setup(s => s.Projects).Returns(dteProjects.Object);
            dteSolution.Setup(s => s.Count).Returns(projects.Length);
            dteSolution.Setup(s => s.Item(It.IsAny<object>())).Returns((object index) => projects[(int)index - 1]);
            var solution = new Solution(dteSolution.Object);
            var fallback = new Project(DteProject("Fallback"));

            Assert.Equal("Web", solution.GetItem("Web", fallback).Name);
            // An unknown name returns the very fallback instance passed in.
            Assert.Same(fallback, solution.GetItem("Other", fallback));
            // Unlike DTE, GetItem(int) counts from 0: index 1 is the second project, Web, and with
            // two projects both 2 and -1 are out of range.
            Assert.Equal("Web", solution.GetItem(1).Name);
            Assert.Throws<ArgumentOutOfRangeException>(() => solution.GetItem(2));
            Assert.Throws<ArgumentOutOfRangeException>(() => solution.GetItem(-1));
        }
    }
}
