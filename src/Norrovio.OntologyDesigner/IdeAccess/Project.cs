/*
 * Adapts a Visual Studio automation project to the IProject interface, treating the project itself
 * as the root item with one path and one file name. Child lookups and additions hand the project's
 * top-level item collection to the inherited helpers, and EnsureFolder and EnsureFile also pass
 * the directory GetPath resolves. Zero-based indexes from callers become one-based indexes into
 * the automation collections.
 */
using EnvDTE;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using System;
using System.IO;
using Norrovio.OntologyDesigner.Common.EditorDependencies;
using Norrovio.Utils.Helpers;

namespace Norrovio.OntologyDesigner.IdeAccess
{
	public class Project : BaseProjectItem, IProject
	{
		private EnvDTE.Project project;

		/// <summary>
		/// Resolves the project directory with a trailing backslash; for example, a FullName of
		/// C:\src\App\App.csproj gives C:\src\App\. If that directory does not exist, it falls back
		/// to the directory holding the first top-level item, and it returns null when there are no
		/// items or that directory is missing too.
		/// </summary>
		private string GetPath()
		{
			string directoryName = System.IO.Path.GetDirectoryName(this.project.FullName);
			if (!directoryName.EndsWith("\\"))
			{
				directoryName += "\\";
			}
			if (!Directory.Exists(directoryName))
			{
				if (this.project.ProjectItems.Count > 0)
				{
					EnvDTE.ProjectItem firstItem = this.project.ProjectItems.Item(1);
					string path;
					// A folder entry ends in a backslash, so the backslash is trimmed first;
					// otherwise GetDirectoryName would return the folder itself, not its parent.
					// For example, C:\site\Images\ becomes C:\site\Images and then C:\site.
					if (new Guid(firstItem.Kind) == VSConstants.GUID_ItemType_PhysicalFolder)
					{
						path = firstItem.FileNames[0];
						if (path.EndsWith("\\"))
						{
							path = path.Substring(0, path.Length - 1);
						}
					}
					else
					{
						path = firstItem.FileNames[0];
					}
					directoryName = System.IO.Path.GetDirectoryName(path);
					if (!directoryName.EndsWith("\\"))
					{
						directoryName += "\\";
					}
					if (!Directory.Exists(directoryName))
					{
						directoryName = null;
					}
				}
				else
				{
					directoryName = null;
				}
			}
			return directoryName;
		}

		private bool GetIsWebsite()
		{
			return this.project.Object is VsWebSite.VSWebSite;
		}

		public Project(EnvDTE.Project project)
		{
			ObjectHelper.CheckNotNull(project, "project");
			this.project = project;
		}

		/// <summary>
		/// Only index 0 is accepted because the project stands as a single path, and the result can
		/// be null when GetPath finds no existing directory.
		/// </summary>
		public string Path(int index)
		{
			if (index != 0)
			{
				throw new ArgumentOutOfRangeException("index");
			}
			return this.GetPath();
		}

		public string FileName(int index)
		{
			if (index != 0)
			{
				throw new ArgumentOutOfRangeException("index");
			}
			return System.IO.Path.GetFileName(this.project.FileName);
		}

		public IProjectItem GetItem(int index)
		{
			// No range check is made here; the zero-based index is shifted by one for the
			// one-based automation collection.
			return new ProjectItemProxy(this.project.ProjectItems.Item(index + 1));
		}

		public IProjectItem GetItem(string filename)
		{
			EnvDTE.ProjectItem projectItem = this.InternalFindItem(this.project.ProjectItems, filename);
			if (projectItem != null)
			{
				return new ProjectItemProxy(projectItem);
			}
			return null;
		}

		public IProjectItem AddFolder(string filename)
		{
			return this.InternalAddFolder(this.project.ProjectItems, filename);
		}

		public IProjectItem AddFromDirectory(string filename)
		{
			return this.InternalAddFromDirectory(this.project.ProjectItems, filename);
		}

		public IProjectItem AddFromFile(string filename)
		{
			return this.InternalAddFromFile(this.project.ProjectItems, filename);
		}

		public IProjectItem EnsureFolder(string filename)
		{
			// GetPath may return null, and that null is passed on to the helper as the base
			// directory.
			return this.InternalEnsureFolder(this.project.ProjectItems, this.GetPath(), filename);
		}

		public IProjectItem EnsureFile(string filename)
		{
			return this.InternalEnsureFile(this.project.ProjectItems, this.GetPath(), filename);
		}

		public bool Exists(string filename)
		{
			return this.InternalFindItem(this.project.ProjectItems, filename) != null;
		}

		public string FullName
		{
			get
			{
				return this.project.FullName;
			}
		}

		public int Count
		{
			get
			{
				return this.project.ProjectItems.Count;
			}
		}

		public bool IsWebsite
		{
			get
			{
				return this.GetIsWebsite();
			}
		}

		public string Name
		{
			get
			{
				return this.project.Name;
			}
		}

		public string Kind
		{
			get
			{
				return "Project";
			}
		}

		/// <summary>
		/// Reports no files, although Path(0) and FileName(0) still return values.
		/// </summary>
		public int FileCount
		{
			get
			{
				return 0;
			}
		}
	}
}
