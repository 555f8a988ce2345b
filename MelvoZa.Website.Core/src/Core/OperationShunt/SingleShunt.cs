/*
 * Turns a single-file upload request into document records and a result dictionary for the web
 * control. The parameterless constructor reads each field from the posted form, with code also
 * taken from the query string when the form has none. A caller can instead pass in a prebuilt
 * RegionDocRequest. CreateDocInfo then picks an attachment, update or new-file operation and runs
 * it. It copies the created ids, storage details and optional second-pass checks into the caller's
 * dictionary. On an exception it records error info and tries to undo any checkout or file
 * creation the operation already made.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Drawing;
using System.Drawing.Imaging;
using Code_Expand;
using MelvoZa.Document;
using MelvoZa.Website.Core.RegionDocOperation;

namespace MelvoZa.Website.Core.OperationShunt
{
    /// <summary>
    /// 执行单文件创建逻辑
    /// </summary>
    class SingleShunt : ShuntBase
    {
        /// <summary>
        /// 上传文件操作的请求信息
        /// </summary>
        private RegionDocRequest DocRequest { get; set; }

        /// <summary>
        /// Reads each upload field from the current request's form, with a default when it is
        /// absent: a missing size becomes 0 and a missing fileModel becomes UPLOAD. It then packs
        /// the values into DocRequest.
        /// </summary>
        public SingleShunt()
        {
            int fileId = PageHelper.GetFormValue("fileId", 0);
            int sourceFileVerId = PageHelper.GetFormValue("sourceFileVerId", 0);
            int shareId = PageHelper.GetFormValue("shareId", 0);
            int folderId = PageHelper.GetFormValue("folderId", 0);
            var fullPath = PageHelper.GetFormValue("fullPath", "");
            long fileSize = PageHelper.GetFormValue("size", 0L);
            string fileName = PageHelper.GetFormValue("fileName", "");
            string fileRemark = PageHelper.GetFormValue("fileRemark", "");
            int attachType = PageHelper.GetFormValue("attachType", 0);
            string strategy = PageHelper.GetFormValue("strategy", "");
            int masterFileId = PageHelper.GetFormValue("masterFileId", 0);

            string fileModel = PageHelper.GetFormValue("fileModel", "UPLOAD");
            string fileMd5 = PageHelper.GetFormValue("fileMd5", "");
            string code = PageHelper.GetFormValue("code", "");
            string headMd5 = PageHelper.GetFormValue("headMd5", "");
            int conflictfile = PageHelper.GetFormValue("conflictfile", 0); //0下载冲突文件 1跳过上传冲突文件

            // The query string is consulted only when the form gives an empty code, so a form
            // value always wins.
            if (string.IsNullOrEmpty(code))
            {
                code = PageHelper.GetQueryStringValue("code", "");
            }

            bool rFile = PageHelper.GetFormValue("RFile", false);
            //是否包含文件最后修改时间参数
            DateTime lastModifiedDate = DateTime.Now;
            // lastModifiedDate starts as now and is replaced only when FileModifyTimeFrom equals 1
            // and the form carries the key. An empty or unparsable string is reset to now, because
            // a failed TryParse leaves DateTime.MinValue in the out variable.
            if (WebsiteUtility.InstanceConfig.FileModifyTimeFrom == 1)
            {
                if (HttpContext.Current.Request.Form.ContainsKey("lastModifiedDate"))
                {
                    string lastModifiedDateStr = (string)HttpContext.Current.Request.Form["lastModifiedDate"];
                    if (string.IsNullOrEmpty(lastModifiedDateStr) || !DateTime.TryParse(lastModifiedDateStr, out lastModifiedDate))
                    {
                        //日期不正确默认当前时间
                        lastModifiedDate = DateTime.Now;
                    }
                }
            }
            // CreateDocInfo reads LastModifiedDate.Value, so this constructor always fills it in.
            DocRequest = new RegionDocRequest()
            {
                FileModel = fileModel,
                AttachType = attachType,
                Code = code,
                FileId = fileId,
                FileMd5 = fileMd5,
                FileName = fileName,
                FileRemark = fileRemark,
                FolderId = folderId,
                FullPath = fullPath,
                HeadMd5 = headMd5,
                MasterFileId = masterFileId,
                RFile = rFile,
                ShareId = shareId,
                Size = fileSize,
                LastModifiedDate = lastModifiedDate,
                Strategy = strategy,
                SourceFileVerId = sourceFileVerId,
                ConflictFile = conflictfile
            };
        }

        /// <summary>
        /// Takes a caller-built request without reading the form. Its LastModifiedDate must have a
        /// value, because CreateDocInfo reads LastModifiedDate.Value.
        /// </summary>
        public SingleShunt(RegionDocRequest docRequest)
        {
            DocRequest = docRequest;
        }

        /// <summary>
        /// 创建文档基础数据
        /// </summary>
        /// <param name="returnValue"></param>
        internal override void CreateDocInfo(Dictionary<string, object> returnValue)
        {
            // Declared outside the try so the catch can still report it. It holds whatever the
            // operation assigned to its out parameter before failing, or 0.
            long availableSizes = 0;
            // Only these request fields reach the operation through the parameter object; FileId,
            // ShareId, SourceFileVerId, MasterFileId and AttachType are passed to the operation
            // constructors separately.
            RegionUploadParameter parameter = new RegionUploadParameter()
            {
                FullPath = DocRequest.FullPath,
                FolderId = DocRequest.FolderId,
                Strategy = DocRequest.Strategy,
                FileName = DocRequest.FileName,
                FileRemark = DocRequest.FileRemark,
                FileSize = DocRequest.Size,
                Code = DocRequest.Code,
                LastModifiedDate = DocRequest.LastModifiedDate.Value,
                ConflictFile = DocRequest.ConflictFile
            };

            // A positive MasterFileId means an attachment upload regardless of IsUpdate, and
            // otherwise IsUpdate chooses update over new upload. For example, MasterFileId 12 with
            // IsUpdate true still builds RegionAttachUpload.
            RegionDocOperation.RegionDocOperationBase oper = null;
            //如果是上传附件
            if (DocRequest.MasterFileId > 0)
            {
                oper = new RegionAttachUpload(parameter, DocRequest.MasterFileId, DocRequest.AttachType);
            }
            else
            {
                if (DocRequest.IsUpdate)
                {
                    //如果是文件更新
                    oper = new RegionFileUpdate(parameter, DocRequest.FileId, DocRequest.ShareId, DocRequest.SourceFileVerId,parameter.ConflictFile);
                }
                else
                {
                    //如果是文件创建
                    oper = new RegionFileUpload(parameter);
                }
            }

            try
            {
                // The chosen operation may create a file record, check a file out or create
                // storage before throwing, which is why the catch tries to roll back.
                var docResult = oper.CreateDocInfo(out availableSizes);
                // Add throws if the caller already put availableSizes in the dictionary; the catch
                // sets it by key, so an exception thrown after this line overwrites the value.
                returnValue.Add("availableSizes", availableSizes);
                //建立返回给web控件的请求结果
                var createDocResult = docResult.CreateDocResult;
                // An ExpandoObject lets the property set vary: ObjectId, IsIntranet and
                // DirectConnStorage are added only for RFile requests.
                dynamic data = new ExpandoObject();
                //创建后的文档编号
                data.FileId = createDocResult.FileId;
                //创建后的文档版本号
                data.FileVerId = createDocResult.FileVerId;
                //生成的请求码 用于服务器端的文档下载
                data.RegionHash = createDocResult.RegionHash;
                //创建人的编号
                data.OperaterId = createDocResult.OperatorId;
                //父文件夹编号
                data.ParentFolderId = createDocResult.ParentFolderId;
                //该文档属于哪个位置
                data.RegionId = createDocResult.RegionId;
                //该位置的类型
                data.RegionType = createDocResult.RegionType;
                //该文档存储在那个网站中
                data.RegionUrl = createDocResult.RegionUrl;
                //文档存储平台
                data.StoragePlatform = createDocResult.StoragePlatform;
                //如果是实体文件
                if (DocRequest.RFile)
                {
                    //存储节点为文件存储路径
                    data.ObjectId = createDocResult.StoragePath;
                    //以下为添加文档后返回的JS中增加的参数【文件位置】【如果该文件存储在本地网站上】【如果可以直接连接存储区域】
                    data.IsIntranet = createDocResult.IsIntranet;
                    // Direct connection needs both a platform other than WEBFILESERVER and the
                    // instance setting turned on.
                    data.DirectConnStorage = createDocResult.StoragePlatform != StoragePlatform.WEBFILESERVER && WebsiteUtility.InstanceConfig.DirectConnectionObjectStorage;
                }
                returnValue["data"] = data;

                // Success values are written before the second-pass checks, so those checks only
                // add keys and never change result.
                returnValue["result"] = 0;
                returnValue["reason"] = String.Empty;

                // With SecondPass on, a full-file MD5 takes precedence over HeadMd5, and only one
                // of secondPass or existsHeadMd5 is added. Neither key is added when both hashes
                // are empty.
                if (WebsiteUtility.InstanceConfig.SecondPass)
                {
                    //检测是否存在md5信息 如果存在 使用md5检查服务器是否有相同md5码的文件
                    //读取到结果是否是秒传功能
                    if (!string.IsNullOrEmpty(DocRequest.FileMd5))
                    {
                        // The request id is the part of RegionHash before the first '|'; a hash
                        // without '|' is used whole.
                        string requestId = createDocResult.RegionHash.Split('|')[0];

                        //FileMd5秒传检测
                        bool secondPass = RegionDocOperationBase.CheckSecondPass(requestId, DocRequest.FileMd5);
                        if (secondPass)
                        {
                            // On an MD5 match the request is closed at once, using the operation's
                            // token.
                            RegionDocOperationBase.Close(requestId, oper.Token);
                        }

                        returnValue["secondPass"] = secondPass;
                    }
                    else if (!string.IsNullOrEmpty(DocRequest.HeadMd5))
                    {
                        //存储头文件MD5检测
                        var existsHeadMd5 = RegionDocOperationBase.IsExistsHeadMd5(createDocResult.RegionId, DocRequest.HeadMd5);
                        returnValue["existsHeadMd5"] = existsHeadMd5;
                    }
                }

                // The file DTO is built from the whole DocResult, not only CreateDocResult.
                if (DocRequest.RFile)
                {
                    //返回相应的文件信息
                    returnValue["file"] = RegionDocOperationBase.BuildFileDTO(docResult);
                }
            }
            catch (Exception ex)
            {
                // Reports the value the operation had set before failing, or 0, whether or not the
                // try had already added the key.
                returnValue["availableSizes"] = availableSizes;
                // Exceptions carry numeric codes as their message text. The volume, count and
                // repeated-name codes go to the overload that takes the whole request, and any
                // other message only passes IsUpdate. For example, a message equal to the
                // Error_FileNameRepeat code as a string takes the first branch.
                if (ex.Message == ((int)CommMessageCode.Error_TotalVolumeRulesMsg).ToString() || ex.Message == ((int)CommMessageCode.Error_TotalCountRulesMsg).ToString() || ex.Message == ((int)CommMessageCode.Error_FileNameRepeat).ToString())
                {
                    this.BuildErrorInfo(ex, DocRequest, returnValue);
                }
                else
                {
                    this.BuildErrorInfo(ex, DocRequest.IsUpdate, returnValue);
                }

                //在建立存储节点之后会产生错误 所以需要删掉存储节点 并撤销文件检出
                try
                {
                    // Rollback is best effort: any exception inside it is swallowed, so the error
                    // info already in returnValue is what the caller receives.
                    if (DocRequest.IsUpdate)
                    {
                        var updateOper = oper as RegionFileUpdate;
                        // A checkout is undone only when the update operation reported that it got
                        // that far.
                        if (updateOper.IsCheckOut)
                        {
                            //需要撤销文件检出
                            WebsiteUtility.Instance.EDoc2FileManagement.AdminUndoCheckedOutFileVersion(oper.Token, updateOper.FileId);
                        }
                    }
                    else if (!DocRequest.IsUpdate)
                    {
                        //撤销文件创建
                        if (oper != null && oper.FileId > 0)
                        {
                            // A positive FileId means a file record was created before the
                            // failure, and that record is undone with the operation's token.
                            WebsiteUtility.Instance.DocumentManagement.UndoCreateFile(oper.Token, oper.FileId);
                        }
                    }
                }
                catch (Exception)
                { }
            }
        }
    }
}
