// Stand-in for AutoCAD's Autodesk.AutoCAD.DatabaseServices.DwgVersion: the DWG file versions.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum DwgVersion
    {
        AC1009 = 16,
        AC1012 = 19,
        AC1014 = 21,
        AC1015 = 23,
        AC1800 = 25,
        AC1021 = 27,
        AC1024 = 29,
        AC1027 = 31,
        AC1032 = 33,
        Current = 33,
        Newest = 33
    }
}
