// Stand-in for AutoCAD's Autodesk.AutoCAD.DatabaseServices.DwgVersion: the DWG file versions.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum DwgVersion
    {
        AC1015,
        AC1800,
        AC1021,
        AC1024,
        AC1027,
        AC1032
    }
}
