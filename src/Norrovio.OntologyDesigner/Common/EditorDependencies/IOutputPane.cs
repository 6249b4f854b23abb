/*
 * The IDE output pane; SetErrorMessage clears it, writes, then activates it.
 */
namespace Norrovio.OntologyDesigner.Common.EditorDependencies
{
    public interface IOutputPane
    {
        void Clear();
        void OutputString(string message);
        void Activate();
    }
}
