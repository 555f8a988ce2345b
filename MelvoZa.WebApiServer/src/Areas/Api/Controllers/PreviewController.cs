/*
 * Reports whether a user may preview a file, as a JSON object with status, message and
 * hasPermission. The caller supplies a file id or a file version id, and when one is zero it is
 * looked up from the other through DocumentManagement. The gpc code then picks the reply. Only
 * "200" checks the user's actual permission on the file, while every other code maps to a fixed
 * status and message with hasPermission false.
 */
using MelvoZa.Document;
using MelvoZa.WebApiServer.Controllers;
using Microsoft.AspNetCore.Mvc;

namespace MelvoZa.WebApiServer.Areas.Api.Controllers
{
    [Area("Api")]
    public class PreviewController : BaseController
    {
        [HttpGet]
        public JsonResult Permission(int fileId, int fileVerid, string userId, string gpc)
        {
            // At least one of the two ids must be non-zero, and userId and gpc must contain
            // non-whitespace text; otherwise IllegalArgument is returned.
            if ((fileId == 0 && fileVerid == 0) || string.IsNullOrWhiteSpace(userId) || string.IsNullOrWhiteSpace(gpc))
            {
                return Json(new { status = (int)ixritor.Preview.ErrorStatus.IllegalArgument, message = "", hasPermission = false });
            }

            // When both ids are non-zero, neither lookup runs and the ids are used as given.
            if (fileVerid == 0)
            {
                MelvoZa.Api.FileData fileData;
                MelvoZa.Website.WebsiteUtility.Instance.DocumentManagement.GetFileById(out fileData, fileId);
                if (fileData == null || fileData.FileVerId == 0)
                {
                    return Json(new { status = (int)ixritor.Preview.ErrorStatus.FileNotFound, message = "", hasPermission = false });
                }
                fileVerid = fileData.FileVerId;
            }
            else if (fileId == 0)
            {
                MelvoZa.Document.IEDoc2FileVer realFile;
                MelvoZa.Website.WebsiteUtility.Instance.DocumentManagement.GetFileVerById(fileVerid, out realFile);
                if (realFile == null || realFile.File_Id == 0)
                {
                    return Json(new { status = (int)ixritor.Preview.ErrorStatus.FileVerNotFound, message = "", hasPermission = false });
                }
                fileId = realFile.File_Id;
            }


            int status = 0;
            string message = "";
            bool hasPermission = false;
            switch (gpc)
            {
                case "200":
                    // Status is Success even when the user is missing or the check fails.
                    // hasPermission is true only when the user exists, GetFileUserPermission
                    // returns 0 and bit 3 (value 8) is set. For example, permission 12 gives 12 &
                    // 8 = 8, so true, while 7 gives 0, so false.
                    MelvoZa.Dto.Org.UserInfo user = MelvoZa.WebApiServer.Common.WebUtilities.UserService.GetUserById(userId);
                    int permission = 0;
                    status = (int)ixritor.Preview.ErrorStatus.Success;
                    message = "成功";
                    // 以用户对文件的预览权限（第3位）为准
                    hasPermission = user != null && MelvoZa.Website.WebsiteUtility.Instance.DocumentManagement.GetFileUserPermission(user.IdentityId, fileId, ref permission) == 0 && (permission & (1 << 3)) == (1 << 3);
                    break;
                case "201":
                    status = (int)ixritor.Preview.ErrorStatus.Success;
                    message = "成功";
                    hasPermission = false;
                    break;
                case "412":
                    status = (int)ixritor.Preview.ErrorStatus.IllegalArgument;
                    message = "缺少必要参数";
                    hasPermission = false;
                    break;
                case "430":
                    status = (int)ixritor.Preview.ErrorStatus.FileNotFound;
                    message = "文件不存在";
                    hasPermission = false;
                    break;
                case "431":
                    status = (int)ixritor.Preview.ErrorStatus.FileVerNotFound;
                    message = "文件版本不存在";
                    hasPermission = false;
                    break;
                case "450":
                    status = (int)ixritor.Preview.ErrorStatus.UserNotFound;
                    message = "用户不存在";
                    hasPermission = false;
                    break;
                // Any gpc value not listed above, such as "500", yields UnkownError.
                default:
                    status = (int)ixritor.Preview.ErrorStatus.UnkownError;
                    message = "权限获取失败，无法预览";
                    hasPermission = false;
                    break;
            }
            return Json(new { status = status, message = message, hasPermission = hasPermission });
        }
    }
}
