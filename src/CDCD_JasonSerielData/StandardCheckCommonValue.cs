using System.Collections.Generic;

namespace CDCD_JasonSerielData
{
    /// <summary>
    /// 取得、更新本地参照关系的方式（由主画面指定）
    /// </summary>
    public class StandardCheckCommonValue
    {
        public delegate List<RefMainDrawData> FunctionGetRefRelation(string projectId, string packageId, List<string> dwgFileIds);
        public delegate void FunctionUpdateRefRelation(RefMainDrawData data, string projectId, string packageId, List<RefMainDrawData> mainDrawDataList);

        public FunctionGetRefRelation GetRefRelation { get; set; }
        public FunctionUpdateRefRelation InsertOrUpdateRefRelation { get; set; }
    }
}
