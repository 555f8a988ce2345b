/*
 * Serves the administration of document preview conversion: it lists failed conversions, failed
 * thumbnail tasks and queued work, triggers reconversion, deletes error records, sends a print
 * message and reports counts per conversion state. Each private method takes a caller-supplied
 * result dictionary and reads its inputs from the current request's form fields. It calls the
 * document or conversion management services, mostly with the current user's token, and writes the
 * outcome back into that dictionary. The methods share no state beyond the request context and the
 * dictionary passed in, so they can be called in any order. Listing methods flatten each record
 * into a string-keyed dictionary, with personal and team path prefixes replaced by display names.
 */
namespace MelvoZa.Website.WebControls
{
    using MelvoZa.AppService;
    using MelvoZa.Conversion;
    using MelvoZa.Package.Log;
    using MelvoZa.Security;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class PreviewFixManager : RichClientControl
    {
        /// <summary>
        /// Sends a print message for one file version and stores the service's return code under
        /// "result". Both ids come from the request; when either is missing or not numeric,
        /// TryParse leaves it at 0 and that 0 is passed on unchanged.
        /// </summary>
        private void PreviewPrintOperate(Dictionary<string, object> result)
        {
            // Stays 0 when the service call throws, so the client still gets a "result" entry
            // alongside the error text.
            int num = 0;
            int fileId = 0;
            // TryParse returns false on a null or non-numeric value instead of throwing, so a bad
            // FileId never reaches the catch below.
            int.TryParse((string)base.Context.Request.Form["FileId"], out fileId);
            int num3 = 0;
            int.TryParse(PageHelper.GetRequestValue("FileVerId"), out num3);
            try
            {
                num = WebsiteUtility.Instance.DocumentManagement.SendPrintMessage(WebsiteUtility.CurrentUserToken, fileId, 0x149, num3);
            }
            catch (Exception exception)
            {
                // Only the exception text is returned; "result" is still written after the catch,
                // holding the initial 0.
                result["Message"] = exception.Message;
            }
            result["result"] = num;
        }

        /// <summary>
        /// Asks the service to reconvert every conversion that ended in error for the current user.
        /// The service's return value goes under "result", and it stays 0 if the call throws.
        /// </summary>
        private void ReconvertAll(Dictionary<string, object> result)
        {
            int num = 0;
            try
            {
                num = WebsiteUtility.Instance.DocumentManagement.ReconvertAllConvError(WebsiteUtility.CurrentUserToken);
            }
            catch (Exception exception)
            {
                result["Massage"] = exception.Message;
            }
            result["result"] = num;
        }

        /// <summary>
        /// Same pattern as ReconvertAll, but for thumbnail tasks that ended in error rather than
        /// full conversions.
        /// </summary>
        private void ReconvertAllThumError(Dictionary<string, object> result)
        {
            int num = 0;
            try
            {
                num = WebsiteUtility.Instance.DocumentManagement.ReconvertAllThumError(WebsiteUtility.CurrentUserToken);
            }
            catch (Exception exception)
            {
                result["Massage"] = exception.Message;
            }
            result["result"] = num;
        }

        /// <summary>
        /// Returns one page of failed conversion records matching the optional extension,
        /// error-text and file-name filters. It also returns the total match count, so the client
        /// can compute the number of pages.
        /// </summary>
        private void GetAllFileConvErrorEntity(Dictionary<string, object> result)
        {
            // Convert.ToInt32 on a missing field (null) gives 0, but non-numeric text throws, and
            // that exception is not caught here.
            int pageIndex = Convert.ToInt32((string)base.Context.Request.Form["pageNum"]);
            int num2 = Convert.ToInt32((string)base.Context.Request.Form["pageSize"]);
            string extName = (string)base.Context.Request.Form["fileExtName"];
            string convError = (string)base.Context.Request.Form["convError"];
            string fileName = (string)base.Context.Request.Form["fileName"];
            List<MelvoZa.Document.IEDoc2FileConversion> collFileConversion;
            int recordCount = 0;
            // Fixed system type and state code are passed straight to the service as its filter
            // arguments.
            int sysType = 2;
            int fileConvention_ConverState = 0x1387;
            int allFileConvErrorEntity = WebsiteUtility.Instance.DocumentManagement.GetAllFileConvErrorEntity(WebsiteUtility.CurrentUserToken, extName, convError, fileName, pageIndex, num2, sysType, fileConvention_ConverState, out recordCount, out collFileConversion);
            List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
            // The service may leave the out list null; in that case an empty "fileConvError" list
            // is returned together with the service code.
            if (collFileConversion != null)
            {
                foreach (MelvoZa.Document.IEDoc2FileConversion conversion in collFileConversion)
                {
                    Dictionary<string, object> dictionary = new Dictionary<string, object> {
                        { 
                            "InstanceId",
                            conversion.InstanceId
                        },
                        { 
                            "FileVerId",
                            conversion.FileVerId
                        },
                        { 
                            "FileExtName",
                            conversion.FileExtName
                        }
                    };
                    // Personal-space paths are stored with a fixed prefix; it is swapped for the
                    // current user's display name. For example, "PersonalRoot/docs/a.pdf" becomes
                    // the personal space name followed by "/docs/a.pdf".
                    if (conversion.FilePath.StartsWith("PersonalRoot"))
                    {
                        int startIndex = "PersonalRoot".Length;
                        dictionary["FilePath"] = WebsiteUtility.GetPersonalSpaceName() + conversion.FilePath.Substring(startIndex, conversion.FilePath.Length - startIndex);
                    }
                    else
                    {
                        dictionary["FilePath"] = conversion.FilePath;
                    }
                    dictionary["ConvType"] = conversion.ConversionType;
                    dictionary["ConvError"] = conversion.ConversionError;
                    dictionary["ConvTime"] = conversion.ConversionTime;
                    dictionary["FolderName"] = conversion.FolderName;
                    dictionary["FileName"] = conversion.FileName;
                    dictionary["FileVer"] = conversion.FileVer;
                    dictionary["SysType"] = conversion.SystemType;
                    list.Add(dictionary);
                }
            }
            // "result" carries the service status code, while "totalCount" is the unpaged match
            // count from the out parameter.
            result["result"] = allFileConvErrorEntity;
            result["fileConvError"] = list;
            result["totalCount"] = recordCount;
        }

        /// <summary>
        /// Thumbnail counterpart of GetAllFileConvErrorEntity. It pages thumbnail tasks in the
        /// THUMBNAIL_ERROR state and adds FileId and TaskId to each row, so the client can address
        /// individual tasks.
        /// </summary>
        private void GetAllFileThumConvErrorEntity(Dictionary<string, object> result)
        {
            int pageIndex = Convert.ToInt32((string)base.Context.Request.Form["pageNum"]);
            int pageSize = Convert.ToInt32((string)base.Context.Request.Form["pageSize"]);
            string extName = (string)base.Context.Request.Form["fileExtName"];
            string convError = (string)base.Context.Request.Form["convError"];
            string fileName = (string)base.Context.Request.Form["fileName"];
            List<MelvoZa.Document.IEDoc2ThumbnailTask> collThumbnailTask;
            // Restricting the state list to THUMBNAIL_ERROR is what makes this an error listing;
            // GetThumWaitConversionList calls the same service with waiting and converting states
            // instead.
            List<ConversionState> convStateList = new List<ConversionState> { ConversionState.THUMBNAIL_ERROR };
            int recordCount = 0;
            int allFileThumConvErrorEntity = WebsiteUtility.Instance.DocumentManagement.GetAllFileThumConvErrorEntity(WebsiteUtility.CurrentUserToken, extName, convError, fileName, pageIndex, pageSize, convStateList, out recordCount, out collThumbnailTask);
            List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
            if (collThumbnailTask != null)
            {
                foreach (MelvoZa.Document.IEDoc2ThumbnailTask task in collThumbnailTask)
                {
                    Dictionary<string, object> dictionary = new Dictionary<string, object> {
                        { 
                            "FileVerId",
                            task.FileVerId
                        }
                    };
                    if (task.FilePath.StartsWith("PersonalRoot"))
                    {
                        int startIndex = "PersonalRoot".Length;
                        dictionary["FilePath"] = WebsiteUtility.GetPersonalSpaceName() + task.FilePath.Substring(startIndex, task.FilePath.Length - startIndex);
                    }
                    else
                    {
                        dictionary["FilePath"] = task.FilePath;
                    }
                    dictionary["ConvType"] = task.ConvType;
                    dictionary["ConvError"] = task.ConvError;
                    // The task's creation time is sent as "ConvTime", so clients read the same key
                    // from both error listings.
                    dictionary["ConvTime"] = task.CreateTime;
                    dictionary["FolderName"] = task.FolderName;
                    dictionary["FileName"] = task.FileName;
                    dictionary["FileVer"] = task.FileVer;
                    dictionary["FileId"] = task.FileId;
                    dictionary["TaskId"] = task.TaskId;
                    list.Add(dictionary);
                }
            }
            result["result"] = allFileThumConvErrorEntity;
            result["fileConvError"] = list;
            result["totalCount"] = recordCount;
        }

        /// <summary>
        /// Reconverts each selected file version, pairing the comma-separated "fileVerIds" and
        /// "systemTypes" lists by position. For example, "10,11" with "1,2" reconverts version 10
        /// with system type 1 and version 11 with system type 2. The reply is a one-element list
        /// holding the return code of the last reconversion attempted.
        /// </summary>
        private void ReconvertFileVer(Dictionary<string, object> result)
        {
            int num = 1;
            List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
            try
            {
                string[] strArray = base.Context.Request.Form["fileVerIds"].ToString().Split(new char[] { ',' });
                string[] strArray2 = base.Context.Request.Form["systemTypes"].ToString().Split(new char[] { ',' });
                // When systemTypes has fewer entries than fileVerIds, indexing throws partway
                // through; the outer catch then ends the loop, and any earlier reconversions are
                // not undone.
                for (int i = 0; i < strArray.Length; i++)
                {
                    // Parse errors here fall outside the inner try, so a non-numeric id stops the
                    // whole batch instead of skipping one entry.
                    int fileVerId = Convert.ToInt32(strArray[i]);
                    int sysType = Convert.ToInt32(strArray2[i]);
                    try
                    {
                        num = WebsiteUtility.Instance.DocumentManagement.ReconvertFileVer(WebsiteUtility.CurrentUserToken, fileVerId, sysType);
                        // The conversion record is reloaded after reconverting so the log entry
                        // can name the file. It is written only when the record exists and has
                        // positive file and version ids.
                        MelvoZa.Document.IEDoc2FileConversion fileConversion = WebsiteUtility.Instance.ConversionManagement.GetFileConversion(0, fileVerId, sysType);
                        if (((fileConversion != null) && (fileConversion.FileVerId > 0)) && (fileConversion.FileId > 0))
                        {
                            string operateInfo = "选中生成ID：" + fileConversion.FileVerId.ToString() + " 选中生成文件名称:" + fileConversion.FileName;
                            WebsiteUtility.Instance.DocumentManagement.BackgroundOperationLogAddorDelete(WebsiteUtility.CurrentUserToken, "Dms_fileConvertion_ReportDataProvider", operateInfo, "Add");
                        }
                    }
                    catch (Exception exception)
                    {
                        // A failure for one version is logged and the loop moves on to the next,
                        // so one bad id doesn't block the rest of the batch.
                        LogManager.Error("ReconvertFileVer", exception.Message, null);
                    }
                }
            }
            catch (Exception exception2)
            {
                result["Massage"] = exception2.Message;
                // On a batch-level failure the code is forced back to 1, whatever earlier
                // iterations returned.
                num = 1;
            }
            Dictionary<string, object> item = new Dictionary<string, object> {
                { 
                    "result",
                    num
                }
            };
            list.Add(item);
            result["result"] = list;
        }

        /// <summary>
        /// Thumbnail counterpart of ReconvertFileVer. It takes only version ids and reconverts each
        /// one, logging per-item failures and moving on. The reply is a one-element list with the
        /// return code of the last attempt.
        /// </summary>
        private void ReconvertThumFileVer(Dictionary<string, object> result)
        {
            int num = 1;
            List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
            try
            {
                // Empty entries are not removed, so a trailing comma such as "1,2," reconverts 1
                // and 2. The empty third entry then throws a FormatException in the outer try, and
                // that catch sets the result to 1.
                foreach (string str in base.Context.Request.Form["fileVerIds"].ToString().Split(new char[] { ',' }))
                {
                    int fileVerId = Convert.ToInt32(str);
                    try
                    {
                        num = WebsiteUtility.Instance.DocumentManagement.ReconvertThumFileVer(WebsiteUtility.CurrentUserToken, fileVerId);
                    }
                    catch (Exception exception)
                    {
                        LogManager.Error("ReconvertThumFileVer", exception.Message, null);
                    }
                }
            }
            catch (Exception exception2)
            {
                result["Massage"] = exception2.Message;
                num = 1;
            }
            Dictionary<string, object> item = new Dictionary<string, object> {
                { 
                    "result",
                    num
                }
            };
            list.Add(item);
            result["result"] = list;
        }

        /// <summary>
        /// Deletes conversion error records for the position-paired "fileVerIds" and "systemTypes"
        /// lists. There is no per-item catch, so the first failure stops the loop; records already
        /// deleted stay deleted, and the result becomes 1.
        /// </summary>
        private void DeleteFileConvErrorEntity(Dictionary<string, object> result)
        {
            int num = 1;
            List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
            Dictionary<string, object> item = new Dictionary<string, object>();
            try
            {
                string[] strArray = base.Context.Request.Form["fileVerIds"].ToString().Split(new char[] { ',' });
                string[] strArray2 = base.Context.Request.Form["systemTypes"].ToString().Split(new char[] { ',' });
                for (int i = 0; i < strArray.Length; i++)
                {
                    int fileVerId = Convert.ToInt32(strArray[i]);
                    int sysType = Convert.ToInt32(strArray2[i]);
                    // Each call overwrites num, so the reply reflects only the last deletion
                    // performed.
                    num = WebsiteUtility.Instance.DocumentManagement.DeleteFileConvErrorEntity(WebsiteUtility.CurrentUserToken, fileVerId, sysType);
                }
            }
            catch (Exception exception)
            {
                result["Massage"] = exception.Message;
                num = 1;
            }
            item["result"] = num;
            list.Add(item);
            result["result"] = list;
        }

        /// <summary>
        /// Deletes thumbnail error records in one batch service call, rather than one call per id
        /// as the other delete does.
        /// </summary>
        private void DeleteThumFileConvErrorEntity(Dictionary<string, object> result)
        {
            int num = 1;
            List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
            Dictionary<string, object> item = new Dictionary<string, object>();
            try
            {
                // RemoveEmptyEntries drops blank items, so "1,,2," yields [1, 2]; any remaining
                // non-numeric item throws and is reported through the catch.
                List<int> fileVerIds = (from a in base.Context.Request.Form["fileVerIds"].ToString().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries) select Convert.ToInt32(a)).ToList<int>();
                num = WebsiteUtility.Instance.DocumentManagement.DeleteThumFileConvErrorEntity(fileVerIds);
            }
            catch (Exception exception)
            {
                result["Massage"] = exception.Message;
                num = 1;
            }
            item["result"] = num;
            list.Add(item);
            result["result"] = list;
        }

        /// <summary>
        /// Returns one page of conversions that are still queued or running, for both full and
        /// thumbnail conversion. Unlike the error listings, it queries the conversion service
        /// directly and takes no error-text filter.
        /// </summary>
        private void GetWaitConversionList(Dictionary<string, object> result)
        {
            List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
            int pageIndex = Convert.ToInt32((string)base.Context.Request.Form["pageNum"]);
            int pageSize = Convert.ToInt32((string)base.Context.Request.Form["pageSize"]);
            string extName = (string)base.Context.Request.Form["fileExtName"];
            string name = (string)base.Context.Request.Form["fileName"];
            List<MelvoZa.Document.IEDoc2FileConversion> collFileConversion = null;
            // These four states are the same set that GetConversionCountGroupByState adds up as
            // "wait", so the list and the counter cover the same records.
            List<ConversionState> stateList = new List<ConversionState> { ConversionState.WAITING, ConversionState.CONVERTING, ConversionState.THUMBNAIL_WAITING, ConversionState.THUMBNAIL_CONVERTING };
            int recordCount = 0;
            // Note the argument order: pageSize comes before pageIndex in this call, the reverse
            // of the document service calls above.
            int fileConversionList2 = WebsiteUtility.Instance.ConversionManagement.GetFileConversionList2(0, extName, name, stateList, pageSize, pageIndex, true, out recordCount, out collFileConversion);
            foreach (MelvoZa.Document.IEDoc2FileConversion conversion in collFileConversion)
            {
                Dictionary<string, object> item = new Dictionary<string, object> {
                    { 
                        "InstanceId",
                        conversion.InstanceId
                    },
                    { 
                        "FileVerId",
                        conversion.FileVerId
                    },
                    { 
                        "ConvType",
                        conversion.ConversionType
                    },
                    { 
                        "SysType",
                        conversion.SystemType
                    },
                    { 
                        "ConvTime",
                        conversion.ConversionTime
                    }
                };
                if (conversion.FilePath.StartsWith("PersonalRoot"))
                {
                    int startIndex = "PersonalRoot".Length;
                    item["FilePath"] = WebsiteUtility.GetPersonalSpaceName() + conversion.FilePath.Substring(startIndex, conversion.FilePath.Length - startIndex);
                }
                else if (conversion.FilePath.StartsWith("Team"))
                {
                    int length = "Team".Length;
                    item["FilePath"] = SR.GetString("Team") + conversion.FilePath.Substring(length, conversion.FilePath.Length - length);
                }
                else
                {
                    item["FilePath"] = conversion.FilePath;
                }
                item["FileVerNum"] = conversion.FileVerNum;
                list.Add(item);
            }
            result["result"] = fileConversionList2;
            result["fileConversionList"] = list;
            result["totalCount"] = recordCount;
        }

        /// <summary>
        /// Pages thumbnail tasks in the waiting or converting states by reusing the thumbnail error
        /// query with a different state list and an empty error filter.
        /// </summary>
        private void GetThumWaitConversionList(Dictionary<string, object> result)
        {
            List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
            int pageIndex = Convert.ToInt32((string)base.Context.Request.Form["pageNum"]);
            int pageSize = Convert.ToInt32((string)base.Context.Request.Form["pageSize"]);
            string extName = (string)base.Context.Request.Form["fileExtName"];
            string name = (string)base.Context.Request.Form["fileName"];
            List<MelvoZa.Document.IEDoc2ThumbnailTask> collThumbnailTask = null;
            List<ConversionState> convStateList = new List<ConversionState> { ConversionState.WAITING, ConversionState.CONVERTING, ConversionState.THUMBNAIL_WAITING, ConversionState.THUMBNAIL_CONVERTING };
            int recordCount = 0;
            // Passing "" as the error text means no error filter is applied in this call.
            int allFileThumConvErrorEntity = WebsiteUtility.Instance.DocumentManagement.GetAllFileThumConvErrorEntity(WebsiteUtility.CurrentUserToken, extName, "", name, pageIndex, pageSize, convStateList, out recordCount, out collThumbnailTask);
            foreach (MelvoZa.Document.IEDoc2ThumbnailTask task in collThumbnailTask)
            {
                Dictionary<string, object> item = new Dictionary<string, object> {
                    { 
                        "FileVerId",
                        task.FileVerId
                    }
                };
                item["ConvType"] = task.ConvType;
                item["ConvTime"] = task.CreateTime;
                if (task.FilePath.StartsWith("PersonalRoot"))
                {
                    int startIndex = "PersonalRoot".Length;
                    item["FilePath"] = WebsiteUtility.GetPersonalSpaceName() + task.FilePath.Substring(startIndex, task.FilePath.Length - startIndex);
                }
                else if (task.FilePath.StartsWith("Team"))
                {
                    int length = "Team".Length;
                    item["FilePath"] = SR.GetString("Team") + task.FilePath.Substring(length, task.FilePath.Length - length);
                }
                else
                {
                    item["FilePath"] = task.FilePath;
                }
                // The task's FileVer is sent under "FileVerNum", so rows match the keys of the
                // non-thumbnail waiting list.
                item["FileVerNum"] = task.FileVer;
                item["FileId"] = task.FileId;
                item["TaskId"] = task.TaskId;
                list.Add(item);
            }
            result["result"] = allFileThumConvErrorEntity;
            result["fileConversionList"] = list;
            result["totalCount"] = recordCount;
        }

        /// <summary>
        /// Builds success, error and waiting totals, first for conversions and then for thumbnail
        /// conversions, each from a map of state to count. For example, {CONVERTED: 5,
        /// THUMBNAIL_CONVERTED: 3, WAITING: 2, CONVERTING: 1} gives success 8, wait 3 and error 0.
        /// </summary>
        private void GetConversionCountGroupByState(Dictionary<string, object> result)
        {
            Dictionary<ConversionState, int> dictionary;
            Dictionary<string, object> item = new Dictionary<string, object>();
            // The same out dictionary variable is reused for the thumbnail query below, so the
            // conversion totals must be computed before that call.
            int conversionCountGroupByState = WebsiteUtility.Instance.ConversionManagement.GetConversionCountGroupByState(null, out dictionary);
            // A nonzero code skips that group, so its keys are simply missing from
            // "conversionStateCount" instead of being set to zero.
            if (conversionCountGroupByState == 0)
            {
                // States that are absent from the map count as 0, because the service returns only
                // the states that actually occur.
                int num2 = dictionary.ContainsKey(ConversionState.CONVERTED) ? dictionary[ConversionState.CONVERTED] : 0;
                item["success"] = (dictionary.ContainsKey(ConversionState.THUMBNAIL_CONVERTED) ? dictionary[ConversionState.THUMBNAIL_CONVERTED] : 0) + num2;
                // Error states are the enum range ERROR_USER to ERROR_INTERNAL, inclusive, plus
                // ERROR_UNKNOWN; this depends on the numeric order of the enum members.
                item["error"] = dictionary.Where<KeyValuePair<ConversionState, int>>(c => (((c.Key >= ConversionState.ERROR_USER) && (c.Key <= ConversionState.ERROR_INTERNAL)) || (c.Key == ConversionState.ERROR_UNKNOWN))).Select<KeyValuePair<ConversionState, int>, int>(c => c.Value).Sum();
                item["wait"] = dictionary.Where<KeyValuePair<ConversionState, int>>(delegate (KeyValuePair<ConversionState, int> c) {
                    List<ConversionState> source = new List<ConversionState> {
                        ConversionState.WAITING,
                        ConversionState.CONVERTING,
                        ConversionState.THUMBNAIL_WAITING,
                        ConversionState.THUMBNAIL_CONVERTING
                    };
                    return source.Contains(c.Key);
                }).Select<KeyValuePair<ConversionState, int>, int>(c => c.Value).Sum();
            }
            // This reassignment means "result" reports only the status of the thumbnail count
            // query, not the first query.
            conversionCountGroupByState = WebsiteUtility.Instance.ConversionManagement.GetThumbnailConvCountGroupByState(out dictionary);
            if (conversionCountGroupByState == 0)
            {
                int num3 = dictionary.ContainsKey(ConversionState.CONVERTED) ? dictionary[ConversionState.CONVERTED] : 0;
                item["thumsuccess"] = (dictionary.ContainsKey(ConversionState.THUMBNAIL_CONVERTED) ? dictionary[ConversionState.THUMBNAIL_CONVERTED] : 0) + num3;
                item["thumerror"] = dictionary.Where<KeyValuePair<ConversionState, int>>(c => (((c.Key >= ConversionState.ERROR_USER) && (c.Key <= ConversionState.ERROR_INTERNAL)) || (c.Key == ConversionState.ERROR_UNKNOWN))).Select<KeyValuePair<ConversionState, int>, int>(c => c.Value).Sum();
                item["thumwait"] = dictionary.Where<KeyValuePair<ConversionState, int>>(delegate (KeyValuePair<ConversionState, int> c) {
                    List<ConversionState> source = new List<ConversionState> {
                        ConversionState.WAITING,
                        ConversionState.CONVERTING,
                        ConversionState.THUMBNAIL_WAITING,
                        ConversionState.THUMBNAIL_CONVERTING
                    };
                    return source.Contains(c.Key);
                }).Select<KeyValuePair<ConversionState, int>, int>(c => c.Value).Sum();
            }
            // The client receives a single status code plus whichever of the six totals were
            // computed.
            result["result"] = conversionCountGroupByState;
            result["conversionStateCount"] = item;
        }
    }
}
