/*
 * Backs a web control that answers requests by filling a shared result dictionary: it lists user
 * groups with all their descendants, turns form fields into directories under the web root, and
 * manages navigation icons. Icon uploads are size-checked and compressed, registered as an icon
 * type, and only then written to shared storage. Deletes remove both the registration and the
 * stored file. Listings build icon paths from each registered type. Form data comes from
 * Context.Request, and state and user calls go through WebsiteUtility.
 */
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;
using ICSharpCode.SharpZipLib.Zip;
using MelvoZa.Dto.Org;
using MelvoZa.Package.Log;
using MelvoZa.Website.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json.Converters;
using Microsoft.AspNetCore.Http;

namespace MelvoZa.Website.WebControls
{
    /// <summary>
    /// Each handler takes the response dictionary and puts its status under "result", with any data
    /// under other keys.
    /// </summary>
    public class FunctionManager : RichClientControl
    {
        protected void GetUserGroup(Dictionary<string, object> result)
        {
            var errCode = 0;
            // Each top-level group is followed in the list by all its descendants, depth-first.
            // For A with children B (child C) and D, the output is A, B, C, D.
            var upMostUsergroups = OrgServiceFactory.GroupService.GetGroups().ToList();
            if (upMostUsergroups != null && upMostUsergroups.Count > 0)
            {
                List<Dictionary<string, object>> dictList = new List<Dictionary<string, object>>(); foreach (var ug in upMostUsergroups)
                {
                    List<GroupInfo> userGroupList = new List<GroupInfo>(); dictList.Add(GetUserDict(ug));
                    GetChildrenUserGroup(ug, ref userGroupList);
                    foreach (var iug in userGroupList)
                    {
                        dictList.Add(GetUserDict(iug));
                    }
                }

                result["userGroup"] = dictList;
            }
            else
            {
                // With no groups, "result" is 1 and no "userGroup" key is written.
                errCode = 1;
            }
            result["result"] = errCode;
        }
        protected void GetChildrenUserGroup(GroupInfo userGroup, ref List<GroupInfo> userGroupList)
        {
            List<GroupInfo> groupInfos = null;
            // When the lookup returns a nonzero code, the descent stops quietly below that group,
            // and the groups already collected stay in the list.
            var errCode = WebsiteUtility.Instance.OrgnizationManagement.GetChildUserGroups(WebsiteUtility.CurrentUserToken, userGroup.IdentityId, out groupInfos);
            if (errCode == 0)
            {
                foreach (var item in groupInfos)
                {
                    userGroupList.Add(item);
                    // The recursion comes before the next sibling, so a child's whole subtree sits
                    // right after the child.
                    GetChildrenUserGroup(item, ref userGroupList);
                }
            }
        }
        protected Dictionary<string, object> GetUserDict(GroupInfo userGroup)
        {
            // Clients read these keys exactly as written, including the capitalised "Remark".
            var dict = new Dictionary<string, object>()
                {
                    {"id", userGroup.IdentityId},
                    {"isSystem",userGroup.IsSystem },
                    {"name",userGroup.Name },
                    {"Remark",userGroup.Remark },
                };
            return dict;
        }

        private List<DirectoryInfo> GetDicInfoList(Dictionary<string, object> result, params string[] filePath)
        {
            // With no field names given, "result" is set to 2000 and null is returned.
            if (filePath.Length == 
                0)
            {
                result["result"] = 2000;
                return null;
            }
            List<DirectoryInfo> dicInfoList = new List<DirectoryInfo>(); var rootPath = WebsiteUtility.WebRootPath;

            foreach (var item in filePath)
            {
                // Each argument is the name of a form field, and that field's value is taken as a
                // path under WebRootPath.
                string fileP = Context.Request.Form[item];
                var dirInfo = new DirectoryInfo(Path.Combine(rootPath, fileP));
                dicInfoList.Add(dirInfo);
            }
            return dicInfoList;
        }
        protected void SaveBase64Img(Dictionary<string, object> result)
        {
            string savePath = Context.Request.Form["savePath"];
            // A save path with a ".." segment, or one that is rooted once backslashes become
            // slashes, ends the call without setting "result".
            if (savePath != null && (savePath.Split('/', '\\').Contains("..") || Path.IsPathRooted(savePath.Replace('\\', '/'))))
            {
                return;
            }
            string filePath = Path.Combine(new string[] { savePath });
            var time = DateTime.Now;
            var file = Context.Request.Form.Files[0];
            // The limit is 2097152 bytes (2 MiB), so a 3,000,000-byte upload gets "overMax" and
            // nothing is stored.
            if (file.Length > 2097152)
            {
                result["result"] = "overMax";
                return;
            }
            byte[] byteData = new byte[file.Length];
            var stream = file.OpenReadStream();
            stream.Read(byteData, 0, byteData.Length);
            stream.Seek(0, SeekOrigin.Begin);
            // A GUID in "N" format (32 hex digits, no hyphens) gives each upload a new name, so an
            // upload never reuses an existing name.
            string fileName = Guid.NewGuid().ToString("N") + ".png";
            using (MemoryStream memoryStream = new MemoryStream(byteData))
            {
                try
                {
                    using (Stream ms = CommonHelper.CompressImage(memoryStream, 32, 32, 100))
                    {
                        filePath = Path.Combine(filePath, fileName);
                        // The icon type is registered first, and the file reaches shared storage
                        // only when registration returns 0. Code 1201 is passed back to the
                        // client, and any other code leaves "result" unset.
                        var errorCode = WebsiteUtility.Instance.DocumentManagement.CreateNavIconType(WebsiteUtility.CurrentUserToken, fileName);
                        if(errorCode == 1201)
                        {
                            result["result"] = 1201;
                        }
                        if (errorCode == 0)
                        {
                            WebsiteUtility.Instance.SharedStorageProvider.CreateFile(Path.Combine(savePath, fileName), ms);
                            result["result"] = 0;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Only the message is logged and "result" stays unset, so the client sees no
                    // status.
                    LogManager.Error("",ex.Message);
                }
            }
        }
        protected bool DeleteNavIcon(Dictionary<string, object> result)
        {
            try
            {
                string fileName = Context.Request.Form["fileName"];
                WebsiteUtility.Instance.DocumentManagement.GetNavIconTypes(WebsiteUtility.CurrentUserToken,out var iconTypes);
                // Only a registration whose name equals the requested file name exactly counts.
                iconTypes = iconTypes.Where(a =>
                  {
                      return a.IconTypeName == fileName;
                  }).ToList();
                var navIconPath = Context.Request.Form["deletePath"];
                // A delete path with a ".." segment or a rooted form returns false before anything
                // is removed.
                if (navIconPath.ToString().Split('/', '\\').Contains("..") || Path.IsPathRooted(navIconPath.ToString().Replace('\\', '/')))
                {
                    return false;
                }
                var toDeleteFileName = Path.Combine(navIconPath, fileName);
                // Both the registration and the stored file are removed only for a registered
                // name, while an unknown name still reports success with 0.
                if (iconTypes.Count>0)
                {
                    WebsiteUtility.Instance.DocumentManagement.DeleteNavIconType(WebsiteUtility.CurrentUserToken,fileName);
                    WebsiteUtility.Instance.SharedStorageProvider.DeleteFile(toDeleteFileName);
                }
              
                result["result"] = 0;
                return true;
            }
            catch (Exception)
            {
                // Any exception returns false with "result" left unset.
                return false;
            }
        }
        protected List<IconInfo> GetNavIconList(Dictionary<string, object> result)
        {
            WebsiteUtility.Instance.DocumentManagement.GetNavIconTypes(WebsiteUtility.CurrentUserToken, out var iconTypes);
            List<IconInfo> iconInfoList = new List<IconInfo>();
            foreach (var type in iconTypes)
            {
                IconInfo icon = new IconInfo();
                // System icons sit directly under "icon-backstrage-nav", and custom ones under its
                // "custom" subfolder.
                if (type.IsSystem)
                {
                    icon.IsSystem = true;
                    icon.Icon = WebsiteUtility.CombinePath("icon-backstrage-nav", type.IconTypeName);
                }
                else
                {
                    icon.IsSystem = false;
                    icon.Icon = WebsiteUtility.CombinePath("icon-backstrage-nav", "custom", type.IconTypeName);
                }
                iconInfoList.Add(icon);
            }

            // The list is both stored in the dictionary and returned.
            result["result"] = 0;
            result["navIconList"] = iconInfoList;
            return iconInfoList;
        }
    }
}
