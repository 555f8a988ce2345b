/*
 * Serves the admin page that diagnoses file preview conversion: each handler reads posted form
 * fields, calls the conversion, document and folder services on WebsiteUtility.Instance, and adds
 * keys to the result dictionary it is given. The report list handler joins each report row with
 * its file version, file, parent folder and conversion record to build one display row. The
 * re-conversion handlers pass a comma-separated "fileVerId|converterType" string to
 * UpdateFileConversion, which copies each stored conversion record, sets a new state and converter
 * type, and saves it. The delete and mark-as-processed handlers first load the whole report list
 * to find the row by version id, so they can write an operation log entry.
 */
using MelvoZa.Conversion;
using MelvoZa.Data;
using MelvoZa.Document;
using MelvoZa.Package.Log;
using MelvoZa.Storage;
using MelvoZa.Watermark;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MelvoZa.Website.WebControls
{
    /// <summary>
    /// Handlers return nothing to the caller; they add their output to the result dictionary passed
    /// in.
    /// </summary>
    public class ConvertPreview : RichClientControl
    {

        /// <summary>
        /// 网站管理 文件预览诊断 行详情弹窗列表
        /// </summary>
        /// <param name="result"></param>
        protected void GetFileConversionReportDetailList(Dictionary<string, object> result)
        {
            // 读取参数
            var fileVerId = Context.Request.Form["fileVerId"];
            // The service returns the detail rows as a JSON string, which is parsed into a list of
            // string-to-string maps.
            var fileReportDetailList = WebsiteUtility.Instance.ConversionManagement.GetFileConversionReportDetailList(fileVerId);

            List<Dictionary<string, string>> fileConvertionDetailList = new List<Dictionary<string, string>>();


            // This replaces the empty list created above, so the response holds exactly what the
            // JSON contains.
            fileConvertionDetailList = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(fileReportDetailList);
            result["result"] = fileConvertionDetailList;
            return;
        }

        /// <summary>
        /// 网站管理 文件预览诊断
        /// </summary>
        /// <param name="result"></param>
        public void GetFileConversionReportList(Dictionary<string, object> result)
        {
            // Only rows whose version and file are both found end up here, so this list can be
            // shorter than the requested page.
            var fileConvertionList = new List<Dictionary<string, object>>();
            // 读取参数
            var fileName = Context.Request.Form["fileName"];
            var fileExtName = Context.Request.Form["fileExtName"];
            var fileConverType = Context.Request.Form["fileConverType"];
            var fileConverState = Context.Request.Form["fileConverState"];
            var fileReportState = Context.Request.Form["fileReportState"];
            var fileReportRemark = Context.Request.Form["fileReportRemark"];
            // int.Parse throws on a missing or non-numeric value, so pagesize and pageNum are
            // required; browserPlatform below falls back to 0 instead.
            var pageSize = int.Parse(Context.Request.Form["pagesize"]);
            var pageNum = int.Parse(Context.Request.Form["pageNum"]);
            string sortDesc = Context.Request.Form["sortDesc"];
            // Only the exact string "true" gives descending order; a missing field or any other
            // text gives false.
            bool orderBy = sortDesc == "true";
            int.TryParse(Context.Request.Form["browserPlatform"], out var browserPlatform);
            int totalCount = 0;

            List<IEDoc2FileConvertionReport> fileList;
            //调用后台方法
            var res = WebsiteUtility.Instance.ConversionManagement.GetFileConversionReportList(fileName, fileExtName,
                fileConverType, fileConverState, fileReportRemark, pageSize, pageNum, orderBy, fileReportState, out totalCount, out fileList);
            // Each report row needs three lookups: conversion record, file version, then file. A
            // non-zero code or null at the version or file step skips the row entirely.
            foreach (var fileNew in fileList)
            {
                // Fetched before the version check and allowed to be null; a null record only
                // leaves the conversion keys out of the row.
                var file = WebsiteUtility.Instance.ConversionManagement.GetFileConversion(fileNew.FileId, fileNew.FileVerId, browserPlatform);
                var dic = new Dictionary<string, object>();
                int result1 = WebsiteUtility.Instance.DocumentManagement.GetFileVerById(fileNew.FileVerId, out var fileVer);
                if (fileVer != null && result1 == 0)
                {
                    int result2 = WebsiteUtility.Instance.DocumentManagement.GetFileById(fileVer.File_Id, out var fileN);
                    if (fileN != null && result2 == 0)
                    {
                        //成功获取目录树
                        var folder = WebsiteUtility.Instance.EDoc2FileManagement.GetParentFolder(fileN.ParentFolderId);
                        if (folder != null)
                        {
                            // The parent folder's name goes under the key fileConvError; when no
                            // folder is found, the key is absent.
                            dic["fileConvError"] = folder.FolderName;
                        }

                        //拼接文件所属目录树
                        string fileNamePath;
                        // The return code is not checked; whatever fileNamePath holds is used in
                        // the path below.
                        var result4 = WebsiteUtility.Instance.EDoc2FileManagement.GetFileNamePath(fileN.FilePath, out fileNamePath);

                        dic["FileName"] = fileN.FileName;
                        // The folder path and file name are joined with a backslash, e.g.
                        // "Docs\Reports" and "a.docx" give "Docs\Reports\a.docx".
                        dic["FilePath"] = $"{fileNamePath}\\{fileN.FileName}";
                        dic["FileExtName"] = fileN.FileExtName;
                        // The version label is main and sub number joined by a dot, e.g. 3 and 1
                        // give "3.1".
                        dic["File_VerId"] = $"{fileVer.File_VerNum}.{fileVer.File_SubVerNum}";
                        dic["FileVerId"] = fileNew.FileVerId.ToString();
                        if (file != null)
                        {
                            // UpdateKey carries the PDF file key of the conversion record.
                            dic["UpdateKey"] = file.PdfFileKey;
                            dic["ConverterState"] = file.ConversionState.ToString();
                            // A converter type of "undefined" is shown as an empty string.
                            if (file.ConversionType == "undefined")
                            {
                                dic["ChangeConverter"] = "";
                            }
                            else
                            {
                                dic["ChangeConverter"] = file.ConversionType;
                            }
                        }

                        dic["LastReportDateTime"] = fileNew.LastReportDateTime;
                        // Null account and user names become empty strings, so the client never
                        // receives null for these two keys.
                        dic["LastAccount"] = fileNew.LastAccount == null ? "" : fileNew.LastAccount;
                        dic["LastUserName"] = fileNew.LastUserName == null ? "" : fileNew.LastUserName;
                        dic["LastReportType"] =fileNew.LastReportType.ToString();
                        dic["LastReportRemark"] = fileNew.LastReportRemark;
                        dic["CreateDateTime"] = fileNew.CreateDateTime;
                        dic["LastProcessTime"] = fileNew.LastProcessTime;
                        dic["Status"] = fileNew.Status.ToString();


                        fileConvertionList.Add(dic);

                    }
                }
            }

            // "result" holds the service's total count across all pages, while "totalCount" holds
            // only the number of rows built for this page.
            result["result"] = totalCount;
            result["fileConvertionList"] = fileConvertionList;
            result["totalCount"] = fileConvertionList.Count;
        }

        /// <summary>
        /// [GetConvertStatus]获取转档状态
        /// </summary>
        /// <param name="result"></param>
        protected void GetConvertStatus(Dictionary<string, object> result)
        {

            var token = Context.Request.Form["token"];
            var fileVerId = 0;
            try
            {
                // A missing or non-numeric fileVerId is swallowed and leaves 0, which is passed on
                // to both lookups.
                fileVerId = int.Parse(Context.Request.Form["fileVerId"]);
            }
            catch
            {
            }
            int.TryParse(Context.Request.Form["browserPlatform"], out var browserPlatform);

            WebsiteUtility.Instance.ConversionManagement.GetConvertStatus(fileVerId, browserPlatform, out var convertStatus);

            // The conversion record is looked up by version id alone, with file id 0.
            var convertInfo = WebsiteUtility.Instance.ConversionManagement.GetFileConversion(0, fileVerId, browserPlatform);


            // Status 1 is forced in two cases: state 5200, or state 5100 when the output is
            // stored, has children, is paged and has at least 2 pages. In every other case the
            // status from GetConvertStatus is kept. If no conversion record comes back, that
            // status is kept too.
            if (convertInfo != null && ((convertInfo.ConversionState == 5100 && convertInfo.IsUseStorage == 1 && convertInfo.HaveChild == 1 && convertInfo.IsPaging == 1 && convertInfo.PageCount >= 2) || convertInfo.ConversionState == 5200))
            {
                convertStatus = 1;
            }

            result["convStatus"] = convertStatus;
        }

        /// <summary>
        /// 网站管理 文件预览诊断 删除行
        /// </summary>
        /// <param name="result"></param>
        protected void DeleteFileConversionReport(Dictionary<string, object> result)
        {
            var fileVerId = Context.Request.Form["fileVerId"];
            int totalCount = 0;
            List<IEDoc2FileConvertionReport> fileList;
            //调用后台方法
            WebsiteUtility.Instance.ConversionManagement.GetFileConversionReportList("", "", "", "", "", 10, 1, false, "", out totalCount, out fileList);
            // When more rows exist, all of them are read as one page, e.g. a total of 37 gives a
            // second call with page size 37.
            if (totalCount > fileList.Count)
                WebsiteUtility.Instance.ConversionManagement.GetFileConversionReportList("", "", "", "", "", totalCount, 1, false, "", out totalCount, out fileList);
            try
            {
                // A non-numeric fileVerId makes Convert.ToInt32 throw, and First() throws when no
                // row matches; the catch rethrows, so neither the log nor the delete runs.
                var deleteFileCon = fileList.Where(x => x.FileVerId == Convert.ToInt32(fileVerId)).First();
                string remark = "预览诊断模块删除ID：" + deleteFileCon.FileVerId+ " 删除文件名称:"+ deleteFileCon.FileName;
                // The log entry is written before the delete, so it exists even if the delete
                // below fails.
                WebsiteUtility.Instance.DocumentManagement.BackgroundOperationLogAddorDelete(WebsiteUtility.CurrentUserToken, "Dms_fileConvertion_ReportDataProvider", remark, "Add");
            }
            catch (Exception)
            {
                throw;
            }
            // The delete uses the raw form value and the current user's token; its return code is
            // passed back unchanged as resultCon.
            var resultCon = WebsiteUtility.Instance.ConversionManagement.DeleteFileConversionReport(WebsiteUtility.CurrentUserToken, fileVerId);

            result["resultCon"] = resultCon;
        }

        /// <summary>
        /// 网站管理 文件预览诊断 标记已处理
        /// </summary>
        /// <param name="result"></param>
        protected void UpdateFileConversionReport(Dictionary<string, object> result)
        {
            int totalCount = 0;
            var fileVerId = Context.Request.Form["fileVerId"];
            List<IEDoc2FileConvertionReport> fileList;
            //调用后台方法
            WebsiteUtility.Instance.ConversionManagement.GetFileConversionReportList("", "", "", "", "", 10, 1, false, "", out totalCount, out fileList);
            if (totalCount > fileList.Count)
                WebsiteUtility.Instance.ConversionManagement.GetFileConversionReportList("", "", "", "", "", totalCount, 1, false, "", out totalCount, out fileList);
            // Like the delete handler, this reads all rows when the first page of 10 does not
            // hold them. If the version is missing, First() throws before any update.
            var oldFile = fileList.Where(x => x.FileVerId == Convert.ToInt32(fileVerId)).First();
            int oldState = oldFile.FileConverState;

            // The old row was read before this update so that the log below can compare it with
            // the row after the change.
            var resultCon = WebsiteUtility.Instance.ConversionManagement.UpdateFileConversionReport(fileVerId);
            // The list is read again after the update, with the same first-page-then-all rule, so
            // NewFile1 reflects the stored state after the change.
            WebsiteUtility.Instance.ConversionManagement.GetFileConversionReportList("", "", "", "", "", 10, 1, false, "", out totalCount, out fileList);
            if (totalCount > fileList.Count)
                WebsiteUtility.Instance.ConversionManagement.GetFileConversionReportList("", "", "", "", "", totalCount, 1, false, "", out totalCount, out fileList);

            // First() throws here if the row is gone after the update; the update has already run
            // by then, but no log entry is written.
            var NewFile1 = fileList.Where(x => x.FileVerId == Convert.ToInt32(fileVerId)).First();
            int NewState1 = NewFile1.FileConverState;
            string remark = "文件ID为:" + oldFile.FileVerId + ",用户反馈文件名:"+ oldFile.FileName+",标记已处理";
            // The log gets both the old and the new row objects.
            WebsiteUtility.Instance.DocumentManagement.BackgroundOperationLogUpdate(WebsiteUtility.CurrentUserToken, "Dms_fileConvertion_ReportDataProvider", oldFile, NewFile1, remark);
            result["resultCon"] = resultCon;
        }

        /// <summary>
        /// 网站管理 文件预览诊断  按转档器转档
        /// </summary>
        /// <param name="result"></param>
        protected void UpdateReportConverType(Dictionary<string, object> result)
        {
            var strObj = Context.Request.Form["FileVerIdList"];
            var converterTypeObj = Context.Request.Form["ConverterList"];
            // The two lists are paired by position, so ConverterList needs at least as many
            // entries as FileVerIdList, or the indexing below throws.
            var strArr = strObj.ToString().Split(',');
            var converterTypeArr = converterTypeObj.ToString().Split(',');
            string list = "";
            // E.g. "12,15" with "A,B" builds "12|A,15|B,"; the trailing comma yields an empty
            // entry that UpdateFileConversion skips.
            for (int i = 0; i < strArr.Length; i++)
            {
                list = list + strArr[i] + "|" + converterTypeArr[i] + ",";
            }

            int resultCon = UpdateFileConversion(list, 1);
            // The reports are marked processed only when the conversion update returns 0, and the
            // raw comma list of version ids is passed unchanged.
            if (resultCon == 0)
            {
                resultCon = WebsiteUtility.Instance.ConversionManagement.UpdateFileConversionReport(strObj);
            }
            result["result"] = resultCon;
        }

        /// <summary>
        /// 网站管理 文件预览诊断  按原有转档器重新生成
        /// </summary>
        /// <param name="result"></param>
        protected void UpdateReportConver(Dictionary<string, object> result)
        {
            // filelist must already be in the "fileVerId|converterType," form that
            // UpdateFileConversion expects.
            var strObj = Context.Request.Form["filelist"];
            int resultCon = UpdateFileConversion(strObj, 1);
            // Any code above 1 is reported as 1; 0 and -1 pass through unchanged.
            if (resultCon > 1)
                resultCon = 1;
            result["result"] = resultCon;
        }



        /// <summary>
        /// 网站管理 文件预览诊断 获取转档器列表信息
        /// </summary>
        /// <param name="result"></param>
        protected void GetAllConverterItems(Dictionary<string, object> result)
        {
            // The value is a JSON string, or null when no converter configuration exists.
            var resultCon = GetAllConverterItemsJson();
            result["resultCon"] = resultCon;
        }

        /// <summary>
        /// 当显示图像文件加密或文件版本不可读的诊断时。如果用户标记已处理了。再点击尝试在线预览时，尝试重生成jpg，同级缩略图，大缩略图
        /// </summary>
        /// <param name="fileVerId"></param>
        /// <param name="browserPlatform"></param>
        /// <returns></returns>
        public int UpdateFileConversion(string fileVerId, int browserPlatform = 1)
        {
            // -1 is returned when no entry has a stored conversion record; otherwise the code of
            // the last saved entry is returned, and earlier codes are overwritten.
            int result = -1;
            // One info object is reused for every entry, and its fields are overwritten on each
            // pass.
            EDoc2FileConversionInfo convInfo = new EDoc2FileConversionInfo();
            string[] listArr = fileVerId.Split(',');
            for (int i = 0; i < listArr.Length; i++)
            {
                // Empty entries, such as the one after a trailing comma, are skipped.
                if (listArr[i] != "")
                {
                    // Each entry needs a "|" followed by a converter type; without it
                    // fileConList[1] throws, and a non-numeric version id makes int.Parse throw.
                    string[] fileConList = listArr[i].Split('|');
                    IEDoc2FileConversion fileCon = null;
                    int result1 = WebsiteUtility.Instance.DocumentManagement.GetFileConversion(WebsiteUtility.CurrentUserToken, 0, int.Parse(fileConList[0]), 0, browserPlatform, out fileCon);

                    string remark = "尝试按转档器" + fileConList[1] + "重新生成";
                    string type = "PreviewDiagnostics";
                    // A log entry is written for every non-empty entry, even when no conversion
                    // record is found and nothing is saved.
                    WebsiteUtility.Instance.DocumentManagement.BackgroundOperationLogAddorDelete(WebsiteUtility.CurrentUserToken, type, remark, "Add");
                    if (fileCon != null)
                    {
                        var converterType = fileConList[1];
                        // The default state is 5000; OWAConverter and WebOfficeConverter, in any
                        // letter case, get 5200, which GetConvertStatus then always reports as
                        // status 1.
                        int state = 5000;
                        if (converterType.Equals("OWAConverter", StringComparison.OrdinalIgnoreCase) ||
                            converterType.Equals("WebOfficeConverter", StringComparison.OrdinalIgnoreCase)
                           )
                            state = 5200;

                        // Apart from state, time, converter type and version id, every field below
                        // is copied from the stored record.
                        convInfo.ConversionDirId = fileCon.ConversionDirId;
                        convInfo.PreviewPath = fileCon.PreviewPath;
                        convInfo.ConversionState = state;
                        convInfo.ThumbnailPath = fileCon.ThumbnailPath;
                        convInfo.ConversionTime = DateTime.Now;
                        convInfo.ConversionType = converterType;
                        convInfo.FileExtName = fileCon.FileExtName;
                        convInfo.FileVerId = int.Parse(fileConList[0]);
                        convInfo.InstanceId = fileCon.InstanceId;
                        convInfo.ConvFileLength = fileCon.ConvFileLength;
                        convInfo.FileId = fileCon.FileId;
                        convInfo.RegionId = fileCon.RegionId;
                        convInfo.FileExtName = fileCon.FileExtName;
                        convInfo.ConversionError = fileCon.ConversionError;
                        convInfo.PreviewPath = fileCon.PreviewPath;
                        convInfo.ConversionFileKey = fileCon.ConversionFileKey;
                        convInfo.ConversionFileLength = fileCon.ConversionFileLength;
                        convInfo.ConversionFileName = fileCon.ConversionFileName;
                        convInfo.EndTime = fileCon.EndTime;
                        convInfo.FilePath = fileCon.FilePath;
                        convInfo.HaveChild = fileCon.HaveChild;
                        convInfo.ImageSize = fileCon.ImageSize;
                        convInfo.IsPaging = fileCon.IsPaging;
                        convInfo.PageCount = fileCon.PageCount;
                        convInfo.IsUseStorage = fileCon.IsUseStorage;
                        convInfo.MachineKey = fileCon.MachineKey;
                        convInfo.MiddleImageFileKey = fileCon.MiddleImageFileKey;
                        convInfo.MiddleImageFileLength = fileCon.MiddleImageFileLength;
                        convInfo.MiddleImageFileName = fileCon.MiddleImageFileName;
                        convInfo.MiddleImageSize = fileCon.MiddleImageSize;
                        convInfo.PdfFileKey = fileCon.PdfFileKey;
                        convInfo.PdfFileLength = fileCon.PdfFileLength;
                        convInfo.PdfFileName = fileCon.PdfFileName;
                        convInfo.StartTime = fileCon.StartTime;
                        convInfo.SystemType = fileCon.SystemType;
                        convInfo.ThumbnailFileKey = fileCon.ThumbnailFileKey;
                        convInfo.ThumbnailFileLength = fileCon.ThumbnailFileLength;
                        convInfo.ThumbnailFileName = fileCon.ThumbnailFileName;

                        result = WebsiteUtility.Instance.ConversionManagement.UpdateFileConversion(convInfo, false);
                    }
                }
            }

            return result;

        }

        /// <summary>
        /// Replaces only the PDF key, length and name, plus the state when convState is above 0,
        /// and keeps the other stored fields. A null EndTime or StartTime is kept as null,
        /// and the length must parse as a long.
        /// </summary>
        public void UpdateFileConversionItem(string fileVerId, string pdfFileKey, string PdfFileLength, string PdfFileName, int convState = 5002, int browserPlatform = 1)
        {
            IEDoc2FileConversion fileCon = null;
            EDoc2FileConversionInfo convInfo = new EDoc2FileConversionInfo();
            // fileVerId must parse as an int; when no record comes back, the method ends without
            // saving or reporting anything.
            int result1 = WebsiteUtility.Instance.DocumentManagement.GetFileConversion(WebsiteUtility.CurrentUserToken, 0, int.Parse(fileVerId), 0, browserPlatform, out fileCon);
            if (fileCon != null)
            {
                convInfo.ConversionDirId = fileCon.ConversionDirId;
                convInfo.PreviewPath = fileCon.PreviewPath;
                convInfo.ConversionState = convState > 0 ? convState : fileCon.ConversionState;
                convInfo.ThumbnailPath = fileCon.ThumbnailPath;
                convInfo.ConversionTime = DateTime.Now;
                convInfo.ConversionType = fileCon.ConversionType;
                convInfo.FileExtName = fileCon.FileExtName;
                convInfo.FileVerId = fileCon.FileVerId;
                convInfo.InstanceId = fileCon.InstanceId;
                convInfo.ConvFileLength = fileCon.ConvFileLength;
                convInfo.FileId = fileCon.FileId;
                convInfo.RegionId = fileCon.RegionId;
                convInfo.FileExtName = fileCon.FileExtName;
                convInfo.ConversionError = fileCon.ConversionError;
                convInfo.PreviewPath = fileCon.PreviewPath;
                convInfo.ConversionFileKey = fileCon.ConversionFileKey;
                convInfo.ConversionFileLength = fileCon.ConversionFileLength;
                convInfo.ConversionFileName = fileCon.ConversionFileName;
                convInfo.EndTime = fileCon.EndTime;
                convInfo.FilePath = fileCon.FilePath;
                convInfo.HaveChild = fileCon.HaveChild;
                convInfo.ImageSize = fileCon.ImageSize;
                convInfo.IsPaging = fileCon.IsPaging;
                convInfo.PageCount = fileCon.PageCount;
                convInfo.IsUseStorage = fileCon.IsUseStorage;
                convInfo.MachineKey = fileCon.MachineKey;
                convInfo.MiddleImageFileKey = fileCon.MiddleImageFileKey;
                convInfo.MiddleImageFileLength = fileCon.MiddleImageFileLength;
                convInfo.MiddleImageFileName = fileCon.MiddleImageFileName;
                convInfo.MiddleImageSize = fileCon.MiddleImageSize;
                convInfo.PdfFileKey = pdfFileKey;
                convInfo.PdfFileLength = Convert.ToInt64(PdfFileLength);
                convInfo.PdfFileName = PdfFileName;
                convInfo.StartTime = fileCon.StartTime;
                convInfo.SystemType = fileCon.SystemType;
                convInfo.ThumbnailFileKey = fileCon.ThumbnailFileKey;
                convInfo.ThumbnailFileLength = fileCon.ThumbnailFileLength;
                convInfo.ThumbnailFileName = fileCon.ThumbnailFileName;
                WebsiteUtility.Instance.ConversionManagement.UpdateFileConversion(convInfo, false);
            }
        }

        /// <summary>
        /// Builds a JSON array of converter descriptions sorted by name, with all values as
        /// strings; returns null when there is no configuration.
        /// </summary>
        public string GetAllConverterItemsJson()
        {
            List<Dictionary<string, string>> ConvertItemsDic = new List<Dictionary<string, string>>();
            var configurations = WebsiteUtility.Instance.ConversionManagement.GetConfigurations();
            if (configurations != null)
            {
                foreach (var item in configurations.ConverterItems.OrderBy(x => x.Name))
                {
                    var moduleName = item.RequiredLicMdlName;//获取转档器依赖的模块

                    // A converter is left out only when it names a module and that module's
                    // license is not enabled; converters with no module name are always kept.
                    var enabled = SystemManager.LicenseInfo.IsModuleEnable(moduleName);
                    if (!string.IsNullOrEmpty(moduleName) && !enabled)
                    {
                        continue;
                    }
                    Dictionary<string, string> convertItemDic = new Dictionary<string, string>();
                    convertItemDic.Add("defaultExts", item.DefaultExts);
                    convertItemDic.Add("description", item.Description);
                    // Booleans are lowercased to "true" or "false" to match JSON-style text.
                    convertItemDic.Add("enabled", item.Enabled.ToString().ToLower());
                    convertItemDic.Add("h5Enabled", item.H5Enabled.ToString().ToLower());
                    convertItemDic.Add("appEnabled", item.APPEnabled.ToString().ToLower());
                    convertItemDic.Add("name", item.Name);
                    convertItemDic.Add("supportExts", item.SupportExts);
                    convertItemDic.Add("type", item.Type);
                    ConvertItemsDic.Add(convertItemDic);
                }
                return JsonConvert.SerializeObject(ConvertItemsDic);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the file's latest version id, or 0 when the file lookup returns a non-zero code;
        /// fileid must parse as an int.
        /// </summary>
        protected int GetFileVerId(string fileid)
        {
            int result = WebsiteUtility.Instance.DocumentManagement.GetFileById(int.Parse(fileid), out var file);
            if (result == 0)
            {
                return file.FileLastVerId;
            }
            return 0;
        }

        /// <summary>
        /// 根据文件版本下载文件
        /// </summary>
        /// <param name="fileVer"></param>
        /// <param name="callback"></param>
        public virtual void DownloadFileByFileVer(IEDoc2FileVer fileVer, Func<Stream, string, int> callback)
        {
            try
            {
                var instance = WebsiteUtility.Instance;
               // The version's storage directory is resolved first, then that directory's server,
               // then the version's absolute path.
               IEDoc2StorageDirectory storageDirectory = instance.EDoc2FileVerManagement.GetStorageDirectory(fileVer.Dir_Id);
                var server = instance.EDoc2StorageDirectoryManagement.GetStorageServer(storageDirectory.ServerId);
                var filepath= instance.StorageManagement.GetAbsolutePathInternal(fileVer);

            }
            catch (Exception ex)
            {
                // Any failure in these lookups is logged with its full text and is not rethrown.
                LogManager.Error("", ex.ToString());
            }
        }

    }
}
