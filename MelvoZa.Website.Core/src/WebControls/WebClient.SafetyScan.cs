/*
 * Manages local-control rules for the safety scan: paged listing with member names resolved,
 * adding with a user-overlap check, full and status-only updates, lookup and deletion. A rule's
 * UserScope is a JSON object that maps "detpIds" and "userIds" to comma-separated integer ids.
 * Every handler catches any exception and returns its HResult as the result code, so a parse or
 * lookup failure never escapes the request. The update handlers load the stored rule, change some
 * fields, and write it back.
 */
using MelvoZa.Dto.Org;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Data;
using MelvoZa.Website.Core.Model;
using System.Security.Cryptography;
using System.Net;
using Newtonsoft.Json.Linq;
using MelvoZa.Document;
using Microsoft.AspNetCore.StaticFiles;
using System.Web;
using MelvoZa.FileAgent;

namespace MelvoZa.Website.WebControls
{
    public partial class WebClient
    {
        /// <summary>
        /// 获取本地控制列表
        /// </summary>
        public void GetLocalControlList(Dictionary<String, Object> result)
        {
            try
            {
                // Both paging values go through int.Parse, so a missing or non-numeric value ends
                // in the catch block.
                string pageNum = Context.Request.Form["pageNum"];
                string pageSize = Context.Request.Form["pageSize"];
                List<ScanLocalControl> list = new List<ScanLocalControl>();
                int totalcountout = 0;
                // Passes false as the third argument, where the overlap check in userEixt passes
                // true.
                int state = WebsiteUtility.Instance.SafetyScanManagement.GetLocalControlList(int.Parse(pageNum), int.Parse(pageSize),false, out list, out totalcountout);
                for(int i=0;i<list.Count;i++)
                {
                    // Rules without a UserScope are returned without MemberNames or MemberInfo.
                    if (list[i].UserScope!=null)
                    {
                        Dictionary<string, string> scope= JsonConvert.DeserializeObject<Dictionary<string, string>>(list[i].UserScope);
                        Dictionary<string, List<string>> newscope = new Dictionary<string, List<string>>();
                        // Names from departments and users accumulate into one string with a
                        // trailing comma; for example, users 10 and 11 where only 10 resolves to
                        // "U10" give "U10,".
                        string name = "";
                        foreach (var key in scope)
                        {
                            if (key.Key== "detpIds")
                            {
                                var detpIds = key.Value.Split(",");
                                List<string> listdetpIds = new List<string>();
                                for (int a=0;a< detpIds.Length;a++)
                                {
                                    DepartmentInfo info=null;
                                    // Departments are looked up one id at a time, and ids that
                                    // resolve to nothing are dropped.
                                    WebsiteUtility.Instance.OrgnizationManagement.GetDepartmentByIdentityId(int.Parse(detpIds[a]), out info);
                                    if (info!=null)
                                    {
                                        listdetpIds.Add(info.IdentityId + "," + info.Name);
                                        name += info.Name+",";
                                    }
                                }
                                newscope.Add("detpIds", listdetpIds);
                            }
                            else if(key.Key== "userIds")
                            {
                                // Users are fetched in one batch; a non-numeric id fails
                                // int.Parse, and the whole request then returns the exception's
                                // HResult.
                                var userIds = Array.ConvertAll<string, int>(key.Value.Split(","), int.Parse);
                                var userDic = OrgServiceFactory.UserService.GetBasicInfos(userIds.ToList());
                                List<string> listuserIds = new List<string>();
                                for (int p = 0; p < userIds.Length; p++)
                                {
                                    BasicInfo user;
                                    if (userDic.TryGetValue(userIds[p], out user))
                                    {
                                        listuserIds.Add(user.IdentityId + "," + user.Name);
                                        name += user.Name + ",";
                                    }
                                }
                                newscope.Add("userIds", listuserIds);
                            }
                            
                        }
                        list[i].MemberNames = name;
                        // MemberInfo holds "id,name" pairs per key, e.g. {"userIds":["10,U10"]}.
                        list[i].MemberInfo= JsonConvert.SerializeObject(newscope);
                    }
                }
                result["scanLocals"] = list;
                result["totalCountout"] = totalcountout;
                result["result"] = state;
            }
            catch (Exception ex)
            {
                // On failure, only the error code is set and the list keys are absent.
                result["result"] = ex.HResult;
            }
        }
        public void DeleteLocalControl(Dictionary<String, Object> result)
        {
            try
            {
                // The value must be a single integer id; a comma-separated value fails int.Parse.
                string idlist = PageHelper.GetRequestValue("ScanLocalControlId");
                int state = WebsiteUtility.Instance.SafetyScanManagement.DeleteLocalControl(int.Parse(idlist));
                result["result"] = state;
            }
            catch (Exception ex)
            {
                result["result"] = ex.HResult;
            }
        }
        public void AddLocalControl(Dictionary<String, Object> result)
        {
            try
            {
                string UserScope = PageHelper.GetRequestValue("UserScope");
                string AllowAccessPaths = PageHelper.GetRequestValue("AllowAccessPaths");
                string AllowAccessProcess = PageHelper.GetRequestValue("AllowAccessProcess");
                string DisallowedAccessType = PageHelper.GetRequestValue("DisallowedAccessType"); 
                Dictionary<string, string> scope = JsonConvert.DeserializeObject<Dictionary<string, string>>(UserScope);
                bool eixt = false;
                string userName = "";
                // Only the "userIds" entry is checked for overlap; departments are not.
                foreach (var key in scope)
                {
                    if (key.Key=="userIds")
                    {
                        eixt= userEixt(key.Value,out userName);
                    }
                }
                // If any requested user already belongs to a rule, nothing is saved and the
                // response carries true together with that user's name, instead of a numeric
                // status.
                if (eixt==true)
                {
                    result["result"] = true;
                    result["userName"] = userName;
                    return;
                }

                UserInfo user = WebsiteUtility.CurrentUserInfo;
                // New rules start disabled, with the current user recorded as both creator and
                // modifier.
                ScanLocalControl info = new ScanLocalControl
                {
                    UserScope= UserScope,
                    AllowAccessPaths= AllowAccessPaths,
                    AllowAccessProcess= AllowAccessProcess,
                    DisallowedAccessType= DisallowedAccessType,
                    IsEnabled=false,
                    CreateOperator= user.IdentityId,
                    CreateTime=DateTime.Now,
                    ModifyTime=DateTime.Now,
                    ModifyOperator= user.IdentityId
                };
                int state = WebsiteUtility.Instance.SafetyScanManagement.AddLocalControl(info);
                result["result"] = state;
            }
            catch (Exception ex)
            {
                result["result"] = ex.HResult;
            }
        }
        /// <summary>
        /// Reports whether any of the comma-separated user ids already appears in a stored rule and
        /// returns the first match's name. Only page 1 with size 20 is fetched, so at most 20 rules
        /// are compared; ids "4,9" against a rule with "9" return true and the name of user 9.
        /// </summary>
        private bool userEixt(string newuserIds,out string userName)
        {
            List<ScanLocalControl> list = new List<ScanLocalControl>();
            int totalcountout=0;
            WebsiteUtility.Instance.SafetyScanManagement.GetLocalControlList(1, 20, true, out list, out totalcountout);
            string[] mid = newuserIds.Split(",");
            for (int e=0;e<mid.Length;e++)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i].UserScope != null)
                    {
                        Dictionary<string, string> scope = JsonConvert.DeserializeObject<Dictionary<string, string>>(list[i].UserScope);
                        foreach (var key in scope)
                        {
                             if (key.Key == "userIds")
                            {
                                var userIds = key.Value.ToString().Split(",");
                                for (int a = 0; a < userIds.Length; a++)
                                {
                                    // Ids are compared as integers, so "07" matches "7"; a
                                    // non-numeric id throws into the caller's catch.
                                    if (int.Parse(userIds[a])== int.Parse(mid[e]))
                                    {
                                        userName = "";
                                        var user = OrgServiceFactory.UserService.GetBasicInfo(int.Parse(mid[e]));
                                        // If the user lookup returns null, the match is still
                                        // reported, with an empty name.
                                        if (user!=null)
                                        {
                                            userName = user.Name;
                                        }
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // The out value must be set on every path, so no match yields an empty name.
            userName = "";
            return false;
        }
        public void UpdateLocalControl(Dictionary<String, Object> result)
        {
            try
            {
                string ScanLocalControlId = PageHelper.GetRequestValue("ScanLocalControlId");
                string UserScope = PageHelper.GetRequestValue("UserScope");
                string AllowAccessPaths = PageHelper.GetRequestValue("AllowAccessPaths");
                string AllowAccessProcess = PageHelper.GetRequestValue("AllowAccessProcess");
                string DisallowedAccessType = PageHelper.GetRequestValue("DisallowedAccessType");
                UserInfo user = WebsiteUtility.CurrentUserInfo;
                ScanLocalControl info;
                // The lookup status is ignored; if no rule is returned, the property assignments
                // below throw and the HResult becomes the result.
                WebsiteUtility.Instance.SafetyScanManagement.GetLocalControlByID(int.Parse(ScanLocalControlId), out info);

                // UserScope and the access fields are replaced wholesale; IsEnabled, creator and
                // creation time keep their stored values, and no user-overlap check runs here.
                info.UserScope = UserScope;
                info.AllowAccessPaths = AllowAccessPaths;
                info.AllowAccessProcess = AllowAccessProcess;
                info.DisallowedAccessType = DisallowedAccessType;
                info.ModifyOperator = user.IdentityId;
                info.ModifyTime = DateTime.Now;

                int state = WebsiteUtility.Instance.SafetyScanManagement.UpdateLocalControl(info);
                result["result"] = state;
            }
            catch (Exception ex)
            {
                result["result"] = ex.HResult;
            }
        }
        public void GetLocalControlByID(Dictionary<String, Object> result)
        {
            try
            {
                string ScanLocalControlId = PageHelper.GetRequestValue("ScanLocalControlId");
                ScanLocalControl model;
                // The single rule is returned under the same "scanLocals" key that the list
                // handler uses.
                int state = WebsiteUtility.Instance.SafetyScanManagement.GetLocalControlByID(int.Parse(ScanLocalControlId), out model);
                result["scanLocals"] = model;
                result["result"] = state;
            }
            catch (Exception ex)
            {
                result["result"] = ex.HResult;
            }
        }
        public void UpdateLocalControlStatus(Dictionary<String, Object> result)
        {
            try
            {
                string ScanLocalControlId = PageHelper.GetRequestValue("ScanLocalControlId");
                string IsEnabled = PageHelper.GetRequestValue("IsEnabled");
                UserInfo user = WebsiteUtility.CurrentUserInfo;
                ScanLocalControl info;
                WebsiteUtility.Instance.SafetyScanManagement.GetLocalControlByID(int.Parse(ScanLocalControlId), out info);
                // bool.Parse accepts "true" or "false" in any letter case; any other value throws.
                // Only the enabled flag and modifier fields change.
                info.IsEnabled = bool.Parse(IsEnabled);
                info.ModifyOperator = user.IdentityId;
                info.ModifyTime = DateTime.Now;
                int state = WebsiteUtility.Instance.SafetyScanManagement.UpdateLocalControl(info);
                result["result"] = state;
            }
            catch (Exception ex)
            {
                result["result"] = ex.HResult;
            }
        }


    }
}
