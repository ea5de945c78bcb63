/*
 * Kinds of history entries: a reset, a state change, or an image file change.
 */
namespace ImageEditViewModule.ViewModel
{
    public enum UndoRedoType
    {
        Reset,
        Changed,
        FileChanged
    }
}
