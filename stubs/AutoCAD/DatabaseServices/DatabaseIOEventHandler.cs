// Stand-in for AutoCAD's Autodesk.AutoCAD.DatabaseServices.DatabaseIOEventHandler.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public delegate void DatabaseIOEventHandler(object sender, DatabaseIOEventArgs e);
}
