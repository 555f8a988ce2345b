/*
 * Builds a paged report of file update counts for one folder and returns it to the client through
 * a result dictionary. The report method reads paging, sorting, search and folder options from the
 * posted form. It then collects the folder's files into a string and asks document management for
 * the counted rows. Each row becomes a view model with a display path, update count, latest
 * modifier and modify time. A per-call getFileInfo instance caches file lookups, and two private
 * helpers walk child folders to a depth limit and gather a folder's files.
 */
namespace MelvoZa.Website.WebControls
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    using MelvoZa.Document;
    using System.Web;
    using MelvoZa.Website;

    /// <summary>
    /// 文件更新统计表
    /// </summary>
    public class RptFileUpdate : RichClientControl
    {
        /// <summary>
        /// 文件更新统计
        /// </summary>
        /// <param name="result"></param>
        public void GetAllRptFileOperationCount(Dictionary<string, object> result)
        {
            // Each option falls back to its default when the form omits it; the large pageSize
            // default lets a single page hold nearly every row.
            int pageNum = Convert.ToInt32(PageHelper.GetFormValue("pageNum", 1).ToString());
            int pageSize = Convert.ToInt32(PageHelper.GetFormValue("pageSize", 99999).ToString());
            string sortField = Convert.ToString(PageHelper.GetFormValue("sortField", "folderId").ToString());
            bool sortDesc = Convert.ToBoolean(PageHelper.GetFormValue("sortDesc", false).ToString());
            string searchString = Convert.ToString(PageHelper.GetFormValue("searchString", "").ToString());
            string folderId = Convert.ToString(PageHelper.GetFormValue("folderId", 1).ToString());
            int totalcount = 0;
            List<IEDoc2FileOptCount> data = default(List<IEDoc2FileOptCount>);
            int count = 0;
            int fid;
            // An empty folderId becomes 0 instead of reaching Convert.ToInt32; a non-numeric value
            // still throws there.
            if (string.IsNullOrEmpty(folderId))
            {
                fid = 0;
            }
            else
            {
                fid = Convert.ToInt32(folderId);
            }
            int recursive = Convert.ToInt32(PageHelper.GetFormValue("recursive",null));
            var FilesStr = "";
            // FilesStr starts empty and is filled by reference with the files under fid, according
            // to the recursive flag, then handed to the count query below.
            WebsiteUtility.Instance.EDoc2Managers.EDoc2FileOperationCountManager.GetFilesByFolderId(fid, recursive, ref FilesStr);
            // The fixed 1900–2200 window spans any realistic modification date, so only the
            // folder, search text and file list narrow the rows. totalcount and data come back by
            // reference, while count is the return value.
            count = WebsiteUtility.Instance.DocumentManagement.GetAllRptFileOperationCount(WebsiteUtility.CurrentUserToken, sortField, sortDesc,
                                                               pageNum, pageSize, searchString,
                                                               fid, new DateTime(1900, 1, 1),
                                                               new DateTime(2200, 1, 1),
                                                               FilesStr,
                                                               ref totalcount,
                                                               ref data);
            // One cache per call, so the three GetFileById calls per row below cost a single fetch
            // for each distinct file id.
            getFileInfo filedic = new getFileInfo();
            List<RptFileUpdateFileUpdateAndPathResultViewModel> resultModel = new List<RptFileUpdateFileUpdateAndPathResultViewModel>();
             if (data != null)
            {
                var companyName = WebsiteUtility.GetCompanyName();//获取企业名称
                resultModel = data.Select(item =>
                {
                    var file = filedic.GetFileById(item.FileId);
                    string namePath;
                    WebsiteUtility.Instance.EDoc2FileManagement.GetFileNamePath(file.FilePath, out namePath);
                    // A path that begins with PublicRoot is shown under the company name. For
                    // example, namePath "PublicRoot\Docs" with file "a.txt" gives "<company
                    // name>\Docs\a.txt", while "Other\x" gives "Other\x\a.txt".
                    return new RptFileUpdateFileUpdateAndPathResultViewModel()
                    {
                        FileName = namePath != string.Empty && namePath.IndexOf("PublicRoot")==0 ? namePath.Replace("PublicRoot",companyName)+"\\"+item.FileName:namePath+"\\"+item.FileName,
                        ResentModifTime = filedic.GetFileById(item.FileId).FileModifyTime.ToString("yyyy-MM-dd HH:mm:ss"),
                        UpdateCount = item.UpdateCount,
                        ResentModifPerson = filedic.GetFileById(item.FileId).FileModifyOperatorName,
                        filePath=file.FilePath
                    };
                }).ToList();
                for (int i = 0; i < data.Count; i++)
                {
                    if (data[i].VerCount == 0)
                    {
                        data[i].VerCount = 1;
                    }
                }
            }
            // The message is set only when the query reports no rows at all. The other three keys
            // are always written, and resultModel stays an empty list when data is null.
            if (totalcount == 0)
            {
                result["IsCountZeroMessage"] = SR.GetString("IsCountZeroMessage");
            }
                result["result"] = count;
                result["resultModel"] = resultModel;
                result["totalCount"] = totalcount;
            
        }
        /// <summary>
        /// 获取子目录
        /// </summary>
        /// <param name="folderId">目录ID</param>
        /// <param name="maxLevel">最大层级</param>
        /// <param name="curLevel">当前层级</param>
        /// <param name="folders">子目录</param>
        private void GetChildFodlers(int folderId, int maxLevel, int curLevel, ref List<IEDoc2Folder> folders)
        {
            // curLevel counts the levels already collected below the starting folder. With
            // maxLevel 2 and curLevel 0, children and grandchildren are added, and the call made
            // for each grandchild stops here.
            if (curLevel >= maxLevel)
            {
                return;
            }

            // Incremented once before the loop, so every sibling's subtree starts from the same
            // depth.
            curLevel++;
            List<MelvoZa.Document.IEDoc2Folder> data;
            WebsiteUtility.Instance.DocumentManagement.
                GetChildFolderList(WebsiteUtility.CurrentUserToken, folderId, out data);
            if (data == null || data.Count == 0)
            {
                return;
            }
            // A folder's direct children are appended before any deeper folders, and then each
            // child's subtree follows in turn.
            folders.AddRange(data);
            foreach (IEDoc2Folder item in data)
            {
                GetChildFodlers(item.FolderId, maxLevel, curLevel, ref folders);
            }
        }
        /// <summary>
        /// 获取给定文件夹下的子文件集合
        /// </summary>
        /// <param name="folderId">目录ID</param>
        /// <param name="files">文件集合</param>
        private void GetChildFiles(int folderId, ref List<IEDoc2File> files)
        {
            List<MelvoZa.Document.IEDoc2File> data;
            WebsiteUtility.Instance.DocumentManagement.
                GetChildFileList(WebsiteUtility.CurrentUserToken, folderId, 9999, "", false, false, out data);
            // When no files come back, the caller's list is left unchanged; otherwise new files
            // are appended after whatever it already held.
            if (data == null || data.Count == 0)
            {
                return;
            }
            files.AddRange(data);         
        }
    }

    /// <summary>
    /// 文件更新统计返回值处理类
    /// </summary>
    public class RptFileUpdateFileUpdateResultViewModel
    {
        /// <summary>
        /// 文件名
        /// </summary>
        public string FileName;

        /// <summary>
        /// 文件更新次数
        /// </summary>
        public int UpdateCount;

        /// <summary>
        /// 最近更新人
        /// </summary>
        public string ResentModifPerson;
        /// <summary>
        /// 最近更新时间
        /// </summary>
        public string ResentModifTime;
    }
    /// <summary>
    /// 文件更新统计返回值处理类，为了前端实现文件名称的点击跳到文件文件
    /// </summary>
    public class RptFileUpdateFileUpdateAndPathResultViewModel
    {
        /// <summary>
        /// 文件名
        /// </summary>
        public string FileName;

        /// <summary>
        /// 文件更新次数
        /// </summary>
        public int UpdateCount;

        /// <summary>
        /// 最近更新人
        /// </summary>
        public string ResentModifPerson;
        /// <summary>
        /// 最近更新时间
        /// </summary>
        public string ResentModifTime;
        /// <summary>
        /// 文件路径
        /// </summary>
        public string filePath;
    }

    /// <summary>
    /// 获取文件目录信息
    /// </summary>
    public class getFileInfo
    {
        /// <summary>
        /// Maps a file id to the fetched file object for the lifetime of this instance.
        /// </summary>
        private Dictionary<int, MelvoZa.Document.IEDoc2File> fileinfo_dic;

        /// <summary>
        /// 构造函数
        /// </summary>
        public getFileInfo()
        {
            this.fileinfo_dic = new Dictionary<int, MelvoZa.Document.IEDoc2File>();
        }

        /// <summary>
        /// 根据ID查找对应的文件
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public MelvoZa.Document.IEDoc2File GetFileById(int id)
        {
            // A cache hit returns the stored object without another service call.
            if (this.fileinfo_dic.ContainsKey(id))
            {
                return this.fileinfo_dic[id];
            }

            MelvoZa.Document.IEDoc2File filemodel;
            WebsiteUtility.Instance.DocumentManagement.GetFileById(id, out filemodel);
            string filePath;
            WebsiteUtility.Instance.EDoc2FileManagement.GetFileNamePath(filemodel.FilePath, out filePath);
            // A file is stored only after a miss, so Add never meets a duplicate key on this path.
            this.fileinfo_dic.Add(id, filemodel);

            return filemodel;
        }
    }
}
