// Stand-in for AutoCAD's Autodesk.AutoCAD.ApplicationServices.DocumentLock: nothing to lock in memory.
using System;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public class DocumentLock : IDisposable
    {
        public void Dispose()
        {
        }
    }
}
