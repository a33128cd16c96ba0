using CDCS_Static;
using CDCS_Util;

namespace CDCS_Model
{
    public class DesignAreaModel
    {
    }
}
