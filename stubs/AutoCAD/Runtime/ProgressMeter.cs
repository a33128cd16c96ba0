// Stand-in for AutoCAD's Autodesk.AutoCAD.Runtime.ProgressMeter: the status-bar progress, counted in memory.
using System;

namespace Autodesk.AutoCAD.Runtime
{
    public class ProgressMeter : IDisposable
    {
        public string Caption { get; private set; }

        public int Limit { get; private set; }

        public int Position { get; private set; }

        public void Start(string displayString)
        {
            Caption = displayString;
            Position = 0;
        }

        public void SetLimit(int max)
        {
            Limit = max;
        }

        public void MeterProgress()
        {
            Position++;
        }

        public void Stop()
        {
            Caption = null;
        }

        public void Dispose()
        {
        }
    }
}
