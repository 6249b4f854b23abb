/*
 * Tests Document and BaseDefinition against small files written to a temp directory. Edits to a
 * loaded definition are saved around its existing whitespace and comment, and saving to a path
 * moves Filename. A file that fails to load is named in the thrown error, and ScriptRepository
 * keeps a script's text unchanged.
 */
using System;
using System.IO;
using System.Linq;
using Moq;
using Norrovio.OntologyDesigner.Base.Ontology;
using Norrovio.OntologyDesigner.Common;
using Norrovio.OntologyDesigner.IdeAccess;
using Norrovio.OntologyDesigner.Specialized.Scripts;
using Norrovio.Utils.Helpers;
using Xunit;

namespace Norrovio.OntologyDesigner.Tests
{
    public class DocumentTests : TempDirectoryTest
    {
        /// <summary>
        /// Writes a definition with a comment and indentation, a template with two sections, and
        /// three side files; the parameters choose which native and setting files the Document
        /// loads.
        /// </summary>
        private Document Open(string nativeName = "Native.definition", string settingsName = "SettingDefinitions.xml")
        {
            var definition = Write("Test.definition",
                "<Definition>\n  <!-- kept -->\n  <PropertyClasses>\n    <PropertyClass Name=\"Title\" />\n  </PropertyClasses>\n</Definition>");
            var template = Write("Article.templatedefinition",
                "<Definition><PropertyClasses><PropertyClass Name=\"Body\" /></PropertyClasses><ContentClasses><ContentClass Name=\"Article\" /></ContentClasses></Definition>");
            Write("Native.definition", "<Definition Type=\"Native\"><ContentClasses /></Definition>");
            Write("SettingDefinitions.xml", "<SettingDefinitions />");
            // Lacks its closing tag, so loading it as XML fails.
            Write("Broken.xml", "<SettingDefinitions>");
            return new Document(definition, new[] { template }, Path.Combine(Root, nativeName), Path.Combine(Root, settingsName),
                new Project(new Mock<EnvDTE.Project>().Object));
        }

        [Fact]
        public void EditsAreSavedAndTheFileCanBeSavedAsAndRenamed()
        {
            using (var document = Open())
            {
                var definition = document.Definition;
                // Items come out in section order, so index 0 is the Body property class and index
                // 1 the Article content class.
                var templateItems = document.Templates.Single().Sections.SelectMany(BaseDefinition.GetItems).ToList();
                definition.AddItem(templateItems[0]);
                var article = definition.AddItem(templateItems[1]);
                definition.SetAttribute(article, "Name", "News");
                Assert.True(definition.Changed);

                document.Save();
                Assert.False(definition.Changed);
                // Body is appended after the whitespace that precedes </PropertyClasses>, so the
                // old indent stays before it; the definition had no ContentClasses, so that
                // section is appended after the final newline and holds the renamed item.
                Assert.Equal("<Definition>\n  <!-- kept -->\n  <PropertyClasses>\n    <PropertyClass Name=\"Title\" />\n  " +
                    "<PropertyClass Name=\"Body\" /></PropertyClasses>\n<ContentClasses><ContentClass Name=\"News\" /></ContentClasses></Definition>",
                    File.ReadAllText(document.Filename));

                var copy = Path.Combine(Root, "Copy.definition");
                document.Save(copy);
                Assert.Equal(copy, document.Filename);
                // Nothing was edited since the first save, so the copy's text equals the original
                // file's.
                Assert.Equal(File.ReadAllText(Path.Combine(Root, "Test.definition")), File.ReadAllText(copy));

                document.Rename(Path.Combine(Root, "Renamed.definition"));
                Assert.Equal(Path.Combine(Root, "Renamed.definition"), document.Filename);
            }
        }

        [Theory]
        [InlineData("Missing.definition", "SettingDefinitions.xml")]
        [InlineData("Native.definition", "Broken.xml")]
        public void AFileThatCannotBeLoadedIsNamed(string nativeName, string settingsName)
        {
            // Files load in constructor order: a missing native file fails before the settings are
            // read, while Broken.xml fails only after the native file has loaded.
            var ex = Assert.Throws<InvalidOperationException>(() => Open(nativeName, settingsName));

            var lines = ExceptionHelper.GetNestedMessages(ex).Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            // Two lines: the wrapper naming whichever path broke, then the inner exception's own
            // message.
            Assert.Equal(new[] { "Cannot load " + Path.Combine(Root, nativeName == "Native.definition" ? settingsName : nativeName), ex.InnerException.Message }, lines);
        }

        [Fact]
        public void ScriptRepositoryKeepsTheScriptsText()
        {
            ScriptRepository.LoadFromFile(Write("ModelGeneration.py", "print('model')\n"));

            Assert.Equal("print('model')\n", ScriptRepository.Script);
        }
    }
}
