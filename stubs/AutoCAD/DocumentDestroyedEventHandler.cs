// Stand-in for AutoCAD's Autodesk.AutoCAD.ApplicationServices.DocumentDestroyedEventHandler.
namespace Autodesk.AutoCAD.ApplicationServices
{
    public delegate void DocumentDestroyedEventHandler(object sender, DocumentDestroyedEventArgs e);
}
