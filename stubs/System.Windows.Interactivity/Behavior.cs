// Stand-in for the Blend SDK assembly System.Windows.Interactivity, which NuGet does not
// serve here. It holds only the type that OntologyDesignerEditorFactory loads; inside
// Visual Studio the real assembly of that name takes its place.
namespace System.Windows.Interactivity
{
    public abstract class Behavior
    {
    }
}
