// Stand-in for AutoCAD's Autodesk.AutoCAD.Runtime.Exception: an error raised by the host.
namespace Autodesk.AutoCAD.Runtime
{
    public class Exception : System.Exception
    {
        public Exception()
        {
        }

        public Exception(string message) : base(message)
        {
        }
    }
}
