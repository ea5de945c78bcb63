/*
 * Parameterless event handler delegates, so subscribers get no sender or event arguments.
 */
namespace ResourceModule
{
    public delegate void SelectionChangedEventHandler();
    public delegate void ClosedEventHandler();
}
