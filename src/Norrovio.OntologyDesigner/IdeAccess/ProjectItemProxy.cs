/*
 * Wraps one Visual Studio automation project item behind IProjectItem, translating zero-based
 * indexes into the one-based FileNames and ProjectItems collections. Path and FileName split an
 * entry's full name into its parent directory and its last segment. EnsureFolder and EnsureFile
 * recombine those two parts into the folder's own directory before calling the inherited helpers.
 * Lookups by index or name and the Ensure methods first require the item to be a physical folder,
 * and throw InvalidOperationException otherwise.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.VisualStudio;
using Norrovio.OntologyDesigner.Common.EditorDependencies;
using Norrovio.Utils.Helpers;

namespace Norrovio.OntologyDesigner.IdeAccess
{
	public class ProjectItemProxy : BaseProjectItem, IProjectItem
	{
		private EnvDTE.ProjectItem item;

		public ProjectItemProxy(EnvDTE.ProjectItem item)
		{
			ObjectHelper.CheckNotNull(item, "item");
			this.item = item;
		}

		/// <summary>
		/// Returns the parent directory with a trailing backslash. A folder entry such as
		/// C:\proj\Models\ is trimmed to C:\proj\Models first, so the result is C:\proj\ rather
		/// than the folder itself.
		/// </summary>
		public string Path(int index)
		{
			if (index < 0 || index >= this.item.FileCount)
			{
				throw new ArgumentOutOfRangeException("index");
			}
			string path = this.item.FileNames[(short)(index + 1)];
			if (path.Last() == '\\')
			{
				path = path.Substring(0, path.Length - 1);
			}
			string directoryName = System.IO.Path.GetDirectoryName(path);
			if (!directoryName.EndsWith("\\"))
			{
				directoryName += "\\";
			}
			return directoryName;
		}

		public string FileName(int index)
		{
			if (index < 0 || index >= this.item.FileCount)
			{
				throw new ArgumentOutOfRangeException("index");
			}
			string path = this.item.FileNames[(short)(index + 1)];
			if (path.Last() == '\\')
			{
				path = path.Substring(0, path.Length - 1);
			}
			// With the trailing backslash trimmed, a folder yields its own name, for example
			// Models from C:\proj\Models\.
			return System.IO.Path.GetFileName(path);
		}

		public IProjectItem GetItem(int index)
		{
			if (new Guid(this.item.Kind) != VSConstants.GUID_ItemType_PhysicalFolder)
			{
				throw new InvalidOperationException("Cannot get subitem: this item is not a folder!");
			}
			// The kind check comes first, so a non-folder throws InvalidOperationException even
			// for an out-of-range index.
			if (index < 0 || index >= this.item.ProjectItems.Count)
			{
				throw new ArgumentOutOfRangeException("index");
			}
			return new ProjectItemProxy(this.item.ProjectItems.Item(index + 1));
		}

		public IProjectItem GetItem(string filename)
		{
			if (new Guid(this.item.Kind) != VSConstants.GUID_ItemType_PhysicalFolder)
			{
				throw new InvalidOperationException("Cannot get subitem: this item is not a folder!");
			}
			EnvDTE.ProjectItem projectItem = this.InternalFindItem(this.item.ProjectItems, filename);
			if (projectItem != null)
			{
				return new ProjectItemProxy(projectItem);
			}
			return null;
		}

		/// <summary>
		/// The add methods and Exists pass this item's child collection straight to the inherited
		/// helpers without a folder-kind check.
		/// </summary>
		public IProjectItem AddFolder(string filename)
		{
			return this.InternalAddFolder(this.item.ProjectItems, filename);
		}

		public IProjectItem AddFromDirectory(string filename)
		{
			return this.InternalAddFromDirectory(this.item.ProjectItems, filename);
		}

		public IProjectItem AddFromFile(string filename)
		{
			return this.InternalAddFromFile(this.item.ProjectItems, filename);
		}

		public IProjectItem EnsureFolder(string filename)
		{
			if (new Guid(this.item.Kind) != VSConstants.GUID_ItemType_PhysicalFolder)
			{
				throw new InvalidOperationException("Cannot perform EnsureFolder on non-folder project item!");
			}
			// Rebuilds the folder's own path with a trailing backslash: C:\proj\ plus Models plus
			// a backslash gives C:\proj\Models\, which the helper uses as its base.
			return this.InternalEnsureFolder(this.item.ProjectItems, this.Path(0) + this.FileName(0) + "\\", filename);
		}

		public IProjectItem EnsureFile(string filename)
		{
			if (new Guid(this.item.Kind) != VSConstants.GUID_ItemType_PhysicalFolder)
			{
				throw new InvalidOperationException("Cannot perform EnsureFile on non-folder project item!");
			}
			return this.InternalEnsureFile(this.item.ProjectItems, this.Path(0) + this.FileName(0) + "\\", filename);
		}

		public bool Exists(string filename)
		{
			return this.InternalFindItem(this.item.ProjectItems, filename) != null;
		}

		/// <summary>
		/// Delete removes the item from the project and from storage, while Remove only drops it
		/// from the project.
		/// </summary>
		public void Delete()
		{
			this.item.Delete();
		}

		public void Remove()
		{
			this.item.Remove();
		}

		public int Count
		{
			get
			{
				return this.item.ProjectItems.Count;
			}
		}

		public int FileCount
		{
			get
			{
				return this.item.FileCount;
			}
		}

		/// <summary>
		/// Maps the item's kind GUID to a short name; any kind other than physical file, physical
		/// folder, virtual folder or subproject gives Unknown.
		/// </summary>
		public string Kind
		{
			get
			{
				Guid guid = new Guid(this.item.Kind);
				if (guid == VSConstants.GUID_ItemType_PhysicalFile)
				{
					return "File";
				}
				if (guid == VSConstants.GUID_ItemType_PhysicalFolder)
				{
					return "Folder";
				}
				if (guid == VSConstants.GUID_ItemType_VirtualFolder)
				{
					return "VirtualFolder";
				}
				if (guid == VSConstants.GUID_ItemType_SubProject)
				{
					return "Subproject";
				}
				return "Unknown";
			}
		}
	}
}
