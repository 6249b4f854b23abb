/*
 * Shared helpers for wrappers over project folders and files that find, add and ensure child items
 * of an EnvDTE.ProjectItems collection. InternalFindItem matches a bare, case-insensitive file
 * name against every file of every item. The Ensure methods use it to keep the project and the
 * disk in step, creating whichever side is missing. The Add methods wrap each new item in a
 * ProjectItemProxy and rethrow any failure as InvalidOperationException.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.VisualStudio;
using Norrovio.OntologyDesigner.Common.EditorDependencies;
using Norrovio.Utils.Helpers;

namespace Norrovio.OntologyDesigner.IdeAccess
{
    /// <summary>
    /// Represent the base implementation of any project directory or file. This class
    /// provides some helper functions.
    /// </summary>
    public abstract class BaseProjectItem
    {
        #region Helper functions
        /// <summary>
        /// The path must be non-empty, since Last() throws on an empty string. Example:
        /// "C:\proj\Data\" loses its trailing backslash and yields "Data", where Path.GetFileName
        /// alone would return "".
        /// </summary>
        protected string GetFilename(string path)
        {
            if (path.Last() == '\\')
                path = path.Substring(0, path.Length - 1);
            return Path.GetFileName(path);
        }

        /// <summary>
        /// Returns the first item with any file whose name matches, ignoring case and directory, or
        /// null when none does.
        /// </summary>
        protected EnvDTE.ProjectItem InternalFindItem(EnvDTE.ProjectItems items, string filename)
        {
            filename = filename.ToLower();
            // EnvDTE collections are 1-based, so both loops run from 1 to Count inclusive.
            for (int i = 1; i <= items.Count; i++)
            {
                var item = items.Item(i);
                // we need to check each filename separately because there could be
                // multiple files assigned with one project item
                for (int j = 1; j <= item.FileCount; j++)
                    if (GetFilename(item.FileNames[(short)j]).ToLower() == filename)
                        return item;
            }
            return null;
        }
        /// <summary>
        /// On failure only the original message survives, inside the new InvalidOperationException.
        /// </summary>
        protected IProjectItem InternalAddFolder(EnvDTE.ProjectItems items, string filename)
        {
            try
            {
                return new ProjectItemProxy(items.AddFolder(filename, EnvDTE.Constants.vsProjectItemKindPhysicalFolder));
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException(
                    StringHelper.FillWith("Cannot create folder: {0}", ex.Message));
            }
        }
        protected IProjectItem InternalAddFromDirectory(EnvDTE.ProjectItems items, string fileName)
        {
            try
            {
                return new ProjectItemProxy(items.AddFromDirectory(fileName));
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException(
                    StringHelper.FillWith("Cannot add existing folder: {0}", ex.Message));
            }
        }
        protected IProjectItem InternalAddFromFile(EnvDTE.ProjectItems items, string fileName)
        {
            try
            {
                return new ProjectItemProxy(items.AddFromFile(fileName));
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException(
                    StringHelper.FillWith("Cannot add from file: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Returns the existing folder item or a new one, and makes sure the folder exists on disk.
        /// Example: rootPath "C:\proj" with filename "Data" gives "C:\proj\Data".
        /// </summary>
        protected IProjectItem InternalEnsureFolder(EnvDTE.ProjectItems items, string rootPath, string filename)
        {
            if (String.IsNullOrEmpty(filename))
                throw new ArgumentException("filename");
            if (!rootPath.EndsWith("\\"))
                rootPath = rootPath + "\\";

            var existingItem = InternalFindItem(items, filename);
            if (existingItem != null)
            {
                // A same-named item that is not a physical folder is an error and is never
                // replaced.
                if (new Guid(existingItem.Kind) != VSConstants.GUID_ItemType_PhysicalFolder)
                    throw new InvalidOperationException("There already exists an item with the same name as required folder!");
                if (!Directory.Exists(rootPath + filename))
                    Directory.CreateDirectory(rootPath + filename);
                return new ProjectItemProxy(existingItem);
            }
            // A folder that is on disk but not in the project is attached as it is; otherwise
            // AddFolder creates it.
            if (Directory.Exists(rootPath + filename))
                return new ProjectItemProxy(items.AddFromDirectory(rootPath + filename));
            return new ProjectItemProxy(items.AddFolder(filename, EnvDTE.Constants.vsProjectItemKindPhysicalFolder));
        }
        /// <summary>
        /// Mirrors InternalEnsureFolder for files. A missing file is created empty on disk before
        /// it is added or returned.
        /// </summary>
        protected IProjectItem InternalEnsureFile(EnvDTE.ProjectItems items, string rootPath, string filename)
        {
            if (!rootPath.EndsWith("\\"))
                rootPath = rootPath + "\\";

            var existingItem = InternalFindItem(items, filename);
            if (existingItem != null)
            {
                if (new Guid(existingItem.Kind) != VSConstants.GUID_ItemType_PhysicalFile)
                    throw new InvalidOperationException("There already exists an item with the same name as required file!");
                // The using block disposes the stream from File.Create at once, leaving an empty
                // file and no open handle.
                if (!File.Exists(rootPath + filename))
                    using (File.Create(rootPath + filename)) {}
                return new ProjectItemProxy(existingItem);
            }
            if (!File.Exists(rootPath + filename))
                using (File.Create(rootPath + filename)) {}
            return new ProjectItemProxy(items.AddFromFile(rootPath + filename));
        }
        #endregion
    }
}
