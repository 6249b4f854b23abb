using System;
using System.Collections.Generic;
using System.Linq;
using Norrovio.OntologyDesigner.Base.Ontology;
using Norrovio.OntologyDesigner.Common.EditorDependencies;
using Norrovio.Utils.Helpers;

namespace Norrovio.OntologyDesigner.Common
{
    /// <summary>
    /// Represents the definition being edited, together with the native definition that
    /// it builds on, the templates whose items can be added to it and the setting
    /// definitions of its project.
    /// </summary>
    public class Document : IDisposable
    {
        public Document(string filename, IEnumerable<string> templatePaths, string nativeDefinitionPath, string settingDefinitionPath, IProject project)
        {
            Filename = filename;
            Project = project;
            Definition = Load(filename);
            NativeDefinition = Load(nativeDefinitionPath);
            Templates = templatePaths.Select(Load).ToList();
            SettingDefinitions = Load(settingDefinitionPath);
        }

        private static BaseDefinition Load(string path)
        {
            try
            {
                return new BaseDefinition(path);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException(StringHelper.FillWith("Cannot load {0}", path), ex);
            }
        }

        public string Filename { get; private set; }
        public IProject Project { get; private set; }
        public BaseDefinition Definition { get; private set; }
        public BaseDefinition NativeDefinition { get; private set; }
        public IList<BaseDefinition> Templates { get; private set; }
        public BaseDefinition SettingDefinitions { get; private set; }

        public void Save()
        {
            Definition.Save(Filename);
        }

        public void Save(string filename)
        {
            Definition.Save(filename);
            Filename = filename;
        }

        public void Rename(string filename)
        {
            Filename = filename;
        }

        /// <summary>
        /// The files are read whole when they are loaded: no file stays open to release.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
