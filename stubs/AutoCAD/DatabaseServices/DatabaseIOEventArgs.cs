// Stand-in for AutoCAD's Autodesk.AutoCAD.DatabaseServices.DatabaseIOEventArgs: the file a drawing was saved to.
using System;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public class DatabaseIOEventArgs : EventArgs
    {
        public DatabaseIOEventArgs(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; private set; }
    }
}
