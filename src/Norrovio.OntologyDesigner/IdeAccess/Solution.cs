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
		private global::EnvDTE.Solution solution;

		public Solution(global::EnvDTE.Solution solution)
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
			return new global::Norrovio.OntologyDesigner.IdeAccess.Project(this.solution.Item(index + 1));
		}

		public IProject GetItem(string name, IProject fallback)
		{
			foreach (IProject current in this.GetAll())
			{
				if (current.Name == name)
				{
					return current;
				}
			}
			return fallback;
		}

		public IEnumerable<IProject> GetAll()
		{
			return (from p in this.solution.Projects.Cast<global::EnvDTE.Project>()
				 select new global::Norrovio.OntologyDesigner.IdeAccess.Project(p)).ToList<global::Norrovio.OntologyDesigner.IdeAccess.Project>();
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
