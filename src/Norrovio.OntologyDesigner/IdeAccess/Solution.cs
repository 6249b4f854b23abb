/*
 * Wraps the automation solution as ISolution, creating a fresh Project adapter on every lookup
 * rather than caching adapters.
 */
using EnvDTE;
using System;
using System.Collections.Generic;
using System.Linq;
using Norrovio.OntologyDesigner.Common.EditorDependencies;
using Norrovio.Utils.Helpers;

namespace Norrovio.OntologyDesigner.IdeAccess
{
	public class Solution : ISolution
	{
		private EnvDTE.Solution solution;

		public Solution(EnvDTE.Solution solution)
		{
			ObjectHelper.CheckNotNull(solution, "solution");
			this.solution = solution;
		}

		public IProject GetItem(int index)
		{
			if (index < 0 || index >= this.solution.Count)
			{
				throw new ArgumentOutOfRangeException("index");
			}
			return new Project(this.solution.Item(index + 1));
		}

		/// <summary>
		/// Linear search with an exact, case-sensitive name match; it returns the caller's
		/// fallback, which may be null, when no project matches.
		/// </summary>
		public IProject GetItem(string name, IProject fallback)
		{
			foreach (IProject project in this.GetAll())
			{
				if (project.Name == name)
				{
					return project;
				}
			}
			return fallback;
		}

		public IEnumerable<IProject> GetAll()
		{
			// ToList builds every adapter at once, so a search by name walks a snapshot of the
			// Projects collection.
			return (from p in this.solution.Projects.Cast<EnvDTE.Project>()
				 select new Project(p)).ToList();
		}

		public int Count
		{
			get
			{
				return this.solution.Count;
			}
		}
	}
}
