/*
 * Serves favorite requests for files and folders. Each public method reads the token and its
 * inputs from PageHelper, calls WebsiteUtility.Instance.SystemManagement, and writes the
 * serialized JSON result into result["Result"]. The two read methods enrich each favorite with a
 * DocumentInfo from DocUtil.FillDocuemntInfo. That call uses SetDocType to turn the stored numeric
 * type into a DocType and a callback that fills permissions for the same token. Other methods add,
 * delete and rename favorites or their classifications, which are grouped by fsId, and a result
 * code of 0 means success.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using MelvoZa.Website.Core.Utils.VDriveUtils;
using MelvoZa.Website.Core.Model.VDriveModels.Document;
using MelvoZa.Website.Core;
using MelvoZa.Website.Core.Model.VDriveModels;
using MelvoZa.Document;
namespace MelvoZa.Website.VDriveControls
{
    /// <summary>
    /// Holds no fields, so nothing is shared between calls, and each method gets all its input from
    /// the current request.
    /// </summary>
    public class FavoriteManager
    {

        /// <summary>
        /// Maps the numeric favorite type to a DocType: 2 becomes File, 4 becomes Folder, and any
        /// other value becomes None. These are the codes AddFavoritesNew stores. The method is
        /// passed as a delegate to DocUtil.FillDocuemntInfo, not called directly here.
        /// </summary>
        private DocType SetDocType(int fType)
        {
            switch (fType)
            {
                case 2:
                    return DocType.File;
                case 4:
                    return DocType.Folder;
                default:
                    return DocType.None;
            }
        }


        /// <summary>
        /// Returns the top favorites as a FavorResultInfo JSON string. Each row comes back from the
        /// service as a loosely typed dictionary and is converted field by field through
        /// ObjectUtil.
        /// </summary>
        public void GetTopFavoritesIncludeDoc(Dictionary<string, Object> result)
        {
            string token = PageHelper.GetRequestValue("token");
            ObjectUtil util = new ObjectUtil();
            FavorResultInfo ret = new FavorResultInfo
           {
               Message = string.Empty,
               FavorInfoList = new List<FavorInfo>(),
           };
            // Starts as failure, so an exception thrown before the service call still reports code
            // 1.
            int code = 1;
            try
            {
                List<Dictionary<string, object>> documents = new List<Dictionary<string, object>>();
                code = WebsiteUtility.Instance.SystemManagement.GetTopFavorites(token, out documents);
                if (code == 0)
                {
                    foreach (Dictionary<string, object> doc in documents)
                    {
                        // Only "isDeleted" is optional and defaults to false. A row missing any
                        // other key throws KeyNotFoundException, which aborts the whole loop into
                        // the catch block with code 1.
                        FavorInfo favorInfo = new FavorInfo()
                        {
                            IsDeleted = doc.ContainsKey("isDeleted") ? util.ConvertToBoolean(doc["isDeleted"]) : false,
                            FvId = util.ConvertToInt(doc["fvId"]),
                            FvName = util.ConvertToString(doc["fvName"]),
                            FvType = util.ConvertToString(doc["fvType"]),
                            FvData = util.ConvertToString(doc["fvData"]),
                            FvParentId = util.ConvertToInt(doc["fvParentId"])
                        };
                        // FvType and FvData were converted to strings just above and are converted
                        // back to int here, giving the type code and the value passed as the
                        // document id.
                        favorInfo.DocumentInfo = DocUtil.FillDocuemntInfo(util.ConvertToInt(favorInfo.FvType), util.ConvertToInt(favorInfo.FvData), SetDocType,
                            (DocumentInfo doc1, Object obj) =>
                            {
                                DocUtil.FillPermission(token, doc1, obj);
                            });

                        ret.FavorInfoList.Add(favorInfo);
                    }
                    // Equals the number of rows added, because every row is added or the loop ends
                    // in an exception.
                    ret.TotalCount = documents.Count;
                }
            }
            catch (Exception ex1)
            {
                // Overrides a successful service code when the failure happened while mapping
                // rows. The message carries the full exception text, stack trace included.
                code = 1;
                ret.Message = ex1.ToString();
            }
            finally
            {
                // Runs on both paths, so the serialized object always carries a code.
                ret.ResultCode = code;
            }
            result["Result"] = JsonConvert.SerializeObject(ret);
        }


    /// <summary>
        /// 根据父ID获取常用夹
        /// </summary>
        /// <param name="result"></param>
        public void GetFavoritesByParentIdIncludeDoc(Dictionary<string, Object> result)
        {
            string token = PageHelper.GetRequestValue("token");
            // Defaults to 0 when the form value is missing.
            int fsId = PageHelper.GetFormValue("fsId", 0);
            // Defaults to -1 when absent and is passed to the service unchanged.
            int fvPermission = PageHelper.GetFormValue("fvPermission", -1);
            FavoriteNodesResultInfo ret = new FavoriteNodesResultInfo
            {
                Message = string.Empty,
                FavorNodeList = new List<FavoriteNodeInfo>()
            };
            ObjectUtil util = new ObjectUtil();
            int code = 1;
            try
            {
                List<MelvoZa.Favor.IFavoriteEntity> entity = new List<MelvoZa.Favor.IFavoriteEntity>();
                code  = WebsiteUtility.Instance.SystemManagement.GetFavoritesByParentId(token, fsId, fvPermission, out entity);

                if (code == 0)
                {
                    foreach (var e in entity)
                    {
                        FavoriteNodeInfo info = new FavoriteNodeInfo()
                        {
                            FvData = e.FvData,
                            FsId = e.FsId,
                            FvName = e.FvName,
                            FvId = e.FvId,
                            FvType = e.FvType,
                        };
                        // FvType is already an int from the entity here, unlike in
                        // GetTopFavoritesIncludeDoc, and only FvData needs converting.
                        info.DocumentInfo = DocUtil.FillDocuemntInfo(info.FvType, util.ConvertToInt(info.FvData), SetDocType,
                            (DocumentInfo doc, Object obj) =>
                            {
                                DocUtil.FillPermission(token, doc, obj);
                            });
                        ret.FavorNodeList.Add(info);
                    }
                }
            }
            catch (Exception ex)
            {
                code = 1;
                ret.Message = ex.ToString();
            }
            finally
            {
                ret.ResultCode = code;
            }

            result["Result"] = JsonConvert.SerializeObject(ret);
        }

        /// <summary>
        /// 获得当前用户常用夹分类列表
        /// </summary>
        public void GetFavoriteClassifysByUserId(Dictionary<string, object> result)
        {
            string token = PageHelper.GetRequestValue("token");

            // Classifications are copied as they are, with no document or permission lookup.
            FavoriteClassifyResultInfo ret = new FavoriteClassifyResultInfo
            {
                Message = string.Empty,
                FavoriteClassifyInfoList = new List<FavoriteClassifyInfo>()
            };
            int code = 1;
            try
            {
                //新的数据访问
                List<MelvoZa.Favor.IFavoriteClassifyEntity> entity = new List<MelvoZa.Favor.IFavoriteClassifyEntity>();
               
                code = WebsiteUtility.Instance.SystemManagement.GetFavoriteClassifysByUserId(token,out entity);
                
                if (code == 0)
                {
                    foreach (var data in entity)
                    {
                        ret.FavoriteClassifyInfoList.Add(new FavoriteClassifyInfo
                        {
                            FsData = data.FsData,
                            FsId = data.FsId,
                            FsName = data.FsName,
                            FsType = data.FsType,
                            UserId = data.UserId
                        });
                    }

                    ret.TotalCount = entity.Count;
                }
            }
            catch (Exception ex1)
            {
                code = 1;
                ret.Message = ex1.ToString();
            }
            finally
            {
                ret.ResultCode = code;
            }

            result["Result"] = JsonConvert.SerializeObject(ret);
        }

       

        /// <summary>
        /// 新的常用夹添加方法
        /// </summary>
        /// <param name="result"></param>
        public void AddFavoritesNew(Dictionary<string, object> result)
        {
            // Starts as a single -1 entry with message "error", which is what the caller gets when
            // either FsTypes or FvIds is missing or empty.
            IList<IntResultInfoNew> errCode = new List<IntResultInfoNew> { new IntResultInfoNew {  ResultCode=-1, Content=-1,Message="error" } };
            // 返回值集合
            string token = PageHelper.GetRequestValue("token");
            string strFsTypes = PageHelper.GetRequestValue("FsTypes");
            string strFvIds = PageHelper.GetRequestValue("FvIds");
            int fsId = PageHelper.GetFormValue("fsId", 0);
            if (!string.IsNullOrEmpty(strFsTypes) && !string.IsNullOrEmpty(strFvIds))
            {
                // A whitespace-only value passes the check above but yields an empty array here,
                // so the response becomes an empty JSON list.
                string[] FvIds = string.IsNullOrWhiteSpace(strFvIds) ? new string[0] : strFvIds.Split(',');
                string[] FsTypes = string.IsNullOrWhiteSpace(strFsTypes) ? new string[0] : strFsTypes.Split(',');
                // From here the list holds one entry per FvIds element, in the same order.
                errCode = new List<IntResultInfoNew>() ;

                // FsTypes is indexed in step with FvIds. A shorter FsTypes throws inside the try
                // below, and that element gets an error entry instead of ending the request.
                for (int i = 0; i < FvIds.Length; i++)//文件和夹loop
                {
                    int fvId = -1;//常用夹id
                    int r = -1;//返回值
                    // An id that is already a favorite gets an entry with Content and ResultCode
                    // both -2, and no Type or Id.
                    if (WebsiteUtility.Instance.SystemManagement.ExistFavor(token, FvIds[i]))
                    {

                        errCode.Add(new IntResultInfoNew {  Content=-2,ResultCode =-2});
                    }
                    else
                    {
                        try
                        {
                            // A type of 1 selects the folder branch, and any other number selects
                            // the file branch. For example, FsTypes "1,0" with FvIds "10,20" adds
                            // folder 10 with fsType 4 and file 20 with fsType 2.
                            bool type = int.Parse(FsTypes[i]) == 1;//文件还是文件夹
                            int id = int.Parse(FvIds[i]);
                            if (type)
                            {
                                IEDoc2Folder folder = null;
                                // The lookup's return code is not checked. A null folder makes the
                                // next line throw, and that element gets an error entry.
                                WebsiteUtility.Instance.DocumentManagement.GetFolderById(id, out folder);
                                int fsType = 4;
                                r = WebsiteUtility.Instance.SystemManagement.AddFavorite(token, folder.FolderName, fsType, FvIds[i], out fvId, fsId);

                            }
                            else
                            {
                                IEDoc2File file;
                                WebsiteUtility.Instance.DocumentManagement.GetFileById(id, out file);
                                int fsType = 2;
                                r = WebsiteUtility.Instance.SystemManagement.AddFavorite(token, file.FileName, fsType, FvIds[i], out fvId, fsId);
                            }
                            // The reported Type is 1 for a folder and 2 for a file, which is not
                            // the same as the stored fsType codes 4 and 2.
                            errCode.Add(new IntResultInfoNew { Content=fvId,ResultCode= r, Type=type?1:2,Id=id });
                        }
                        catch (Exception e)
                        {
                            // fvId and r stay -1 unless AddFavorite had already returned before
                            // the exception.
                            errCode.Add(new IntResultInfoNew { Content = fvId, ResultCode = r, Message = e.Message });
                        }


                    }

                }
            }
            result["Result"] = JsonConvert.SerializeObject(errCode);
        }


        /// <summary>
        /// 删除常用夹
        /// </summary>
        /// <param name="result"></param>
        public void DeleteFavorite(Dictionary<string, Object> result)
        {
            string token = PageHelper.GetRequestValue("token");
            // Stops at the first id whose delete returns nonzero and reports that code. Ids
            // deleted before it stay deleted.
            string[] fvIds = PageHelper.GetRequestValue("fvIds").Split(',');
            ResultInfo ret = new ResultInfo() { ResultCode = 0 };
            ObjectUtil util = new ObjectUtil();
            foreach (var item in fvIds)
            {
                int fvId = util.ConvertToInt(item);
                var r = WebsiteUtility.Instance.SystemManagement.DeleteFavorite(token, fvId);
                if (r != 0)
                {
                    ret.ResultCode = r;
                    result["Result"] = JsonConvert.SerializeObject(ret);
                    return;
                }
             


            }
            result["Result"] = JsonConvert.SerializeObject(ret);

            return;
        }

        /// <summary>
        /// 删除一个常用夹分类
        /// </summary>
        /// <param name="result"></param>
        public void DeleteFavoriteClassify(Dictionary<string, Object> result)
        {
            string token = PageHelper.GetRequestValue("token");
            // Same as DeleteFavorite: stops at the first nonzero return, and earlier deletions are
            // kept.
            string[] fsIds = PageHelper.GetRequestValue("fsIds").Split(',');
            ResultInfo ret = new ResultInfo() { ResultCode = 0 };
            ObjectUtil util = new ObjectUtil();
            foreach (var item in fsIds)
            {
                int fsId = util.ConvertToInt(item);
                var r = WebsiteUtility.Instance.SystemManagement.DeleteFavoriteClassify(token, fsId);
                if (r != 0)
                {
                    ret.ResultCode = r;
                    result["Result"] = JsonConvert.SerializeObject(ret);
                    return;
                }
               
                
            }
            result["Result"] = JsonConvert.SerializeObject(ret);

            return;
        }

        /// <summary>
        /// 添加一个常用夹分类
        /// </summary>
        /// <param name="result"></param>
        public void AddFavoriteClassify(Dictionary<string, Object> result)
        {
            string token = PageHelper.GetRequestValue("token");
            string fsName = PageHelper.GetRequestValue("fsName");
            int fsType = PageHelper.GetFormValue("fsType", 0);
            string fsData = PageHelper.GetRequestValue("fsData");
            IntResultInfo ret = new IntResultInfo();
            // A classification name that already exists is rejected with code 999999, and nothing
            // is added.
            if (WebsiteUtility.Instance.SystemManagement.ExistFavoriteClassify(token, fsName))
            {
                ret.ResultCode = 999999;
            }
            else
            {
                int fsId = 0;
                // The new classification id is returned in Content.
                ret.ResultCode = WebsiteUtility.Instance.SystemManagement.AddFavoriteClassify(token, fsName, fsType, fsData, out fsId);
                ret.Content = fsId;
            }
            result["Result"] = JsonConvert.SerializeObject(ret);
        }

        /// <summary>
        /// 编辑一个常用夹分类
        /// </summary>
        /// <param name="result"></param>
        public void EditFavoriteClassify(Dictionary<string, Object> result)
        {
            string token = PageHelper.GetRequestValue("token");
            int fsId = PageHelper.GetFormValue("fsId", 0);
            string fsName = PageHelper.GetRequestValue("fsName");

            ResultInfo ret = new ResultInfo();
            // The new name is checked against existing classification names, and a match returns
            // 999999 without editing.
            if (WebsiteUtility.Instance.SystemManagement.ExistFavoriteClassify(token, fsName))
            {
                ret.ResultCode = 999999;
            }
            else
            {
                // Only the name changes here, and the last two arguments are always passed as 1
                // and an empty string.
                ret.ResultCode = WebsiteUtility.Instance.SystemManagement.EditFavoriteClassify(token, fsId, fsName, 1, "");
            }
            result["Result"] = JsonConvert.SerializeObject(ret);
        }
    }
}
