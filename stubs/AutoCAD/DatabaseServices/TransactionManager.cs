// Stand-in for AutoCAD's Autodesk.AutoCAD.DatabaseServices.TransactionManager.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public class TransactionManager
    {
        public Transaction StartTransaction()
        {
            return new Transaction();
        }
    }
}
