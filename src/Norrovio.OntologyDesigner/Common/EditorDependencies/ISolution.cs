/*
 * Lists a solution's projects; GetItem by name returns the given fallback when no project has that
 * name.
 */
using System.Collections.Generic;

namespace Norrovio.OntologyDesigner.Common.EditorDependencies
{
    public interface ISolution
    {
        IProject GetItem(int index);
        IProject GetItem(string name, IProject fallback);
        IEnumerable<IProject> GetAll();
        int Count { get; }
    }
}
