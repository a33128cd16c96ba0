/*
 * Puts a specialty icon in the row header of DataGrid rows whose item is a folder and clears it
 * for file rows; both public overloads only pass the item's folderFlag to the private method.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using CDCD_JasonSerielData;
using CDCS_Static;

namespace CDCS_Util
{
    /// <summary>
    /// 列表行的专业图标：专业文件夹行的行头显示专业图标
    /// </summary>
    public static class PackageIconUtil
    {
        public static void SetPlanIconToRow(FinishedDwgFileData item, DataGridRow row)
        {
            SetPlanIconToRow(item.folderFlag, row);
        }

        public static void SetPlanIconToRow(PDFDrawFileData item, DataGridRow row)
        {
            SetPlanIconToRow(item.folderFlag, row);
        }

        private static void SetPlanIconToRow(bool folderFlag, DataGridRow row)
        {
            // 行会被重复使用，文件行要清除图标
            if (!folderFlag)
            {
                row.Header = null;
                return;
            }
            // A new Image is built on every call, so no two rows share one WPF element, which can
            // only have one visual parent.
            Image icon = new Image();
            icon.Width = 16;
            icon.Height = 16;
            icon.Source = new BitmapImage(new Uri(CommonUtil.GetImagePath(CommonConstant.IMAGE_NAME_SPECIALTY)));
            row.Header = icon;
        }
    }
}
