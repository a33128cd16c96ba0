/*
 * Holds the finished drawing files of one project in an observable collection that the UI binds
 * to. It also reshapes that collection for display: DealFileItemStyle inserts a folder header row
 * before each run of files with the same specialty. DealFileItemForGround sets colors and icons
 * from the local file's presence and MD5, its assembly type, its reference status and whether a
 * PDF exists. DealFileItemForGround builds local paths from the ids stored by SetProjectInfo, so
 * SetProjectInfo must be called first. The Update methods change one property on a file only when
 * the collection contains it.
 */
using CDCD_JasonSerielData;
using CDCS_Model;
using CDCS_Static;
using CDCS_Util;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace TorraLix
{
    /// <summary>
    /// 已下载的图纸文件集合维护，如果文件时新增加的图纸文件，那么集合的更改实施服务器获取的列表的跟新。
    /// </summary>

    class FinishedAreaDwgFilesManager
    {
        /// <summary>
        /// 获取或设置当前项目集合中图纸文件列表对象
        /// </summary>
        public ObservableCollection<FinishedDwgFileData> Files
        {
            get { return this.mFiles; }
            // Copies items into the existing collection instead of replacing it, so bindings to
            // Files keep seeing changes.
            set { this.mFiles.Clear(); foreach (FinishedDwgFileData fd in value) this.mFiles.Add(fd); }
        }
        private string mProjectid;
        private string mPackageid;
        private string mSubitemid;
        private ObservableCollection<FinishedDwgFileData> mFiles;
        /// <summary>
        /// Set only by SetProjectInfo; DealFileItemForGround throws while it is false.
        /// </summary>
        private bool mIsSetProjectInfo = false;

        public FinishedAreaDwgFilesManager()
        {
            mFiles = new ObservableCollection<FinishedDwgFileData>();
        }

        public void SetFileList(List<FinishedDwgFileData> files)
        {
            mFiles.Clear();
            foreach (FinishedDwgFileData fd in files)
                mFiles.Add(fd);
        }

        /// <summary>
        /// 设置项目相关信息，用于首先信息同步到图纸框图纸中后，进行该类中图纸文件列表的同步。
        /// </summary>
        /// <param name="prInfo"></param>
        public void SetProjectInfo(ProjectInfoInMainpage prInfo)
        {
            // Only prInfo itself is checked; ProjectPacket and CurSubitem are dereferenced
            // directly.
            if (prInfo == null) throw new ArgumentNullException("SetProjectInfo: prInfo");
            mProjectid = prInfo.Projectid;
            mPackageid = prInfo.ProjectPacket.projectPacketId;
            mSubitemid = prInfo.CurSubitem.projectSubitemId;
            mIsSetProjectInfo = true;
        }

        /// <summary>
        /// 增加图纸文件
        /// </summary>
        /// <param name="newFile">待增加文件对象</param>
        /// <returns></returns>
        public bool Add(FinishedDwgFileData newFile)
        {
            mFiles.Add(newFile);
            // Contains is checked right after Add, so the result is true whenever Add did not
            // throw.
            return mFiles.Contains(newFile);
        }

        /// <summary>
        /// 删除图纸文件
        /// </summary>
        /// <param name="newFile">要删除的文件对象</param>
        /// <returns></returns>
        public bool Remove(FinishedDwgFileData newFile)
        {
            if (mFiles.Contains(newFile))
            {
                mFiles.Remove(newFile);
                return !mFiles.Contains(newFile);
            }
            else
                return false;
        }

        /// <summary>
        /// 更新图纸文件id，用在服务器返回图纸文件条目是，服务器生成图纸文件id后，需要回写本地图纸文件列表对象属性。
        /// </summary>
        /// <param name="file">需要更新该属性的图纸文件对象</param>
        /// <param name="newValue">新属性值</param>
        public void UpdateDwgFileId(FinishedDwgFileData file, string newValue)
        {
            // Like the Update methods below, this is a silent no-op for a file that the collection
            // does not contain.
            if (mFiles.Contains(file))
            {
                file.dwgFileDetailId = newValue;
            }
        }

        /// <summary>
        /// 更新图纸文件名称属性
        /// </summary>
        /// <param name="file"></param>
        /// <param name="newValue">新属性值</param>
        public void UpdateDwgFileName(FinishedDwgFileData file, string newValue)
        {
            if (mFiles.Contains(file))
            {
                file.dwgFileName = newValue;
            }
        }

        /// <summary>
        /// 更新图纸当前版本
        /// </summary>
        /// <param name="file"></param>
        /// <param name="newValue"></param>
        public void UpdateCurrentVersion(FinishedDwgFileData file, int newValue)
        {
            if (mFiles.Contains(file))
            {
                file.currentVersion = newValue;
            }
        }

        /// <summary>
        /// 更新图纸临时版本
        /// </summary>
        /// <param name="file"></param>
        /// <param name="newValue"></param>
        public void UpdateTempVersion(FinishedDwgFileData file, int newValue)
        {
            if (mFiles.Contains(file))
            {
                file.temVersion = newValue;
            }
        }

        public void UpdateDwgFileUpdateTime(FinishedDwgFileData file, DateTime newValue)
        {
            if (mFiles.Contains(file))
            {
                file.dwgFileUpdateTime = newValue;
            }
        }

        public void UpdateReferencePartStatus(FinishedDwgFileData file, int newValue)
        {
            if (mFiles.Contains(file))
            {
                file.referencePartStatus = newValue;
            }
        }

        public void UpdateFinishedTime(FinishedDwgFileData file, string newValue)
        {
            if (mFiles.Contains(file))
            {
                file.finishedTime = newValue;
            }
        }

        public void UpdateMd5(FinishedDwgFileData file, string newValue)
        {
            if (mFiles.Contains(file))
            {
                file.md5 = newValue;
            }
        }

        public void UpdateRefExist(FinishedDwgFileData file, bool newValue)
        {
            if (mFiles.Contains(file))
            {
                file.refExist = newValue;
            }
        }

        public void UpdateAssembleType(FinishedDwgFileData file, int newValue)
        {
            if (mFiles.Contains(file))
            {
                file.assembleType = newValue;
            }
        }
        /// <summary>
        /// 所有文件图纸版本统一修改
        /// </summary>
        /// <param name="newValue"></param>
        /// <param name="file"></param>
        public void UpdateCurrentVersion(int newValue, FinishedDwgFileData file = null)
        {
            // With no file given, every row gets the version, including folder header rows
            // inserted by DealFileItemStyle.
            if (file == null)
            {
                foreach (FinishedDwgFileData fd in mFiles) fd.currentVersion = newValue;
            }
            else
            {
                if (mFiles.Contains(file))
                {
                    file.currentVersion = newValue;
                }
            }
            // Refreshes colors and icons after the change; this throws if SetProjectInfo has not
            // been called.
            DealFileItemForGround();
        }

        /// <summary>
        /// 所有文件专业统一修改
        /// </summary>
        /// <param name="file"></param>
        /// <param name="newValue"></param>
        public void UpdateSpecialty(string newValue, FinishedDwgFileData file = null)
        {
            if (file == null)
            {
                foreach (FinishedDwgFileData fd in mFiles) fd.specialtyName = newValue;
            }
            else
            {
                if (mFiles.Contains(file))
                {       // 文件中的专业名称都是从选中的专业中来的，所以不会有错。
                    // The row that changes is the first one whose dwgFileId matches, which need
                    // not be the object passed in.
                    mFiles.FirstOrDefault(a => a.dwgFileId == file.dwgFileId).specialtyName = newValue;
                }
            }
        }
        /// <summary>
        /// 已完成图纸文件面板，增加专业文件夹
        /// </summary>
        public void DealFileItemStyle()
        {
            string[] sCodes = GetAllFileSpecialty();
            if (mFiles == null || mFiles.Count < 1) return;
            // A header is inserted at each change of specialtyName between neighbouring rows, so
            // files must already be grouped by specialty to get one header per specialty.
            string firstSpcName = mFiles[0].specialtyName;
            CDCD_JasonSerielData.FinishedDwgFileData fi = new CDCD_JasonSerielData.FinishedDwgFileData
            {
                folderFlag = true,
                specialtyName = mFiles[0].specialtyName,
                showFileFlag = Visibility.Hidden,
                showFolderFlag = Visibility.Visible,
                specialtyCode = mFiles[0].specialtyCode,
                FgColor = System.Windows.Media.Colors.Gray,
                isOpened = true,
                iconPathData = CommonConstant.PATH_NAME_DATA_OPEN,
                iconPathFill = "Black"
            };
            // Example: for A1, A2, B1, a header hA goes to index 0, giving hA, A1, A2, B1. At i=3,
            // B1 differs, so hB is inserted there, giving hA, A1, A2, hB, B1.
            mFiles.Insert(0, fi);
            for (int i = 1; i < mFiles.Count; i ++)
            {
                CDCD_JasonSerielData.FinishedDwgFileData file = mFiles[i];
                // 专业不相同时，则新插入一个专业文件名的标题
                if (file.specialtyName != firstSpcName)
                {
                    fi = new CDCD_JasonSerielData.FinishedDwgFileData
                    {
                        folderFlag = true,
                        specialtyName = file.specialtyName,
                        showFileFlag = Visibility.Hidden,
                        showFolderFlag = Visibility.Visible,
                        specialtyCode = file.specialtyCode,
                        FgColor = System.Windows.Media.Colors.Gray,
                        isOpened = true,
                        iconPathData = CommonConstant.PATH_NAME_DATA_OPEN,
                        iconPathFill = "Black"
                    };
                    // After the insert the current file moves to i+1. The loop re-reads Count and
                    // visits that file again on the next pass, where its specialty now matches, so
                    // no second header is added.
                    mFiles.Insert(i, fi);
                    firstSpcName = file.specialtyName;
                }

                // Marks each real file so it shows as a file row and not a folder row.
                file.showFileFlag = Visibility.Visible;
                file.showFolderFlag = Visibility.Hidden;
                file.folderFlag = false;
            }
        }

        /// <summary>
        /// 已完成图纸文件面板，处理是否涉密
        /// </summary>
        public void DealFileItemForGround()
        {
            if (!mIsSetProjectInfo)
            {
                throw new ArgumentNullException("ProjectInfo");
            }
           
            if (mFiles != null && mFiles.Count > 0)
            {
                foreach(FinishedDwgFileData fd in mFiles)
                {
                    // Header rows are skipped; they keep the gray color and open-folder icon set
                    // when they were inserted.
                    if (!fd.folderFlag)
                    {
                        // 标记涉密的图纸图标
                        string dwgFileName = fd.dwgFileName;
                        string specialCode = fd.specialtyCode;
                        // The local copy is looked up in a folder built from the project, package,
                        // subitem and the file's specialty code.
                        string localFilePath = CommonUtil.GetLocalDwgFinishFilePath(mProjectid, mPackageid, mSubitemid, specialCode);
                        // 本地路径补充转换 2017/09/11
                        string localFilePathAll = FileUtil.ToRealDirectory(localFilePath) + dwgFileName;
                        // A missing local file is shown gray and its localPath is left unchanged.
                        if (FileUtil.IsFileExist(localFilePathAll))
                        {
                            System.Windows.Media.Color fileColor = CheckLocalFileStatusByMd5(fd.md5History, localFilePathAll);
                            fd.FgColor = fileColor;
                            // 是否添加到本地文件夹成功之后，才会进行图标的改变，有些图纸文件可能是暂时不处理的
                            fd.localPath = localFilePathAll;
                        }
                        else
                        {
                            fd.FgColor = System.Windows.Media.Colors.Gray;
                        }
                        // 设置实体非实体图标状态
                        bool isShti = fd.assembleType > 0;
                        if (isShti)
                        {
                            fd.imageIndex = CommonUtil.GetImagePath(CommonConstant.IMAGE_NAME_ASSEMBLY);
                        }
                        else
                        {
                            fd.imageIndex = CommonUtil.GetImagePath(CommonConstant.IMAGE_NAME_GENERAL_FILE);
                        }
                        //设置参考文件图标
                        if (fd.referencePartStatus == 0)
                        {
                            fd.refImageIndex = CommonUtil.GetImagePath(CommonConstant.IMAGE_NAME_REF_CORRECT);
                        }
                        else if (fd.referencePartStatus == 1)
                        {
                            fd.refImageIndex = CommonUtil.GetImagePath(CommonConstant.IMAGE_NAME_REF_WARNING);
                        }
                        else if (fd.referencePartStatus == 2)
                        {
                            fd.refImageIndex = CommonUtil.GetImagePath(CommonConstant.IMAGE_NAME_REF_ERROR);
                        }
                        // 设置pdf图纸图标
                        if (fd.pdfExist)
                        {
                            // When pdfExist is false, pdfImageIndex is left as it was.
                            fd.pdfImageIndex = CommonUtil.GetImagePath(CommonConstant.IMAGE_NAME_PDF_IMAGE);
                        }                                          
                    }
                }           
            }           
        }

        /// <summary>
        /// 获取用户所有专业信息
        /// </summary>
        /// <returns></returns>
        private string[] GetAllFileSpecialty()
        {
            List<string> specialtyCodes = new List<string>();
            // Reads the logged-in user's specialty list from the global application state.
            foreach (UserSpecialty us in ApplicationVariable.userInfo.OBJ.userSpecialtyList)
            {
                specialtyCodes.Add(us.specialtyCode);
            }
            return specialtyCodes.ToArray();
        }

        private System.Windows.Media.Color CheckLocalFileStatusByMd5(List<string> md5History, string localDwgFile)
        {
            //以md5格式确定本地文件是否与服务器版本最新那一版相同，不相同则确定是否与历史版本相同
            string localMd5 = FileUtil.GetFileMD5(localDwgFile);
            // The first history entry is taken as the latest server version. A match with it gives
            // black, and a match with any other entry gives red.
            if (md5History.Count() > 0)
            {
                string lastMd5 = md5History.First();
                if (localMd5.Equals(lastMd5))
                {
                    return System.Windows.Media.Colors.Black;
                }
                else
                {
                    if (md5History.Exists(t => t.Equals(localMd5)))
                    {
                        return System.Windows.Media.Colors.Red;
                    }
                }               
            }
            // Blue means the local file matches no known version, or the history is empty.
            return System.Windows.Media.Colors.Blue;
        }
    }
}
