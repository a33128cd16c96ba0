// Stand-in for AutoCAD's Autodesk.AutoCAD.EditorInput.PromptStatus.
namespace Autodesk.AutoCAD.EditorInput
{
    public enum PromptStatus
    {
        OK,
        Error
    }
}
