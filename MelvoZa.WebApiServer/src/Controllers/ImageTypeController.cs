/*
 * Handles uploads and retrieval of custom file-type icons, user and team avatars, toolbar and
 * right-panel icons, and custom script files, answering each request with a JSON status or with
 * image bytes. Actions read fields and files from Request.Form and write the results to shared
 * storage through SharedStorageProvider, to disk under the web root, or to the document, team and
 * organisation services. File paths built from request values go through CheckInFolder, which
 * throws when a resolved path leaves its base folder. The script upload actions share a version
 * stamp held in the addMenuCache entry add_menu_data and in WebsiteUtility.AddMenuData. An
 * index.js upload sets a new stamp, and later uploads, including lang files, are stored under the
 * folder named by it. Client data URIs are reduced to bare base64 by GetClearBase64 before
 * decoding.
 */
using System;
using System.Collections.Generic;
using System.DrawingCore;
using System.IO;

using MelvoZa.Common.Cache;
using MelvoZa.Package.Log;
using MelvoZa.WebApiServer.Models;
using MelvoZa.Website;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace MelvoZa.WebApiServer.Controllers
{
    //图标类型Controller
    public class ImageTypeController : MelvoZa.WebApiServer.Controllers.BaseController
    {
        public Microsoft.AspNetCore.Mvc.ActionResult Index()
        {
            return new EmptyResult();
        }

        #region 文件图标类型

        /// <summary>
        /// 编辑自定义文件图标类型
        /// </summary>
        /// <returns></returns>
        public Microsoft.AspNetCore.Mvc.ActionResult EditImageType()
        {
            //因要给客户端返回多个值，则使用Directory存入相应的值，然后给ajax返回json类型的值
            Dictionary<string, object> jsonResult = new Dictionary<string, object>();
            // Request.Form returns StringValues, whose conversion to string gives null when the
            // field is absent, so the ToLower call on the next line throws for a request without
            // iconTypeName; the empty check below only covers a field that is present but empty.
            string iconTypeName = Request.Form["iconTypeName"];
            iconTypeName = iconTypeName.ToLower();

            // One time is taken per request: the local DateTime goes to CreateIconType, and its
            // Unix-seconds form (DateTimeOffset applies the local offset) is both handed to
            // storage as the icon files' modified time and returned to the client.
            DateTime curTime = DateTime.Now;
            long modifiedTimestamp = new DateTimeOffset(curTime).ToUnixTimeSeconds();

            //添加图标类型名称
            if (!string.IsNullOrEmpty(iconTypeName))
            {
                int nResult = WebsiteUtility.Instance.DocumentManagement.CreateIconType(WebsiteUtility.CurrentUserToken, iconTypeName, curTime);

                // A return of either 0 or 1201 from CreateIconType leads to the icon files being
                // written, so an edit overwrites the pictures of the type in both cases; any other
                // code skips the write.
                if (nResult == 1201 || nResult == 0)
                {
                    SaveFileIcon(modifiedTimestamp, iconTypeName);
                }
            }
            // The reply says Success whatever CreateIconType returned and even when the name was
            // empty; only modifiedTimestamp differs between calls.
            jsonResult.Add("msg", "Success");
            jsonResult.Add("modifiedTimestamp", modifiedTimestamp);

            return Json(jsonResult);
        }

        /// <summary>
        /// Follows the same flow as EditImageType, but files are written only when CreateIconType
        /// returns exactly 0, and there is no empty-name check, so an empty name still reaches
        /// CreateIconType.
        /// </summary>
        public Microsoft.AspNetCore.Mvc.ActionResult UploadImageType()
        {
            //因要给客户端返回多个值，则使用Directory存入相应的值，然后给ajax返回json类型的值
            Dictionary<string, object> jsonResult = new Dictionary<string, object>();

            //图标类型名称
            string iconTypeName = Request.Form["iconTypeName"];
            iconTypeName = iconTypeName.ToLower();

            DateTime curTime = DateTime.Now;
            long modifiedTimestamp = new DateTimeOffset(curTime).ToUnixTimeSeconds();
            int nResult = WebsiteUtility.Instance.DocumentManagement.CreateIconType(WebsiteUtility.CurrentUserToken, iconTypeName, curTime);
            if (nResult == 0)
            {
                SaveFileIcon(modifiedTimestamp, iconTypeName);
            }

            jsonResult.Add("msg", "Success");
            jsonResult.Add("modifiedTimestamp", modifiedTimestamp);

            return Json(jsonResult);
        }

        /// <summary>
        /// 保存图标文件以及更新修改时间
        /// </summary>
        /// <param name="modifiedTimestamp"></param>
        /// <param name="iconTypeName"></param>
        private void SaveFileIcon(long? modifiedTimestamp, string iconTypeName)
        {
            // 自定义的文件图标类型的路径
            string customiconfliePath = Path.Combine("external", "icon-file-type", "custom");
            //页面需要展示图标类型
            string customiconFile = Path.Combine(@"Content", "images", "fileIcons");

            // 16
            string iconTypeNamePath16 = Path.Combine(customiconfliePath, "16");
            // 32
            string iconTypeNamePath32 = Path.Combine(customiconfliePath, "32");
            // 48 
            string iconTypeNamePath48 = Path.Combine(customiconfliePath, "48");

            // 16 
            string filePath16 = CheckInFolder(iconTypeNamePath16, Path.Combine(iconTypeNamePath16, iconTypeName + ".png"));
            //32
            string filePath32 = CheckInFolder(iconTypeNamePath32, Path.Combine(iconTypeNamePath32, iconTypeName + ".png"));
            //48
            string filePath48 = CheckInFolder(iconTypeNamePath48, Path.Combine(iconTypeNamePath48, iconTypeName + ".png"));
            // Each target is checked by CheckInFolder against its own size folder, so a name such
            // as ../x makes the method throw before any file is written. Besides the three size
            // folders, the 32 pixel picture gets a second copy named <name>32.png under
            // Content/images/fileIcons; for the name pdf that is
            // Content/images/fileIcons/pdf32.png.
            string cfilePath32 = CheckInFolder(customiconFile, Path.Combine(customiconFile, iconTypeName + "32.png"));

            // 保存对应16的图标
            IFormFile iconTypeFile16 = Request.Form.Files[0];
            // Files are taken by position, not by name: index 0 is stored as the 16 pixel icon, 1
            // as the 32 pixel icon and 2 as the 48 pixel icon. The client must send all three in
            // that order, and a request with fewer files throws at the first missing index.
            if (iconTypeFile16 != null)
            {
                using (Stream iconTypeFile16Stream = iconTypeFile16.OpenReadStream())
                {
                    // 保存对应16的图标
                    WebsiteUtility.Instance.SharedStorageProvider.CreateFile(filePath16, iconTypeFile16Stream, modifiedTimestamp,true);
                }
            }

            // 保存对应32的图标
            IFormFile iconTypeFile32 = Request.Form.Files[1];
            if (iconTypeFile16 != null)
            {
                using (Stream iconTypeFile32Stream = iconTypeFile32.OpenReadStream())
                {
                    // 保存对应32的图标
                    WebsiteUtility.Instance.SharedStorageProvider.CreateFile(filePath32, iconTypeFile32Stream, modifiedTimestamp,true);
                    // Rewinds the upload stream so the second CreateFile reads the picture from
                    // its first byte instead of from where the first write stopped; this display
                    // copy is given a null modified time rather than modifiedTimestamp.
                    iconTypeFile32Stream.Position = 0;

                    // 页面需要展示的图片
                    WebsiteUtility.Instance.SharedStorageProvider.CreateFile(cfilePath32, iconTypeFile32Stream, null, true);
                }
            }

            // 保存对应48的图标
            IFormFile iconTypeFile48 = Request.Form.Files[2];
            if (iconTypeFile48 != null)
            {
                using (Stream iconTypeFile48Stream = iconTypeFile48.OpenReadStream())
                {
                    // 保存对应48的图标
                    WebsiteUtility.Instance.SharedStorageProvider.CreateFile(filePath48, iconTypeFile48Stream, modifiedTimestamp,true);
                }
            }
        }

        /// <summary>
        /// Deletes the icon type record first and only then the three pictures whose paths the
        /// client sends in iconTypeNamePath16, 32 and 48. Each path must resolve inside the
        /// matching size folder under external/icon-file-type/custom, or CheckInFolder throws.
        /// </summary>
        public Microsoft.AspNetCore.Mvc.ActionResult DelImageType()
        {
            string iconTypeName = Request.Form["iconTypeName"];
            string iconTypeNamePath16 = Request.Form["iconTypeNamePath16"];
            string iconTypeNamePath32 = Request.Form["iconTypeNamePath32"];
            string iconTypeNamePath48 = Request.Form["iconTypeNamePath48"];

            // 删除文件类型
            try
            {
                int nResult = WebsiteUtility.Instance.DocumentManagement.DeleteIconType(WebsiteUtility.CurrentUserToken, iconTypeName);
                if (nResult == 0)
                {
                    // 16-删除文件夹下对应的图片
                    WebsiteUtility.Instance.SharedStorageProvider.DeleteFile(CheckInFolder(Path.Combine("external", "icon-file-type", "custom", "16"), iconTypeNamePath16), null, true);
                    // 32-删除对应的图片
                    WebsiteUtility.Instance.SharedStorageProvider.DeleteFile(CheckInFolder(Path.Combine("external", "icon-file-type", "custom", "32"), iconTypeNamePath32), null, true);
                    // 48-删除对应的图片
                    WebsiteUtility.Instance.SharedStorageProvider.DeleteFile(CheckInFolder(Path.Combine("external", "icon-file-type", "custom", "48"), iconTypeNamePath48), null, true);

                    return Json("Success");
                }
                else
                {
                    return Json("UnSuccess");
                }
            }
            catch (Exception)
            {
                // If a path check or DeleteFile throws after DeleteIconType returned 0, this reply
                // is UnSuccess, yet the record and any pictures deleted before the failure are
                // already gone.
                return Json("UnSuccess");
            }
        }

        /// <summary>
        /// Removes only the icon type record through DeleteIconType and leaves all picture files in
        /// place; replies are the bare JSON strings Success or UnSuccess, and any exception becomes
        /// UnSuccess.
        /// </summary>
        public Microsoft.AspNetCore.Mvc.ActionResult ForLogDelImageType()
        {
            string iconTypeName = Request.Form["iconTypeName"];
            // 删除文件类型
            try
            {
                int nResult = WebsiteUtility.Instance.DocumentManagement.DeleteIconType(WebsiteUtility.CurrentUserToken, iconTypeName);
                if (nResult == 0)
                {
                    return Json("Success");
                }
                else
                {
                    return Json("UnSuccess");
                }
            }
            catch (Exception)
            {
                return Json("UnSuccess");
            }
        }
        #endregion

        #region 用户头像
        /// <summary>
        /// 保存用户或团队头像至资源库
        /// </summary>
        /// <returns></returns>
        public Microsoft.AspNetCore.Mvc.ActionResult SaveUserAvatar()
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            string uploadAvatar = Request.Form["uploadAvatar"];
            // This parse runs before the try block, so a missing or non-boolean isChangedAvatar
            // throws out of the action instead of producing the result -1 reply; Convert.ToBoolean
            // accepts true and false in any letter case.
            bool isChangedAvatar = Convert.ToBoolean(Request.Form["isChangedAvatar"].ToString());
            string teamId = Request.Form["teamId"];
            if (!string.IsNullOrEmpty(uploadAvatar))
            {
                // Strips the data URI prefix so FromBase64String gets bare base64, for example
                // data:image/jpeg;base64,AAAA becomes AAAA.
                uploadAvatar = GetClearBase64(uploadAvatar);
            }

            try
            {

                // Nothing is written unless an image was sent and isChangedAvatar is true;
                // otherwise the method goes straight to the result 0 reply without touching the
                // team.
                if (!string.IsNullOrEmpty(uploadAvatar) & isChangedAvatar)
                {
                    byte[] arr = Convert.FromBase64String(uploadAvatar);
                    // path1 has no trailing separator and the file name is formed by plain
                    // concatenation, so teamId 42 gives <web root>/external/teamicon42.jpg, and
                    // the containment check uses the external folder, GetDirectoryName of path1,
                    // as its base.
                    string path1 = Path.Combine(WebsiteUtility.WebRootPath, $"external{Path.DirectorySeparatorChar}teamicon");

                    using (MemoryStream ms = new MemoryStream(arr))
                    {
                        string fileName = CheckInFolder(Path.GetDirectoryName(path1), path1 + teamId + ".jpg");
                        // Image.FromStream throws for bytes that are not an image, and that lands
                        // in the catch before any file changes; otherwise the old file is deleted
                        // and the decoded image is saved in its place.
                        Image imge = System.DrawingCore.Image.FromStream(ms);
                        if (System.IO.File.Exists(fileName))
                        {
                            System.IO.File.Delete(fileName);
                        }
                        imge.Save(fileName);
                        // The team is looked up only after the picture is saved, so both failure
                        // branches below delete the new file again before replying -1.
                        // Convert.ToInt32 turns a null teamId into 0 and throws on non-numeric
                        // text; in that case the saved file stays on disk and the catch replies
                        // -1.
                        Team.TeamInfo teaninfo = null;
                        int flag = WebsiteUtility.Instance.TeamManagement.GetTeamInfoByTeamId(WebsiteUtility.CurrentUserToken, Convert.ToInt32(teamId), out teaninfo);
                        if (flag != 0 || teaninfo == null)
                        {
                            dic.Add("result", -1);
                            dic.Add("msg", @"保存失败!");
                            System.IO.File.Delete(fileName);
                            return Json(dic);
                        }
                        // EditTeam receives the decoded upload bytes rather than the file written
                        // to disk, together with the team's current folder, name and remark
                        // unchanged.
                        flag = WebsiteUtility.Instance.TeamManagement.EditTeam(WebsiteUtility.CurrentUserToken, teaninfo.TeamId,
                            teaninfo.FolderId, arr, teaninfo.TeamName, teaninfo.TeamRemark);
                        if (flag != 0)
                        {
                            dic.Add("result", -1);
                            dic.Add("msg", @"保存失败!");
                            System.IO.File.Delete(fileName);
                            return Json(dic);
                        }
                    }
                }
                dic.Add("result", 0);
                dic.Add("msg", @"保存成功!");

            }
            catch (Exception ex)
            {
                dic.Add("result", -1);
                dic.Add("msg", @"保存失败!");
                // The exception is logged only here; the early -1 replies above log nothing.
                LogManager.Error("", "SaveUserAvatar" + ex.ToString());
            }
            return Json(dic);
        }

        /// <summary>
        /// Replies with result 1 on success and 0 when userid is not an integer or avatardata is
        /// empty. It replies 3 with the exception message when anything throws, for example when
        /// the identity lookup gives back null and userInfo.ID is read.
        /// </summary>
        public Microsoft.AspNetCore.Mvc.ActionResult SetUserAvatar()
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            try
            {
                //需要前端传入身份id
                string avatardata = Request.Form["avatardata"];
                string userid = Request.Form["userid"];
                int userId = 0;
                if (int.TryParse(userid, out userId) && !string.IsNullOrEmpty(avatardata))
                {
                    // userid is an identity id and is translated here to the user's ID. SetAvatar
                    // receives that ID in both of its first two arguments, and the bytes are
                    // stored with the .jpg extension whatever format they hold.
                    Dto.Org.UserBasicInfo userInfo = OrgServiceFactory.UserService.GetUserBasicInfoByIdentityId(userId);
                    avatardata = GetClearBase64(avatardata);
                    byte[] byteArray = Convert.FromBase64String(avatardata);
                    WebsiteUtility.Instance.OrgnizationManagement.SetAvatar(userInfo.ID, userInfo.ID, byteArray, ".jpg");
                    dic["result"] = 1;
                    dic["msg"] = "设置成功";
                }
                else
                {
                    dic["result"] = 0;
                    dic["msg"] = "设置失败";
                }
            }
            catch (Exception ex)
            {
                dic["result"] = 3;
                dic["msg"] = "设置出错:" + ex.Message;
            }
            return Json(dic);
        }

        /// <summary>
        /// 获取用户头像
        /// </summary>
        /// <param name="userId">身份id</param>
        /// <returns></returns>
        public Microsoft.AspNetCore.Mvc.ActionResult GetUserAvatar(string userId)
        {

            int userid = 0;
            // A missing or non-numeric userId leaves userid at 0, and any id of 0 or less gets an
            // empty response.
            int.TryParse(userId, out userid);
            if (userid > 0)
            {
                byte[] img;
                string fileteType;
                img = WebsiteUtility.Instance.OrgnizationManagement.GetUserFace(string.Empty, userid, out fileteType);
                // GetUserFace reports the extension with its dot, so .png becomes png and the
                // content type becomes image/png.
                fileteType = fileteType.TrimStart('.');

                if (img != null && img.Length > 0)
                {
                    FileContentResult result = new FileContentResult(img, string.Format("image/{0}", fileteType));
                    return result;
                }
                else
                {
                    // WebRootPath is joined by plain concatenation, so the fallback path lands
                    // inside the web root only when WebRootPath ends with a separator; the file
                    // read is external/useravatar/noavatar.gif.
                    string path = WebsiteUtility.WebRootPath + Path.Combine("external", "useravatar");
                    path = string.Format("{0}{1}noavatar.gif", path, Path.DirectorySeparatorChar);
                    FileContentResult result = new FileContentResult(System.IO.File.ReadAllBytes(path), string.Format("image/{0}", fileteType));
                    return result;
                }
            }

            return new EmptyResult();
        }
        /// <summary>
        /// 获取用户头像
        /// </summary>
        /// <param name="id">用户id</param>
        /// <returns></returns>
        public Microsoft.AspNetCore.Mvc.ActionResult GetUserAvatarById(string id)
        {
            // Works like GetUserAvatar, except that the caller passes the user id, which is first
            // resolved to an identity id; an unknown user or an identity id of 0 or less gets an
            // empty response.
            Dto.Org.UserBasicInfo user = OrgServiceFactory.UserService.GetUserBasicInfoById(id);
            if (user != null && user.IdentityId > 0)
            {
                byte[] img;
                string fileteType;
                img = WebsiteUtility.Instance.OrgnizationManagement.GetUserFace(string.Empty, user.IdentityId, out fileteType);
                fileteType = fileteType.TrimStart('.');

                if (img != null && img.Length > 0)
                {
                    FileContentResult result = new FileContentResult(img, string.Format("image/{0}", fileteType));
                    return result;
                }
                else
                {
                    string path = WebsiteUtility.WebRootPath + Path.Combine("external", "useravatar");
                    path = string.Format("{0}{1}noavatar.gif", path, Path.DirectorySeparatorChar);
                    FileContentResult result = new FileContentResult(System.IO.File.ReadAllBytes(path), string.Format("image/{0}", fileteType));
                    return result;
                }
            }
            return new EmptyResult();
        }

        public Microsoft.AspNetCore.Mvc.ActionResult GetSourceFaceImage()
        {
            //获取当前身份头像，找到编辑后的头像
            Dto.Org.UserInfo userInfo = WebsiteUtility.CurrentUser;
            int IdentityId = userInfo.IdentityId;
            byte[] img;
            string fileteType;
            // GetUserFace is called here for the extension it reports through fileteType. Unlike
            // the two actions above, the extension keeps its leading dot, so the account abc with
            // .jpg gives the file name abc.jpg.
            img = WebsiteUtility.Instance.OrgnizationManagement.GetUserFace(string.Empty, IdentityId, out fileteType);
            string adress = WebsiteUtility.CombinePath("usericon", userInfo.Account + fileteType);
            string fullPath = WebsiteUtility.CombinPathStorage("usericon", userInfo.Account + fileteType);
            bool exists = false;
            // Existence is checked on the path from CombinPathStorage, while the client receives
            // the address from CombinePath; both are built from usericon and <account><extension>.
            if (System.IO.File.Exists(fullPath))
            {
                exists = true;
            }
            return Json(new { adress = adress, exists = exists });
        }

        #endregion

        #region 修改头像
        /// <summary>
        /// 头像保存
        /// </summary>
        /// <returns>保存成功返回路径，否则返回错误原因</returns>
        public JsonResult HeadUpload()
        {
            // The helper is given the tmp-usericon storage folder, its CombinePath address and
            // HeadImgSetting.HeadImgSize.
            WebApiServer.Helper.FileHelper fileHelper = new WebApiServer.Helper.FileHelper(WebsiteUtility.CombinPathStorage("tmp-usericon"), HeadImgSetting.HeadImgSize, string.Empty, false, WebsiteUtility.CombinePath("tmp-usericon"));
            string outMsg = string.Empty;

            //默认等比缩放
            WebApiServer.Helper.ZoomModel zm = new WebApiServer.Helper.ZoomModel();
            // Pictures are to be scaled within 300 by 300 pixels, and these limits are passed to
            // both helper calls below.
            zm.MaxHeight = 300; zm.MaxWidth = 300;

            if (Request.Form.Files.Count > 0)
            {
                //文件对象
                IFormFile upFile = Request.Form.Files[0];
                Byte[] the_byte;
                using (System.IO.Stream stream = upFile.OpenReadStream())
                {
                    // The whole upload is buffered in a byte array sized from the stream length,
                    // then turned into base64 for the helpers.
                    the_byte = new byte[stream.Length];
                    stream.Read(the_byte, 0, (int)stream.Length);
                }
                string arr = "";
                string fileName = "";
                // SVG handling is chosen by the content type the client sent. A helper reply of
                // error falls back to returning the original SVG as a data URI, and any other
                // reply is treated as base64 PNG data.
                if (upFile.ContentType == "image/svg+xml")
                {
                    string result = Convert.ToBase64String(the_byte);
                    arr = "data:image/svg+xml;base64," + result;
                    string re = fileHelper.UpLoadImage_TypeSvg(result, ref outMsg, zm, WebsiteUtility.CurrentUser.Account);
                    if (re == "error")
                    {
                        fileName = arr;
                    }
                    else
                    {
                        fileName = "data:image/png;base64," + re;
                    }
                }
                else
                {
                    // All other formats go through UpLoadHeadImg with the client's file name, and
                    // its return value is prefixed as PNG base64 in every case.
                    arr = Convert.ToBase64String(the_byte);
                    string filename_ = upFile.FileName; ;
                    fileName = fileHelper.UpLoadHeadImg(arr, ref outMsg, zm, filename_);
                    fileName = "data:image/png;base64," + fileName;
                }

                HttpContext.Response.Headers.Add("content-type", "text/html");

                string result_ = fileName;
                // Any message from the helpers counts as failure: result becomes empty and msg
                // carries the text. A request without files gets both fields empty.
                if (!string.IsNullOrWhiteSpace(outMsg))
                {
                    result_ = string.Empty;
                }
                return Json(new { result = result_, msg = outMsg });
            }
            return Json(new { result = "", msg = outMsg });
        }

        /// <summary>
        /// 团队头像上传
        /// </summary>
        /// <returns></returns>
        public JsonResult TeamHeadUpload(Dictionary<string, object> dic)
        {
            string resultBase64 = string.Empty;
            string outMsg = string.Empty;
            try
            {
                WebApiServer.Helper.FileHelper fileHelper = new WebApiServer.Helper.FileHelper(HeadImgSetting.HeadPath, HeadImgSetting.HeadImgSize);
                WebApiServer.Helper.ZoomModel zm = new WebApiServer.Helper.ZoomModel();
                zm.MaxHeight = 300; zm.MaxWidth = 300;

                IFormFile upFile = Request.Form.Files[0];
                // 1048576 bytes is 1 MiB. Larger uploads throw into this method's own catch, so
                // the text comes back as msg with an empty base64.
                if (upFile.Length > 1048576)
                {
                    throw new Exception("团队头像最大支持1M");
                }
                byte[] resultStarem = null;
                if (zm != null)
                {
                    using (System.IO.Stream stream = upFile.OpenReadStream())
                    {
                        // ImgHelper scales the picture within 300 by 300, and the returned bytes
                        // are base64-encoded. A missing file at index 0, or a null return that
                        // makes ToBase64String throw, also ends in the catch with its message.
                        resultStarem = WebApiServer.Helper.ImgHelper.GetZoomByWidthAndHeight(stream, (int)zm.MaxWidth, (int)zm.MaxHeight);
                    }
                }
                resultBase64 = System.Convert.ToBase64String(resultStarem);
            }
            catch (Exception ex)
            {
                outMsg = ex.Message;
            }
            HttpContext.Response.Headers.Add("content-type", "text/html");
            // The data URI prefix and the base64 body come back as separate fields, path and
            // base64.
            return Json(new { path = "data:image/png;base64,", base64 = resultBase64, msg = outMsg });
        }

        [HttpPost]
        public JsonResult ImgCut()
        {
            try
            {
                // Every field is parsed strictly with int.Parse or bool.Parse, so a missing or
                // malformed value throws, and the catch replies result false with the full
                // exception text.
                int x = int.Parse(Request.Form["imgX"]);
                int y = int.Parse(Request.Form["imgY"]);
                int width = int.Parse(Request.Form["imgWidth"]);
                int height = int.Parse(Request.Form["imgHeight"]);
                string mainImgPath = Request.Form["mainImgPath"].ToString();
                bool resetChoose = bool.Parse(Request.Form["resetChoose"]);
                //如果不是截取务上传文件的情况,还需要对相应的原的图片也进行截取
                string imgPath = mainImgPath;
                if (string.IsNullOrEmpty(imgPath)) return Json(new { result = false });
                string imgExt = ".jpg";

                //截取得到的新的图片
                byte[] newImgPath = WebApiServer.Helper.ImgHelper.CutImgs(GetClearBase64(imgPath), width, height, x, y);
                if (newImgPath == null) return Json(new { result = false, msg = "" });

                //设置图片
                Dto.Org.UserInfo userInfo;
                // The status code from GetCurrentUserInfo is not checked; if userInfo stays null,
                // reading its ID throws into the catch. The crop is stored with the .jpg extension
                // in every case.
                int result = WebsiteUtility.Instance.OrgnizationManagement.GetCurrentUserInfo(WebsiteUtility.CurrentUserToken, out userInfo, false);
                OrgServiceFactory.UserService.SetAvatar(userInfo.ID, userInfo.ID, newImgPath, imgExt);
            }
            catch (Exception ex)
            {
                LogManager.Error("保存图片:", ex.ToString());
                return Json(new { result = false, msg = ex.ToString() });
            }

            return Json(new { result = true });
        }
        #endregion

        #region 上传工具栏图标
        /// <summary>
        /// 上传工具栏图标
        /// </summary>
        public ActionResult UploadToolbarIcon()
        {
            try
            {
                string fileName = Request.Form["fileName"].ToString();
                int resulte = 0;

                string serverPath = string.Empty;
                // CheckInFolder rejects any fileName that resolves outside external/icon-toolbar
                // under the web root, and an existing file of that name is removed before the new
                // one is written.
                serverPath = Path.Combine(WebsiteUtility.WebRootPath, "external", "icon-toolbar");
                if (!Directory.Exists(serverPath)) Directory.CreateDirectory(serverPath);
                string crmFile = CheckInFolder(serverPath, Path.Combine(serverPath, fileName));
                if (System.IO.File.Exists(crmFile))
                {
                    System.IO.File.Delete(crmFile);
                }

                // The upload is written twice: once to shared storage at the relative path
                // external/icon-toolbar/<fileName>, and once to the local file under the web root
                // through a second read of the form file by CopyTo.
                IFormFile docFile = Request.Form.Files[0];
                if (docFile != null)
                {
                    using (Stream fileStream = docFile.OpenReadStream())
                    {
                        string docPath = CheckInFolder(Path.Combine("external", "icon-toolbar"), Path.Combine("external", "icon-toolbar", fileName));
                        WebsiteUtility.Instance.SharedStorageProvider.CreateFile(docPath, fileStream);
                    }
                    using (FileStream objStream = new FileStream(crmFile, FileMode.Create))
                    {
                        docFile.CopyTo(objStream);
                        objStream.Flush();
                    }
                }

                // The reply is the number 0 on success and the exception message as a JSON string
                // on failure, including when the request has no file at index 0.
                return Json(resulte);
            }
            catch (Exception ex)
            {
                return Json(ex.Message);
            }
        }
        #endregion

        #region 上传CRM代码文件
        /// <summary>
        /// 上传CRM代码文件
        /// </summary>
        public ActionResult UploadWebResources()
        {
            try
            {
                string docPath = Request.Form["docPath"].ToString();
                string fileName = Request.Form["fileName"].ToString();
                int resulte = 0;

                //文件名如果是xx/index.js 则重新生成一个时间戳文件夹缓存添加菜单
                if (fileName == "index.js")
                {
                    // An index.js upload starts a new version. A timestamp string goes into
                    // WebsiteUtility.AddMenuData and, from its own DateTime.Now reading, replaces
                    // the add_menu_data cache entry. Files sent afterwards for the same docPath
                    // land in the folder named by that stamp while both still hold it.
                    WebsiteUtility.AddMenuData = System.DateTime.Now.ToString("yyyyMMddHHssmm");
                    object menuCache = addMenuCache.Get("add_menu_data");
                    if (menuCache != null)
                    {
                        addMenuCache.Remove("add_menu_data");
                    }
                    addMenuCache.Add("add_menu_data", System.DateTime.Now.ToString("yyyyMMddHHssmm"));
                }

                string crmFile = Path.Combine(WebsiteUtility.WebRootPath, "scripts", "app", "doc", "customdoc");
                string serverPath = Path.Combine(WebsiteUtility.WebRootPath, "external", "customdoc");
                // There are two trees, one under scripts/app/doc/customdoc and one under
                // external/customdoc; their untouched roots are kept so that every derived path
                // below can be checked against them.
                string crmRoot = crmFile;
                string serverRoot = serverPath;



                object menuCache_ = addMenuCache.Get("add_menu_data");
                menuCache_ = menuCache_ == null ? "" : menuCache_;
                // With both docPath and fileName given, the target folder becomes
                // <root>/<docPath>/<stamp>; docPath menu1 with stamp S gives
                // external/customdoc/menu1/S. Without a cache entry, Path.Combine drops the empty
                // segment, giving <root>/<docPath>, and with either field empty the root itself is
                // used.
                if (!string.IsNullOrEmpty(docPath) && !string.IsNullOrEmpty(fileName))
                {
                    crmFile = CheckInFolder(crmRoot, Path.Combine(crmFile, docPath, menuCache_.ToString()));
                    serverPath = CheckInFolder(serverRoot, Path.Combine(serverPath, docPath, menuCache_.ToString()));
                }
                if (!Directory.Exists(crmFile)) Directory.CreateDirectory(crmFile);
                if (!Directory.Exists(serverPath)) Directory.CreateDirectory(serverPath);

                crmFile = CheckInFolder(crmRoot, Path.Combine(crmFile, fileName));
                serverPath = CheckInFolder(serverRoot, Path.Combine(serverPath, fileName));

                // In the scripts tree the existing file is only deleted; the new content goes to
                // shared storage and to the external tree below.
                if (System.IO.File.Exists(crmFile))
                {
                    System.IO.File.Delete(crmFile);
                }

                IFormFile docFile = Request.Form.Files[0];
                if (docFile != null)
                {
                    using (Stream fileStream = docFile.OpenReadStream())
                    {
                        // The shared storage path takes its stamp from WebsiteUtility.AddMenuData,
                        // while the local paths use the cache entry; both are set together on an
                        // index.js upload, each from its own DateTime.Now reading.
                        string docPath_ = CheckInFolder(Path.Combine("external", "customdoc"), Path.Combine("external", "customdoc", docPath, WebsiteUtility.AddMenuData, fileName));
                        WebsiteUtility.Instance.SharedStorageProvider.CreateFile(docPath_, fileStream);
                    }
                    // FileMode.Create truncates an existing file in the external tree, so no
                    // separate delete is needed there.
                    using (FileStream objStream = new FileStream(serverPath, FileMode.Create))
                    {
                        docFile.CopyTo(objStream);
                        objStream.Flush();
                    }
                }
                // Only index.js replies are an object with nResult and the relative stamped
                // folder; other files get the bare number 0.
                if (fileName == "index.js")
                {
                    Dictionary<string, object> result = new Dictionary<string, object>();
                    result["nResult"] = resulte;
                    result["docPath"] = Path.Combine("external", "customdoc", docPath, menuCache_.ToString());
                    return Json(result);
                }

                return Json(resulte);
            }
            catch (Exception ex)
            {
                // Failures are written to the console and returned to the client as the exception
                // message string.
                Console.WriteLine("UploadWebResources>>>ex:" + ex.ToString());
                return Json(ex.Message);
            }
        }
        #endregion

        #region 代码树语言上传
        /// <summary>
        /// Stores every file of the request in the lang subfolder of the stamped folder for
        /// docPath, both in shared storage and in the external tree. It does not change the stamp,
        /// so the files go under whatever stamp the last index.js upload set.
        /// </summary>
        public ActionResult UploadWebResourcesLang()
        {
            try
            {
                string docPath = Request.Form["docPath"].ToString();

                int resulte = 0;

                string crmFile = Path.Combine(WebsiteUtility.WebRootPath, "scripts", "app", "doc", "customdoc");
                string serverPath = Path.Combine(WebsiteUtility.WebRootPath, "external", "customdoc");
                string crmRoot = crmFile;
                string serverRoot = serverPath;

                object menuCache = addMenuCache.Get("add_menu_data");
                menuCache = menuCache == null ? "" : menuCache;
                // With an empty docPath the target stays at the root folder itself, without a lang
                // segment.
                if (!string.IsNullOrEmpty(docPath))
                {
                    Console.WriteLine("UploadWebResourcesLang>>>menuCache:" + menuCache?.ToString());
                    crmFile = CheckInFolder(crmRoot, Path.Combine(crmFile, docPath, menuCache.ToString(), "lang"));
                    serverPath = CheckInFolder(serverRoot, Path.Combine(serverPath, docPath, menuCache.ToString(), "lang"));
                }



                if (!Directory.Exists(crmFile)) Directory.CreateDirectory(crmFile);
                if (!Directory.Exists(serverPath)) Directory.CreateDirectory(serverPath);

                IFormFileCollection docFiles = Request.Form.Files;
                if (docFiles.Count > 0)
                {
                    foreach (IFormFile item in docFiles)
                    {
                        // Each uploaded file name is checked against both roots, so one bad name
                        // aborts the whole request through the catch while files handled before it
                        // stay written. The path in the scripts tree is only checked, and nothing
                        // is written there.
                        string crmFiles = CheckInFolder(crmRoot, Path.Combine(crmFile, item.FileName));
                        string serverPaths = CheckInFolder(serverRoot, Path.Combine(serverPath, item.FileName));

                        if (item != null)
                        {
                            using (Stream fileStream = item.OpenReadStream())
                            {
                                string docPath_ = CheckInFolder(Path.Combine("external", "customdoc"), Path.Combine("external", "customdoc", docPath, WebsiteUtility.AddMenuData, "lang", item.FileName));
                                WebsiteUtility.Instance.SharedStorageProvider.CreateFile(docPath_, fileStream);
                            }
                            using (FileStream objStream = new FileStream(serverPaths, FileMode.Create))
                            {
                                item.CopyTo(objStream);
                                objStream.Flush();
                            }
                        }
                    }
                }

                return Json(resulte);
            }
            catch (Exception ex)
            {
                Console.WriteLine("UploadWebResourcesLang>>>ex:" + ex.ToString());
                return Json(ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// Resolves both paths to absolute form and throws ArgumentException unless path equals
        /// baseFolder or lies beneath it; relative inputs resolve against the process working
        /// directory. For example, base external/icon-toolbar with path
        /// external/icon-toolbar/../x.png resolves to external/x.png and throws. The caller gets
        /// back its own path unchanged, not the resolved one.
        /// </summary>
        private static string CheckInFolder(string baseFolder, string path)
        {
            string root = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            // Backslashes become forward slashes before resolving so that they also act as
            // separators on Unix, where they would otherwise be plain file-name characters.
            string full = Path.GetFullPath(path.Replace('\\', '/'));
            // The separator is appended before StartsWith so that a sibling folder such as
            // icon-toolbar2 does not pass as being inside icon-toolbar; the comparison is ordinal
            // and so case-sensitive.
            if (full != root && !full.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.Ordinal))
            {
                throw new ArgumentException("Invalid path: " + path);
            }
            return path;
        }

        public string GetClearBase64(string baseStr)
        {
            string base64 = ";base64,";
            // Takes everything up to and including the first ;base64, marker, found in any letter
            // case, and removes it with Replace, which removes every occurrence of that prefix
            // text; data:image/png;base64,AAAA gives AAAA.
            string str = baseStr.Replace(baseStr.Substring(0, baseStr.IndexOf(base64, StringComparison.OrdinalIgnoreCase) + base64.Length), "");
            return str;
        }


        #region 上传右键菜单代码文件
        /// <summary>
        /// 上传右键菜单代码文件
        /// </summary>
        public ActionResult RightUploadWebResources()
        {
            // Works like UploadWebResources but for the rightpaneldoc trees. It shares the
            // add_menu_data cache entry and AddMenuData with that action, so an index.js upload
            // here also changes the stamp used by the customdoc uploads, and the other way round.
            try
            {
                string docPath = Request.Form["docPath"].ToString();
                string fileName = Request.Form["fileName"].ToString();
                int resulte = 0;

                //文件名如果是xx/index.js 则重新生成一个时间戳文件夹缓存添加菜单
                if (fileName == "index.js")
                {
                    WebsiteUtility.AddMenuData = System.DateTime.Now.ToString("yyyyMMddHHssmm");
                    object menuCache = addMenuCache.Get("add_menu_data");
                    if (menuCache != null)
                    {
                        addMenuCache.Remove("add_menu_data");
                    }
                    addMenuCache.Add("add_menu_data", System.DateTime.Now.ToString("yyyyMMddHHssmm"));
                }

                string crmFile = Path.Combine(WebsiteUtility.WebRootPath, "scripts", "app", "doc", "rightpaneldoc");
                string serverPath = Path.Combine(WebsiteUtility.WebRootPath, "external", "rightpaneldoc");
                string crmRoot = crmFile;
                string serverRoot = serverPath;



                object menuCache_ = addMenuCache.Get("add_menu_data");
                menuCache_ = menuCache_ == null ? "" : menuCache_;
                if (!string.IsNullOrEmpty(docPath) && !string.IsNullOrEmpty(fileName))
                {
                    crmFile = CheckInFolder(crmRoot, Path.Combine(crmFile, docPath, menuCache_.ToString()));
                    serverPath = CheckInFolder(serverRoot, Path.Combine(serverPath, docPath, menuCache_.ToString()));
                }
                if (!Directory.Exists(crmFile)) Directory.CreateDirectory(crmFile);
                if (!Directory.Exists(serverPath)) Directory.CreateDirectory(serverPath);

                crmFile = CheckInFolder(crmRoot, Path.Combine(crmFile, fileName));
                serverPath = CheckInFolder(serverRoot, Path.Combine(serverPath, fileName));

                if (System.IO.File.Exists(crmFile))
                {
                    System.IO.File.Delete(crmFile);
                }

                IFormFile docFile = Request.Form.Files[0];
                if (docFile != null)
                {
                    using (Stream fileStream = docFile.OpenReadStream())
                    {
                        string docPath_ = CheckInFolder(Path.Combine("external", "rightpaneldoc"), Path.Combine("external", "rightpaneldoc", docPath, WebsiteUtility.AddMenuData, fileName));
                        WebsiteUtility.Instance.SharedStorageProvider.CreateFile(docPath_, fileStream);
                    }
                    using (FileStream objStream = new FileStream(serverPath, FileMode.Create))
                    {
                        docFile.CopyTo(objStream);
                        objStream.Flush();
                    }
                }
                if (fileName == "index.js")
                {
                    Dictionary<string, object> result = new Dictionary<string, object>();
                    result["nResult"] = resulte;
                    result["docPath"] = Path.Combine("external", "rightpaneldoc", docPath, menuCache_.ToString());
                    return Json(result);
                }

                return Json(resulte);
            }
            catch (Exception ex)
            {
                // The console label reads UploadWebResources here too, so log lines from both
                // actions look the same.
                Console.WriteLine("UploadWebResources>>>ex:" + ex.ToString());
                return Json(ex.Message);
            }
        }
        #endregion

        #region 右键菜单代码树语言上传
        /// <summary>
        /// Works like UploadWebResourcesLang but for the rightpaneldoc trees, using the same shared
        /// stamp.
        /// </summary>
        public ActionResult RightUploadWebResourcesLang()
        {
            try
            {
                string docPath = Request.Form["docPath"].ToString();

                int resulte = 0;

                string crmFile = Path.Combine(WebsiteUtility.WebRootPath, "scripts", "app", "doc", "rightpaneldoc");
                string serverPath = Path.Combine(WebsiteUtility.WebRootPath, "external", "rightpaneldoc");
                string crmRoot = crmFile;
                string serverRoot = serverPath;

                object menuCache = addMenuCache.Get("add_menu_data");
                menuCache = menuCache == null ? "" : menuCache;
                if (!string.IsNullOrEmpty(docPath))
                {
                    Console.WriteLine("UploadWebResourcesLang>>>menuCache:" + menuCache?.ToString());
                    crmFile = CheckInFolder(crmRoot, Path.Combine(crmFile, docPath, menuCache.ToString(), "lang"));
                    serverPath = CheckInFolder(serverRoot, Path.Combine(serverPath, docPath, menuCache.ToString(), "lang"));
                }



                if (!Directory.Exists(crmFile)) Directory.CreateDirectory(crmFile);
                if (!Directory.Exists(serverPath)) Directory.CreateDirectory(serverPath);

                IFormFileCollection docFiles = Request.Form.Files;
                if (docFiles.Count > 0)
                {
                    foreach (IFormFile item in docFiles)
                    {
                        string crmFiles = CheckInFolder(crmRoot, Path.Combine(crmFile, item.FileName));
                        string serverPaths = CheckInFolder(serverRoot, Path.Combine(serverPath, item.FileName));

                        if (item != null)
                        {
                            using (Stream fileStream = item.OpenReadStream())
                            {
                                string docPath_ = CheckInFolder(Path.Combine("external", "rightpaneldoc"), Path.Combine("external", "rightpaneldoc", docPath, WebsiteUtility.AddMenuData, "lang", item.FileName));
                                WebsiteUtility.Instance.SharedStorageProvider.CreateFile(docPath_, fileStream);
                            }
                            using (FileStream objStream = new FileStream(serverPaths, FileMode.Create))
                            {
                                item.CopyTo(objStream);
                                objStream.Flush();
                            }
                        }
                    }
                }

                return Json(resulte);
            }
            catch (Exception ex)
            {
                Console.WriteLine("UploadWebResourcesLang>>>ex:" + ex.ToString());
                return Json(ex.Message);
            }
        }
        #endregion

        #region 上传右键菜单图标
        /// <summary>
        /// 上传右键菜单图标
        /// </summary>
        public ActionResult RightUploadToolbarIcon()
        {
            // Stores a right panel icon the same way UploadToolbarIcon does, under
            // external/icon-rightpanel in shared storage and under the web root.
            try
            {
                string fileName = Request.Form["fileName"].ToString();
                int resulte = 0;

                string serverPath = string.Empty;
                serverPath = Path.Combine(WebsiteUtility.WebRootPath, "external", "icon-rightpanel");
                if (!Directory.Exists(serverPath)) Directory.CreateDirectory(serverPath);
                string crmFile = CheckInFolder(serverPath, Path.Combine(serverPath, fileName));
                if (!System.IO.File.Exists(crmFile))
                {
                    System.IO.File.Delete(crmFile);
                }

                IFormFile docFile = Request.Form.Files[0];
                if (docFile != null)
                {
                    using (Stream fileStream = docFile.OpenReadStream())
                    {
                        string docPath = CheckInFolder(Path.Combine("external", "icon-rightpanel"), Path.Combine("external", "icon-rightpanel", fileName));
                        WebsiteUtility.Instance.SharedStorageProvider.CreateFile(docPath, fileStream);
                    }
                    using (FileStream objStream = new FileStream(crmFile, FileMode.Create))
                    {
                        docFile.CopyTo(objStream);
                        objStream.Flush();
                    }
                }

                return Json(resulte);
            }
            catch (Exception ex)
            {
                return Json(ex.Message);
            }
        }
        #endregion

        #region ocr图标识别时候，上传打印动态生成表单使用的图片，图片名字是随机的，不属于自定义上传的那种，permalink取data目录下的mount地址，故上传的图片需要加入data目录下
        /// <summary>
        /// 上传团队头像使用
        /// </summary>
        /// <returns></returns>
        public JsonResult OcrImgHeadUpload(Dictionary<string, object> dic)
        {
            string resultBase64 = string.Empty;
            string outMsg = string.Empty;
            try
            {
                WebApiServer.Helper.FileHelper fileHelper = new WebApiServer.Helper.FileHelper(HeadImgSetting.HeadPath, 100);

                // The upload is read in full and returned as base64 with a PNG data URI prefix,
                // whatever the uploaded format; this method itself neither resizes nor stores the
                // picture.
                IFormFile upFile = Request.Form.Files[0];
                byte[] the_byte = null;
                using (Stream stream = upFile.OpenReadStream())
                {
                    the_byte = new byte[stream.Length];
                    stream.Read(the_byte, 0, the_byte.Length);
                }

                resultBase64 = System.Convert.ToBase64String(the_byte);
            }
            catch (Exception ex)
            {
                outMsg = ex.Message;
            }
            HttpContext.Response.Headers.Add("content-type", "text/html");
            return Json(new { path = "data:image/png;base64,", base64 = resultBase64, msg = outMsg });
        }
        #endregion

        //缓存
        EDoc2CacheManager addMenuCache = new EDoc2CacheManager("AddMenuCache", false);


    }
}
