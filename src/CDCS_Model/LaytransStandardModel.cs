/*
 * Uploads a layer-conversion standard for one specialty. updateLaytransStandard reads a sheet of a
 * local Excel workbook with ExcelDataReader, ReadSheet turns its rows into column-name/value
 * dictionaries, and the rows are posted with the specialty code and name. getSpecialtyList
 * supplies the specialties to choose from.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using CDCD_JasonSerielData;
using CDCS_Static;
using CDCS_Util;
using ExcelDataReader;
using Newtonsoft.Json.Linq;

namespace CDCS_Model
{
    /// <summary>
    /// 图层转换标准
    /// </summary>
    public class LaytransStandardModel
    {
        /// <summary>
        /// 专业一览；失败时返回null
        /// </summary>
        public List<Specialty> getSpecialtyList(string accessToken)
        {
            JObject reply = HttpUtil.Post("api/laytrans/specialtyList", new { }, accessToken);
            if (!CommonConstant.REQ_STATUS_CODE_OK.Equals((string)reply["code"]))
            {
                return null;
            }
            return reply["data"]["LIST"].ToObject<List<Specialty>>();
        }

        /// <summary>
        /// 读取Excel文件的sheet（"Sheet1$"），作为该专业的图层转换标准上传；没有该sheet时返回false
        /// </summary>
        public bool updateLaytransStandard(string localPath, string sheetName, string specialtyCode, string specialtyName, string accessToken)
        {
            List<Dictionary<string, string>> layers = ReadSheet(localPath, sheetName);
            if (layers == null)
            {
                return false;
            }
            // A sheet that exists but has no data rows still yields an empty list, which is posted
            // like any other.
            JObject reply = HttpUtil.Post("api/laytrans/update", new { specialtyCode = specialtyCode, specialtyName = specialtyName, sheetName = sheetName, layers = layers }, accessToken);
            return CommonConstant.REQ_STATUS_CODE_OK.Equals((string)reply["code"]);
        }

        /// <summary>
        /// sheet的各行：第一行为列名，空行跳过；没有该sheet时返回null
        /// </summary>
        private static List<Dictionary<string, string>> ReadSheet(string localPath, string sheetName)
        {
            // Registers the code-page encodings that ExcelDataReader needs for older .xls files.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            // A trailing "$" is removed, so "Sheet1$" is looked up as "Sheet1" and matched below
            // without regard to case.
            string name = sheetName.EndsWith("$") ? sheetName.Substring(0, sheetName.Length - 1) : sheetName;
            // FileShare.ReadWrite lets the workbook be read while another program still has it
            // open.
            using (FileStream stream = File.Open(FileUtil.ToLocalPath(localPath), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (IExcelDataReader reader = ExcelReaderFactory.CreateReader(stream))
            {
                do
                {
                    // In a do-while, continue jumps to the NextResult test, so a sheet that does
                    // not match is skipped. The first matching sheet is returned, and later sheets
                    // are not read.
                    if (!string.Equals(reader.Name, name, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    List<Dictionary<string, string>> rows = new List<Dictionary<string, string>>();
                    List<string> header = null;
                    while (reader.Read())
                    {
                        List<string> cells = new List<string>();
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            cells.Add(CommonUtil.objToStr(reader.GetValue(i)).Trim());
                        }
                        // Rows whose cells are all blank after trimming are dropped, whether they
                        // come before or after the header.
                        if (cells.TrueForAll(c => c.Length == 0))
                        {
                            continue;
                        }
                        // The first non-blank row becomes the header.
                        if (header == null)
                        {
                            header = cells;
                            continue;
                        }
                        Dictionary<string, string> row = new Dictionary<string, string>();
                        for (int i = 0; i < header.Count && i < cells.Count; i++)
                        {
                            // A repeated column name keeps the value of its rightmost column,
                            // because later assignments overwrite earlier ones.
                            row[header[i]] = cells[i];
                        }
                        rows.Add(row);
                    }
                    return rows;
                } while (reader.NextResult());
            }
            // Reached only when no sheet matched.
            return null;
        }
    }
}
