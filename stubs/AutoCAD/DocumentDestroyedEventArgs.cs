// Stand-in for AutoCAD's Autodesk.AutoCAD.ApplicationServices.DocumentDestroyedEventArgs: the file of a closed document.
using System;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public class DocumentDestroyedEventArgs : EventArgs
    {
        public DocumentDestroyedEventArgs(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; private set; }
    }
}
