using System.Collections.Generic;
using System.IO;
using System.Text;
using CDCD_JasonSerielData;
using CDCS_Model;
using CDCS_Static;
using CDCS_Util;
using Newtonsoft.Json;

namespace CDCS_JsonFileUtil
{
    /// <summary>
    /// 本地的参照关系：工作路径\REF\项目\图纸包.json，每张主图一条（按dwgFileId）
    /// </summary>
    public class RefRelationManage
    {
        /// <summary>
        /// 取得指定主图的参照关系；dwgFileIds为null时取得全部。没有时返回空列表
        /// </summary>
        public List<RefMainDrawData> GetRefRelation(string projectId, string packageId, List<string> dwgFileIds)
        {
            List<RefMainDrawData> all = Read(projectId, packageId);
            return dwgFileIds == null ? all : all.FindAll(r => dwgFileIds.Contains(r.dwgFileId));
        }

        /// <summary>
        /// 按dwgFileId新建或替换参照关系
        /// </summary>
        public bool insertOrUpdateRefRelation(string projectId, string packetId, List<RefMainDrawData> items)
        {
            if (items == null || items.Count == 0)
            {
                return false;
            }
            List<RefMainDrawData> all = Read(projectId, packetId);
            foreach (RefMainDrawData item in items)
            {
                all.RemoveAll(r => r.dwgFileId == item.dwgFileId);
                all.Add(item);
            }
            string file = GetFileName(projectId, packetId);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, JsonConvert.SerializeObject(all, Formatting.Indented), Encoding.UTF8);
            return true;
        }

        private static List<RefMainDrawData> Read(string projectId, string packetId)
        {
            string file = GetFileName(projectId, packetId);
            if (!File.Exists(file))
            {
                return new List<RefMainDrawData>();
            }
            return JsonConvert.DeserializeObject<List<RefMainDrawData>>(File.ReadAllText(file, Encoding.UTF8)) ?? new List<RefMainDrawData>();
        }

        private static string GetFileName(string projectId, string packetId)
        {
            return Path.GetFullPath(FileUtil.ToLocalPath(FileUtil.ToRealDirectory(ApplicationVariable.workSpace) + "REF\\" + projectId + "\\" + packetId + ".json"));
        }

        /// <summary>
        /// 刷新文件状态信息：取得了文件ID的参照为isGetFileId
        /// </summary>
        public static void UpdateFileIdStatus(RefMainDrawData data)
        {
            if (data == null || data.refList == null)
            {
                return;
            }
            foreach (RefDrawData item in data.refList)
            {
                item.isGetFileId = !string.IsNullOrEmpty(item.refDwgFileId);
            }
        }

        /// <summary>
        /// 按参照的文件名（设计区域内的参照）从服务器取得文件ID，写入参照关系并保存
        /// </summary>
        public static void UpdateFileIDByFileName(List<RefMainDrawData> refInfoList, string projectId, string packageId)
        {
            if (refInfoList == null || refInfoList.Count == 0)
            {
                return;
            }
            List<string> names = new List<string>();
            foreach (RefMainDrawData main in refInfoList)
            {
                foreach (RefDrawData item in main.refList ?? new List<RefDrawData>())
                {
                    if (item.pathType == 0 && !names.Contains(item.refFileName))
                    {
                        names.Add(item.refFileName);
                    }
                }
            }
            if (names.Count == 0)
            {
                return;
            }
            List<FileIDandName> idList = new ProjectModel().GetFileIDByFileName(projectId, packageId, names, ApplicationVariable.tokenInfo.access_token);
            if (idList == null)
            {
                return;
            }
            foreach (RefMainDrawData main in refInfoList)
            {
                foreach (RefDrawData item in main.refList ?? new List<RefDrawData>())
                {
                    FileIDandName found = idList.Find(f => !string.IsNullOrEmpty(f.dwgFileId) && f.dwgFileName == item.refFileName);
                    if (found != null)
                    {
                        item.refDwgFileId = found.dwgFileId;
                    }
                }
                UpdateFileIdStatus(main);
            }
            new RefRelationManage().insertOrUpdateRefRelation(projectId, packageId, refInfoList);
        }
    }
}
