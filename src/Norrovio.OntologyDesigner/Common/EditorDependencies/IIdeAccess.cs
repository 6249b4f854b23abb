namespace Norrovio.OntologyDesigner.Common.EditorDependencies
{
    /// <summary>
    /// Gives the designer access to the IDE: the solution and the output pane.
    /// </summary>
    public interface IIdeAccess
    {
        ISolution Solution { get; }
        IOutputPane OutputPane { get; }
    }
}
