// Stand-in for AutoCAD's Autodesk.AutoCAD.Runtime.ProgressMeter: the status-bar progress, counted in memory.
using System;

namespace Autodesk.AutoCAD.Runtime
{
    public class ProgressMeter : IDisposable
    {
        public int Position { get; private set; }

        public void Start(string displayString)
        {
            Position = 0;
        }

        /// <summary>
        /// Ignores the limit; AutoCAD scales its status-bar meter to it.
        /// </summary>
        public void SetLimit(int max)
        {
        }

        public void MeterProgress()
        {
            Position++;
        }

        public void Stop()
        {
        }

        public void Dispose()
        {
        }
    }
}
