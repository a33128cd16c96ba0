/*
 * Reads a block reference's attribute tags and values through whichever transaction is already
 * open on the object's database.
 */
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;

namespace CDCS_Util
{
    /// <summary>
    /// 块的处理
    /// </summary>
    public static class BlockTools
    {
        /// <summary>
        /// 块参照的属性：标记 → 值（在打开的事务中调用）
        /// </summary>
        public static Dictionary<string, string> GetAttributesInBlockReference(ObjectId blockRefId)
        {
            Dictionary<string, string> atts = new Dictionary<string, string>();
            BlockReference br = blockRefId.GetObject(OpenMode.ForRead) as BlockReference;
            // Any other entity, such as a line met while scanning a space, yields an empty
            // dictionary, so callers may pass any entity id.
            if (br == null)
            {
                return atts;
            }
            foreach (ObjectId attId in br.AttributeCollection)
            {
                AttributeReference att = (AttributeReference)attId.GetObject(OpenMode.ForRead);
                // The indexer assignment means a repeated tag keeps its last value instead of
                // throwing.
                atts[att.Tag] = att.TextString;
            }
            return atts;
        }
    }
}
