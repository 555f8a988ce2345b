/*
 * Rewrites the OptContent of each operation-log entry in place, replacing the JSON payload stored
 * there with a readable summary chosen by the entry's OptType code. Each conversion first loads
 * permission categories for the current user token and language, and two of them also load the
 * security level list. It then walks the entries, parses OptContent into a JObject, and switches
 * on the type code to build text from payload fields, entry fields, fixed Chinese phrases and
 * SR.GetString values. The two ILogOperation overloads differ in whether text is appended after a
 * client-type prefix or assigned outright, while the third works on string-keyed dictionaries.
 * Permission-setting entries call GetPermAction for the add, modify or delete wording, and an
 * exception while handling one entry is caught per entry so the loop moves on.
 */
namespace MelvoZa.Website.Core.Utils
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using MelvoZa.Document;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// 操作日志转换工具
    /// </summary>
    public static class ConvertLogMark
    {
        /// <summary>
        /// 操作日志转换工具
        /// </summary>
        /// <param name="valuePairs">自定义标识</param>
        /// <param name="lang">langCode</param>
        /// <param name="operationList">目标转换操作日志集合</param>
        /// <returns>转换后的操作日志集合</returns>
        public static List<MelvoZa.Log.ILogOperation> ConvertLogOperationList(Dictionary<string, string> valuePairs, string lang, List<MelvoZa.Log.ILogOperation> operationList)
        {
            // Both category lists are filled through out parameters, so these empty starting lists
            // are replaced by whatever GetPermCategoryList hands back. The merged
            // selectPermCategoryList is what the permission-setting case searches by CateId, and
            // selectSecLevelList feeds the level-name lookup in the property-change case. All of
            // these lookups run once, before the loop, and every entry shares their results.
            var selectDocVerPermCategoryList = new List<MelvoZa.PermCtrl.DocPerm.PermCategory>();
            var selectFolderPermCategoryList = new List<MelvoZa.PermCtrl.DocPerm.PermCategory>();
            var selectPermCategoryList = new List<MelvoZa.PermCtrl.DocPerm.PermCategory>();
            var selectSecLevelList = new List<MelvoZa.Document.SecLevel>();
            WebsiteUtility.Instance.DocumentManagement.GetPermCategoryList(
                WebsiteUtility.CurrentUserToken,
                (int)EntryType.Category,
                lang,
                out selectDocVerPermCategoryList);
            WebsiteUtility.Instance.DocumentManagement.GetPermCategoryList(
                WebsiteUtility.CurrentUserToken,
                (int)EntryType.User,
                lang,
                out selectFolderPermCategoryList);
            // GetSecLevelList fills the list by ref. The property-change case checks it for null
            // or empty before use, and in that case both level names stay empty strings.
            WebsiteUtility.Instance.DocumentManagement.GetSecLevelList(ref selectSecLevelList);
            // Category-type entries are added before user-type ones. If both lists contain the
            // same CateId, the first-match search in the permission case therefore returns the
            // category-type entry.
            selectPermCategoryList.AddRange(selectDocVerPermCategoryList);
            selectPermCategoryList.AddRange(selectFolderPermCategoryList);
            // Entries are changed in place and the same list instance is returned, so a caller
            // holding operationList sees the converted text even without using the return value.
            foreach (var log in operationList)
            {
                // The try covers the whole entry. Any exception while parsing or building text
                // skips the OptContent assignment at the end, so that entry keeps the content it
                // had at that moment and the loop carries on with the next one.
                try
                {
                    // js starts as an empty object so that content which is neither a JSON object
                    // nor an array still gives the ContainsKey checks a valid target. Those checks
                    // then return false, while cases that index js directly get a null token and
                    // throw into the outer catch.
                    JObject js = new JObject();
                    
                    // Replacing null with an empty string lets the IndexOf checks below run
                    // without a null test. This replacement stays on the entry even when a later
                    // step throws.
                    if (log.OptContent == null)
                    {
                        log.OptContent = string.Empty;
                    }

                    // Content starting with '[' is treated as a one-element array: the brackets
                    // are stripped and the rest is parsed as one object. An array of two objects
                    // leaves text like {...},{...}, which does not parse as a single object, so
                    // that entry falls to the outer catch. TrimStart and TrimEnd remove every
                    // leading or trailing bracket, not just one.
                    if (log.OptContent.IndexOf('[') == 0)
                    {
                        js = (JObject)JsonConvert.DeserializeObject(log.OptContent.TrimStart('[').TrimEnd(']'));
                    }
                    else if (log.OptContent.IndexOf('{') == 0)
                    {
                        // Malformed JSON here makes DeserializeObject throw, and the outer catch
                        // leaves the entry unchanged.
                        js = (JObject)JsonConvert.DeserializeObject(log.OptContent);
                    }

                    string logType = string.Empty;
                    logType = log.OptType.ToString();
                    string logTypeZHName = string.Empty;
                    // A type code missing from valuePairs makes the indexer throw
                    // KeyNotFoundException. The catch turns that into an empty name, so the entry
                    // is not abandoned over a missing key.
                    try
                    {
                        logTypeZHName = valuePairs[log.OptType.ToString()];
                    }
                    catch (Exception ex)
                    {
                        logTypeZHName = string.Empty;
                    }
                    // logTypeContent is the text that finally replaces OptContent. Most cases
                    // below append to it, so the client-type prefix, when present, stays at the
                    // front of the summary.
                    string logTypeContent = string.Empty;
                    // When the payload has ClientType, its token text is wrapped in square
                    // brackets. For example, ClientType Web gives [Web], and that prefix leads
                    // every case that appends.
                    if (js.ContainsKey("ClientType"))
                    {
                        logTypeContent = "[" + js["ClientType"].ToString() + "]";
                    }
                    else
                    {
                        Console.WriteLine(logType);
                    }
                       

                    switch (logType)
                    {

                        // 10、签入文档
                        case "301":
                            // Check-in adds nothing, so the summary is only the client-type
                            // prefix, or an empty string if the payload had no ClientType.
                            logTypeContent += string.Empty;
                            break;

                        // 11、保存文档
                        case "303":
                            // FileVerNum is optional, and when it is absent or whitespace only the
                            // prefix alone is kept. With ClientType Web and FileVerNum V2 the
                            // result is [Web]版本号：V2.
                            string fileVerNum = js.ContainsKey("FileVerNum") ? js["FileVerNum"].ToString() : "";
                            if (!string.IsNullOrWhiteSpace(fileVerNum))
                                logTypeContent += "版本号：" + fileVerNum;
                            logTypeContent += string.Empty;
                            break;

                        // 12、保存文档编号
                        case "338":
                            // This case matches the save case: the version number, when present,
                            // is read from the FileVerNum key.
                            string fileVerCode = js.ContainsKey("FileVerNum") ? js["FileVerNum"].ToString() : "";
                            if (!string.IsNullOrWhiteSpace(fileVerCode))
                                logTypeContent += "版本号：" + fileVerCode;
                            logTypeContent += string.Empty;
                            break;

                        // 13、删除文档
                        // 14、删除文档的某个版本
                        // 15、彻底删除文件
                        // 16、文档点击引用
                        // 18、下载文件
                        // 20、批量下载
                        // 29、批量下载压缩
                        case "316":
                        case "317":
                        case "318":
                        case "320":
                        case "402":
                        case "409":
                        case "410":
                            // These deletion, reference and download codes read no payload fields,
                            // so the summary is the prefix alone.
                            logTypeContent += string.Empty;
                            break;

                        // 使用模板创建了新文件//使用Office类型创建了新文件
                        case "304":
                        // Template and Office-type creation read entry fields, not the payload.
                        // With OptDestName A and OptSourceParentName B, the prefix is followed by
                        // 从A复制到B.
                        case "403":
                            ////OptDestName:模板名称
                            logTypeContent += "从" + log.OptDestName + "复制到" + log.OptSourceParentName;
                            break;

                        // 移动文件
                        case "305":
                            // Without a type key, continue jumps to the next entry before the
                            // final assignment. A file move that has no direction therefore keeps
                            // its raw OptContent instead of getting an empty summary.
                            if (!js.ContainsKey("type"))
                            {
                                continue;
                            }

                            // Only the exact values from and to add text, and any other type value
                            // leaves just the prefix. For from the order is source name, From
                            // value, parent name, Move value; for to it is source name, MoveTo
                            // value, parent name.
                            string type = Convert.ToString(js["type"].ToString());
                            if (type == "from")
                            {
                                logTypeContent += log.OptSourceName + SR.GetString("From") + log.OptSourceParentName + SR.GetString("Move");
                            }

                            if (type == "to")
                            {
                                logTypeContent += log.OptSourceName + SR.GetString("MoveTo") + log.OptSourceParentName;
                            }

                            break;

                        // 阅读文档
                        case "306":
                            logTypeContent += SR.GetString("Reading");
                            break;

                        // 请求修订、批准、取消修订
                        case "308":
                        case "309":
                            // Both version numbers start at 0, and TryParse leaves 0 when a key is
                            // missing or its text is not a number in the current culture. A
                            // missing old version therefore compares as 0.
                            double oldVerNumStr = 0;
                            double newVerNumStr = 0;
                            if (js.ContainsKey("OldVerNumStr"))
                            {
                                double.TryParse(js["OldVerNumStr"].ToString(), out oldVerNumStr);
                            }

                            if (js.ContainsKey("NewVerNumStr"))
                            {
                                double.TryParse(js["NewVerNumStr"].ToString(), out newVerNumStr);
                            }

                            // The numeric comparison picks the wording, and the numbers are
                            // re-rendered by double.ToString. Old 1.50 and new 2.0 give 1.5升至2. An
                            // equal or lower new value, such as old 3 and new 2, gives 2覆盖版本3.
                            if (oldVerNumStr < newVerNumStr)
                            {
                                logTypeContent += oldVerNumStr.ToString() + "升至" + newVerNumStr.ToString();
                            }
                            else
                            {
                                logTypeContent += newVerNumStr.ToString() + "覆盖版本" + oldVerNumStr.ToString();
                            }

                            break;
                        // 设置文档权限// 设置文件夹权限
                        case "311":
                        case "407":
                            // PermOptType, PermEntry.PermCateId, MemberName, StartTime and
                            // ExpiredTime are all read without checks, so a missing one yields a
                            // null token and the entry stays unchanged through the outer catch.
                            // PermOptType must also be 1, 2 or 3, or GetPermAction throws.
                            int permOptType = Convert.ToInt32(js["PermOptType"].ToString());
                            // If no category in the merged list has cateId, this freshly
                            // constructed PermCategory stays in place, and whatever Name a new
                            // PermCategory carries is what gets printed.
                            MelvoZa.PermCtrl.DocPerm.PermCategory permCategory = new MelvoZa.PermCtrl.DocPerm.PermCategory();
                            int cateId = Convert.ToInt32(js["PermEntry"]["PermCateId"].ToString());
                            foreach (MelvoZa.PermCtrl.DocPerm.PermCategory item in selectPermCategoryList)
                            {
                                if (item.CateId == cateId)
                                {
                                    permCategory = item;
                                    break;
                                }
                            }

                            string memberName = js["PermEntry"]["MemberName"].ToString();
                            // Convert.ToDateTime parses with the current culture, and the times
                            // are written back with DateTime.ToString. The printed format
                            // therefore follows the current culture, not the payload text.
                            DateTime startTime = Convert.ToDateTime(js["PermEntry"]["StartTime"].ToString());
                            DateTime expiredTime = Convert.ToDateTime(js["PermEntry"]["ExpiredTime"].ToString());
                            // Each part ends with a comma so the validity clause can follow. When
                            // start and expiry are equal, the clause is left out and TrimEnd
                            // removes the trailing comma. For example, code 2, member M and
                            // category C with equal times give the add value, the member value, M,
                            // a comma, then 设置权限：C.
                            logTypeContent += GetPermAction(permOptType) + SR.GetString("member") + memberName + ",";
                            logTypeContent += "设置权限：" + permCategory.Name + ",";
                            if (startTime != expiredTime)
                            {
                                logTypeContent += "有效时间为：" + startTime.ToString() + "到" + expiredTime.ToString();
                            }
                            else
                            {
                                logTypeContent = logTypeContent.TrimEnd(',');
                            }

                            break;

                        // 09、保存文档属性、24、保存文档编号信息// 49、保存文件夹属性
                        case "405":
                        case "307":
                        case "339":
                            // All four flags must be present and parse as booleans, or the entry
                            // is left unchanged. Each true flag builds one fragment, briefly held
                            // in logTypeContent and collected in logTypes. That overwrite is why
                            // the prefix is saved in logTypePrefix first.
                            bool IsRename = Convert.ToBoolean(js["IsRename"].ToString());
                            bool IsUpdateRemark = Convert.ToBoolean(js["IsUpdateRemark"].ToString());
                            bool IsUpdateCode = Convert.ToBoolean(js["IsUpdateCode"].ToString());
                            bool IsUpdateSecurityLevelId = Convert.ToBoolean(js["IsUpdateSecurityLevelId"].ToString());

                            var logTypes = new List<string>();

                            // Code 405 gets the folder-name wording, and 307 and 339 get the
                            // file-name wording.
                            var objName = logType == "405" ? "文件夹名由" : "文件名由";
                            var logTypePrefix = logTypeContent;
                            if (IsRename)
                            {
                                // An empty old value is shown as two double-quote characters, so
                                // the change reads as from "" to the new value. The new value is
                                // printed as it is, even when empty.
                                logTypeContent = objName + (js["OldName"].ToString()=="" ? "\"\"": js["OldName"].ToString()) + "变更为" + js["ObjectName"].ToString();
                                logTypes.Add(logTypeContent);
                            }
                            
                            if (IsUpdateRemark)
                            {
                                logTypeContent = "备注由" + (js["OldRemark"].ToString() == "" ? "\"\"" : js["OldRemark"].ToString()) + "变更为" + js["Remark"].ToString();
                                logTypes.Add(logTypeContent);
                            }
                            
                            if (IsUpdateCode)
                            {
                                logTypeContent = "编号由" + (js["OldCode"].ToString() == "" ? "\"\"" : js["OldCode"].ToString()) + "变更为" + js["FileCode"].ToString();
                                logTypes.Add(logTypeContent);
                            }
                            
                            if (IsUpdateSecurityLevelId)
                            {
                                string oldSecLevelText = string.Empty;
                                string newSecLevelText = string.Empty;
                                // With no level list, both names stay string.Empty. An unknown old
                                // id makes FirstOrDefault return null, and the SecLevelName access
                                // throws into the inner catch, which sets null so it prints as "".
                                // An unknown new id has no inner catch and falls to the outer one,
                                // leaving the entry unchanged.
                                if (selectSecLevelList != null && selectSecLevelList.Count > 0)
                                {
                                    if (js.ContainsKey("OldSecurityLevelId"))
                                    {
                                        try
                                        {
                                            // Convert.ToInt32 runs inside the predicate, so the id
                                            // text is parsed again for each level compared. A
                                            // non-numeric id throws and is handled by the
                                            // surrounding catch.
                                            oldSecLevelText = selectSecLevelList.Where(s => s.SecLevelId == Convert.ToInt32(js["OldSecurityLevelId"].ToString())).FirstOrDefault().SecLevelName;
                                        }
                                        catch (Exception ex)
                                        {
                                            oldSecLevelText = null;
                                        }
                                    }

                                    if (js.ContainsKey("SecurityLevelId"))
                                    {
                                        newSecLevelText = selectSecLevelList.Where(s => s.SecLevelId == Convert.ToInt32(js["SecurityLevelId"].ToString())).FirstOrDefault().SecLevelName;
                                    }
                                }

                                // oldSecLevelText is null only after a failed old lookup. When
                                // OldSecurityLevelId is simply absent it stays empty and prints as
                                // nothing between the two phrases.
                                logTypeContent = "密级由" + (oldSecLevelText==null?"\"\"": oldSecLevelText) + "变更为" + newSecLevelText;
                                logTypes.Add(logTypeContent);
                            }

                            // Fragments are joined with commas after the saved prefix. For
                            // example, [Web] with a rename and a remark change gives [Web], the
                            // rename fragment, a comma, then the remark fragment. With no flag
                            // set, logTypeContent was never overwritten and still holds just the
                            // prefix.
                            if (logTypes.Count > 0)
                            {
                                logTypeContent = logTypePrefix + string.Join(',', logTypes);
                            }
                            
                            break;

                        // 共享文档// 共享文件夹
                        case "342":
                        case "419":
                            List<string> memberShipNames = new List<string>();
                            List<JObject> shMemberMobels = new List<JObject>();
                            // JObject's indexer returns null for a missing key, so an absent
                            // ShareMembers adds nothing. A ShareMembers value starting with
                            // neither bracket leaves the member list empty, and the names part is
                            // blank.
                            if (js["ShareMembers"] == null)
                            {
                                logTypeContent += string.Empty;
                                break;
                            }
                            else if (js["ShareMembers"].ToString().IndexOf('[') == 0)
                            {
                                // ShareMembers is split as text rather than walked as JSON. Once
                                // the outer brackets are trimmed, the string is cut at each }, and
                                // the brace that Split removed is put back on every piece except
                                // the last, which keeps its own. Two members {A},{B} thus become
                                // {A plus } and {B}, while a single member is one piece parsed as
                                // it is.
                                string[] members = js["ShareMembers"].ToString().TrimStart('{').TrimEnd('}').TrimStart('[').TrimEnd(']').Split("},");
                                for (int i = 0; i < members.Length; i++)
                                {
                                    JObject m = new JObject();
                                    if (members.Length == i + 1)
                                    {
                                        m = (JObject)JsonConvert.DeserializeObject(members[i]);
                                    }
                                    else
                                    {
                                        m = (JObject)JsonConvert.DeserializeObject(members[i] + "}");
                                    }

                                    shMemberMobels.Add(m);
                                }
                            }
                            else if (js["ShareMembers"].ToString().IndexOf('{') == 0)
                            {
                                // For an object-valued ShareMembers the whole OptContent is
                                // parsed, so MemberName is read from the top level of the payload.
                                shMemberMobels.Add((JObject)JsonConvert.DeserializeObject(log.OptContent));
                            }

                            foreach (var model in shMemberMobels)
                            {
                                // Every member object needs MemberName. Names are joined with the
                                // ideographic comma, so two members give first、second.
                                memberShipNames.Add(model["MemberName"].ToString());
                            }

                            string memberNames = string.Join("、", memberShipNames);
                            // CanPreview and CanDownload are required, while CanPrint and CanEdit
                            // default to false when absent. Enabled permissions are appended back
                            // to back in the fixed order preview, print, edit, download, each as
                            // its SR.GetString value with no separator.
                            bool canPreview = Convert.ToBoolean(js["CanPreview"].ToString());
                            bool canDownload = Convert.ToBoolean(js["CanDownload"].ToString());
                            bool canPrint = Convert.ToBoolean(js["CanPrint"] == null ? "false" : js["CanPrint"].ToString());
                            bool canEdit = Convert.ToBoolean(js["CanEdit"] == null ? "false" : js["CanEdit"].ToString());
                            logTypeContent += "共享给：" + memberNames + ",权限为：";

                            if (canPreview)
                            {
                                logTypeContent += SR.GetString("Previewing");
                            }

                            if (canPrint)
                            {
                                logTypeContent += SR.GetString("Printwing");
                            }

                            if (canEdit)
                            {
                                logTypeContent += SR.GetString("Editwing");
                            }

                            if (canDownload)
                            {
                                logTypeContent += SR.GetString("Downloading");
                            }

                            // Both ShareBeginTime and ShareEndTime are required, and a comma
                            // separates the permission labels from the validity clause.
                            logTypeContent += "," + "有效时间为：" + js["ShareBeginTime"].ToString() + "到" + js["ShareEndTime"].ToString();
                            break;

                        // 加密文件更改有效时间
                        case "424":

                            //解密清除有效时间
                            case "425":

                            //更改有效时间
                            case "322":
                            // All three expiry codes share this branch. js.Count is 0 when
                            // OptContent was not JSON or was an empty object, and then only the
                            // prefix is kept; otherwise ExpiredTime must exist.
                            if (js.Count == 0)
                            {
                                break;
                            }else
                            {
                                logTypeContent += "有效时间为：" + js["ExpiredTime"].ToString();
                                break;
                            }
                            
                        // 修改文档评论// 修改文件夹评论
                        case "315":
                        case "330":
                        case "420":
                        case "421":
                            // All four comment codes require CommentContent, and a missing one
                            // leaves the entry unchanged.
                            logTypeContent += "内容：" + js["CommentContent"].ToString();
                            break;

                        // 手机APP登录
                        case "314":
                        case "336":
                        case "340":
                            logTypeContent += string.Empty;
                            break;

                        // 文档版本回滚
                        case "377":
                            // IsRollBack must be present. When it is false only the prefix is
                            // kept; when it is true the old and new version tokens are appended as
                            // their token text, so string values 1.0 and 2.0 give 回滚版本1.0为新版本2.0.
                            if (!Convert.ToBoolean(js["IsRollBack"].ToString()))
                            {
                                break;
                            }
                            else
                            {
                                logTypeContent += "回滚版本" + js["OldVerNumStr"].ToString() + "为新版本" + js["NewVerNumStr"].ToString();
                                break;
                            }
                            
                        // 添加文件提醒
                        case "349":
                            // The three reminder codes each append one SR.GetString value and read
                            // no payload field, so they still produce text when OptContent is not
                            // JSON.
                            logTypeContent += SR.GetString("AddFileReMinder");
                            break;

                        // 修改文件提醒
                        case "350":
                            logTypeContent += SR.GetString("ModifyFileReMinder");
                            break;

                        // 删除文件提醒
                        case "351":
                            logTypeContent += SR.GetString("DeleteFileReMinder");
                            break;

                        // 新建文件夹
                        case "401":
                            logTypeContent += string.Empty;
                            break;

                        //// 移动文件夹
                        case "404":
                            // Unlike the file move case, there is no ContainsKey check. A folder
                            // move without type throws on the null token, and the entry keeps its
                            // content through the outer catch rather than through continue.
                            string folderMoveType = Convert.ToString(js["type"].ToString());
                            if (folderMoveType == "from")
                            {
                                logTypeContent += log.OptSourceName + SR.GetString("From") + log.OptSourceParentName + SR.GetString("Move");
                            }
                            if (folderMoveType == "to")
                            {
                                logTypeContent += log.OptSourceName + SR.GetString("MoveTo") + log.OptSourceParentName;
                            }

                            break;

                        // 下载客户端
                        case "327":
                            // Client downloads append OptContent itself after the prefix, so the
                            // stored text, JSON or not, shows up unchanged in the summary.
                            logTypeContent += log.OptContent;
                            break;

                        // 删除文件的某个版本
                        // 其他修改版本属性 
                        // 删除历史版本
                        // 签出文件夹
                        case "313":
                        case "335":
                        case "602":
                        case "329":
                            // These codes append a version number only when FileVerNum is present
                            // and not blank, and the early break keeps just the prefix otherwise.
                            string fileVerNumx = js.ContainsKey("FileVerNum") ? js["FileVerNum"].ToString() : "";
                            if (string.IsNullOrWhiteSpace(fileVerNumx))
                                break;
                            logTypeContent += "版本号：" + fileVerNumx;
                            break;

                        // Any code not listed keeps only the client-type prefix, or becomes empty
                        // when there was none.
                        default:
                            logTypeContent += string.Empty;
                            break;
                    }

                    // This line runs only when no exception occurred and the file move case did
                    // not continue. It is the one place where the summary replaces the stored
                    // payload.
                    log.OptContent = logTypeContent;

                }
                catch (Exception ex)
                {

                }
                
            }

            return operationList;
        }

        /// <summary>
        /// Converts ILogOperation entries in place by the same steps but with no client-type
        /// prefix. Each case assigns logTypeContent outright, and most fixed wording comes from
        /// SR.GetString keys instead of literal Chinese text. Unlisted codes, including several the
        /// first overload handles such as 313, 317 and 602, fall to default and become empty.
        /// Lookups, payload parsing and per-entry exception handling follow the same rules as the
        /// first overload.
        /// </summary>
        public static List<MelvoZa.Log.ILogOperation> ConvertLogOperationListBak(Dictionary<string, string> valuePairs, string lang, List<MelvoZa.Log.ILogOperation> operationList)
        {
            var selectDocVerPermCategoryList = new List<MelvoZa.PermCtrl.DocPerm.PermCategory>();
            var selectFolderPermCategoryList = new List<MelvoZa.PermCtrl.DocPerm.PermCategory>();
            var selectPermCategoryList = new List<MelvoZa.PermCtrl.DocPerm.PermCategory>();
            var selectSecLevelList = new List<MelvoZa.Document.SecLevel>();
            WebsiteUtility.Instance.DocumentManagement.GetPermCategoryList(
                WebsiteUtility.CurrentUserToken,
                (int)EntryType.Category,
                lang,
                out selectDocVerPermCategoryList);
            WebsiteUtility.Instance.DocumentManagement.GetPermCategoryList(
                WebsiteUtility.CurrentUserToken,
                (int)EntryType.User,
                lang,
                out selectFolderPermCategoryList);
            WebsiteUtility.Instance.DocumentManagement.GetSecLevelList(ref selectSecLevelList);
            selectPermCategoryList.AddRange(selectDocVerPermCategoryList);
            selectPermCategoryList.AddRange(selectFolderPermCategoryList);
            foreach (var log in operationList)
            {
                try
                {
                    JObject js = new JObject();

                    if (log.OptContent == null)
                    {
                        log.OptContent = string.Empty;
                    }

                    if (log.OptContent.IndexOf('[') == 0)
                    {
                        js = (JObject)JsonConvert.DeserializeObject(log.OptContent.TrimStart('[').TrimEnd(']'));
                    }
                    else if (log.OptContent.IndexOf('{') == 0)
                    {
                        js = (JObject)JsonConvert.DeserializeObject(log.OptContent);
                    }

                    string logType = string.Empty;
                    logType = log.OptType.ToString();
                    string logTypeZHName = string.Empty;
                    try
                    {
                        logTypeZHName = valuePairs[log.OptType.ToString()];
                    }
                    catch (Exception ex)
                    {
                        logTypeZHName = string.Empty;
                    }

                    string logTypeContent = string.Empty;

                    switch (logType)
                    {

                        // 10、签入文档
                        case "301":
                            logTypeContent = string.Empty;
                            break;

                        // 11、保存文档
                        case "303":
                            logTypeContent = string.Empty;
                            break;

                        // 12、保存文档编号
                        case "338":
                            logTypeContent = string.Empty;
                            break;

                        // 13、删除文档
                        // 14、删除文档的某个版本
                        // 15、彻底删除文件
                        // 16、文档点击引用
                        case "316":
                        case "402":
                        case "409":
                            logTypeContent = string.Empty;
                            break;

                        // 使用模板创建了新文件//使用Office类型创建了新文件
                        case "304":
                        case "403":
                            //// OptDestName:模板名称
                            logTypeContent = SR.GetString("From") + log.OptDestName + SR.GetString("Log_CopyTo") + log.OptSourceParentName;
                            break;

                        // 移动文件
                        case "305":
                            // A move without type skips the final assignment, so that entry keeps
                            // its raw OptContent.
                            if (!js.ContainsKey("type"))
                            {
                                continue;
                            }

                            string type = Convert.ToString(js["type"].ToString());
                            if (type == "from")
                            {
                                logTypeContent = log.OptSourceName + SR.GetString("From") + log.OptSourceParentName + SR.GetString("Move");
                            }

                            if (type == "to")
                            {
                                logTypeContent = log.OptSourceName + SR.GetString("MoveTo") + log.OptSourceParentName;
                            }

                            break;

                        // 阅读文档
                        case "306":
                            logTypeContent += SR.GetString("Reading");
                            break;

                        // 请求修订、批准、取消修订
                        case "308":
                        case "309":
                            double oldVerNumStr = 0;
                            double newVerNumStr = 0;
                            if (js.ContainsKey("OldVerNumStr"))
                            {
                                double.TryParse(js["OldVerNumStr"].ToString(), out oldVerNumStr);
                            }

                            if (js.ContainsKey("NewVerNumStr"))
                            {
                                double.TryParse(js["NewVerNumStr"].ToString(), out newVerNumStr);
                            }

                            if (oldVerNumStr < newVerNumStr)
                            {
                                // The numeric comparison is the same as in the first overload, but
                                // the joining words come from the Log_RiseTo and
                                // Log_OverlayVersion keys.
                                logTypeContent = oldVerNumStr.ToString() + SR.GetString("Log_RiseTo") + newVerNumStr.ToString();                            
                            }
                            else
                            {
                                logTypeContent = newVerNumStr.ToString() + SR.GetString("Log_OverlayVersion") + oldVerNumStr.ToString();
                            }

                            break;

                        // 设置文档权限// 设置文件夹权限
                        case "311":
                        case "407":
                            int permOptType = Convert.ToInt32(js["PermOptType"].ToString());
                            MelvoZa.PermCtrl.DocPerm.PermCategory permCategory = new MelvoZa.PermCtrl.DocPerm.PermCategory();
                            int cateId = Convert.ToInt32(js["PermEntry"]["PermCateId"].ToString());
                            foreach (MelvoZa.PermCtrl.DocPerm.PermCategory item in selectPermCategoryList)
                            {
                                if (item.CateId == cateId)
                                {
                                    permCategory = item;
                                    break;
                                }
                            }

                            string memberName = js["PermEntry"]["MemberName"].ToString();
                            DateTime startTime = Convert.ToDateTime(js["PermEntry"]["StartTime"].ToString());
                            DateTime expiredTime = Convert.ToDateTime(js["PermEntry"]["ExpiredTime"].ToString());
                            // Assignment starts the text fresh. The validity wording is built from
                            // the Log_TheEffectiveTime and search_FileTo values, and the comma is
                            // trimmed the same way when start equals expiry.
                            logTypeContent = GetPermAction(permOptType) + SR.GetString("member") + memberName + ",";
                            logTypeContent += SR.GetString("Log_SettingPermissions") + permCategory.Name + ",";
                            if (startTime != expiredTime)
                            {
                                logTypeContent += SR.GetString("Log_TheEffectiveTime") + startTime.ToString() + SR.GetString("search_FileTo") + expiredTime.ToString();
                            }
                            else
                            {
                                logTypeContent = logTypeContent.TrimEnd(',');
                            }

                            break;

                        // 09、保存文档属性、24、保存文档编号信息// 49、保存文件夹属性
                        case "405":
                        case "307":
                        case "339":
                            bool IsRename = Convert.ToBoolean(js["IsRename"].ToString());
                            bool IsUpdateRemark = Convert.ToBoolean(js["IsUpdateRemark"].ToString());
                            bool IsUpdateCode = Convert.ToBoolean(js["IsUpdateCode"].ToString());
                            bool IsUpdateSecurityLevelId = Convert.ToBoolean(js["IsUpdateSecurityLevelId"].ToString());

                            var logTypes = new List<string>();

                            var objName = logType == "405" ? SR.GetString("Log_FolderNameBy") : SR.GetString("Log_FileNameBy");
                            if (IsRename)
                            {
                                logTypeContent = objName + (js["OldName"].ToString() == "" ? "\"\"" : js["OldName"].ToString()) + SR.GetString("Log_ChageTo") + js["ObjectName"].ToString();
                                logTypes.Add(logTypeContent);
                            }
                            if (IsUpdateRemark)
                            {
                                logTypeContent = SR.GetString("Log_RemarksBy") + (js["OldRemark"].ToString() == "" ? "\"\"" : js["OldRemark"].ToString()) + SR.GetString("Log_ChageTo") + js["Remark"].ToString();
                                logTypes.Add(logTypeContent);
                            }
                            if (IsUpdateCode)
                            {
                                logTypeContent = SR.GetString("Log_NumberBy") + (js["OldCode"].ToString() == "" ? "\"\"" : js["OldCode"].ToString()) + SR.GetString("Log_ChageTo") + js["FileCode"].ToString();
                                logTypes.Add(logTypeContent);
                            }
                            if (IsUpdateSecurityLevelId)
                            {
                                string oldSecLevelText = string.Empty;
                                string newSecLevelText = string.Empty;
                                if (selectSecLevelList != null && selectSecLevelList.Count > 0)
                                {
                                    if (js.ContainsKey("OldSecurityLevelId"))
                                    {
                                        // Both level lookups run without an inner catch. An id
                                        // with no matching level makes FirstOrDefault return null,
                                        // the SecLevelName access throws, and the entry is left
                                        // unchanged.
                                        oldSecLevelText = selectSecLevelList.Where(s => s.SecLevelId == Convert.ToInt32(js["OldSecurityLevelId"].ToString())).FirstOrDefault().SecLevelName;
                                    }

                                    if (js.ContainsKey("SecurityLevelId"))
                                    {
                                        newSecLevelText = selectSecLevelList.Where(s => s.SecLevelId == Convert.ToInt32(js["SecurityLevelId"].ToString())).FirstOrDefault().SecLevelName;
                                    }
                                }

                                logTypeContent = SR.GetString("Log_SecretLevel") + (oldSecLevelText == null ? "\"\"" : oldSecLevelText) + SR.GetString("Log_ChageTo") + newSecLevelText;
                                logTypes.Add(logTypeContent);
                            }

                            // The join runs whether or not any flag was set, so with no change
                            // flag the summary becomes an empty string.
                            logTypeContent = string.Join(',', logTypes);
                            break;

                        // 共享文档// 共享文件夹
                        case "342":
                        case "419":
                            List<string> memberShipNames = new List<string>();
                            List<JObject> shMemberMobels = new List<JObject>();
                            // An absent ShareMembers empties the summary. A present one is split
                            // and parsed exactly as in the first overload.
                            if (js["ShareMembers"] == null)
                            {
                                logTypeContent = string.Empty;
                                break;
                            }
                            else if (js["ShareMembers"].ToString().IndexOf('[') == 0)
                            {
                                string[] members = js["ShareMembers"].ToString().TrimStart('{').TrimEnd('}').TrimStart('[').TrimEnd(']').Split("},");
                                for (int i = 0; i < members.Length; i++)
                                {
                                    JObject m = new JObject();
                                    if (members.Length == i + 1)
                                    {
                                        m = (JObject)JsonConvert.DeserializeObject(members[i]);
                                    }
                                    else
                                    {
                                        m = (JObject)JsonConvert.DeserializeObject(members[i] + "}");
                                    }

                                    shMemberMobels.Add(m);
                                }
                            }
                            else if (js["ShareMembers"].ToString().IndexOf('{') == 0)
                            {
                                shMemberMobels.Add((JObject)JsonConvert.DeserializeObject(log.OptContent));
                            }

                            foreach (var model in shMemberMobels)
                            {
                                memberShipNames.Add(model["MemberName"].ToString());
                            }

                            string memberNames = string.Join("、", memberShipNames);
                            bool canPreview = Convert.ToBoolean(js["CanPreview"].ToString());
                            bool canDownload = Convert.ToBoolean(js["CanDownload"].ToString());
                            bool canPrint = Convert.ToBoolean(js["CanPrint"] == null ? "false" : js["CanPrint"].ToString());
                            bool canEdit = Convert.ToBoolean(js["CanEdit"] == null ? "false" : js["CanEdit"].ToString());
                            logTypeContent = SR.GetString("Log_ShaeTo") + memberNames + "," + SR.GetString("Log_PermissionAre");

                            if (canPreview)
                            {
                                logTypeContent += SR.GetString("Previewing");
                            }
                            if (canPrint)
                            {
                                logTypeContent += SR.GetString("Printwing");
                            }

                            if (canEdit)
                            {
                                logTypeContent += SR.GetString("Editwing");
                            }

                            if (canDownload)
                            {
                                logTypeContent += SR.GetString("Downloading");
                            }

                            // The validity clause follows the permission labels directly, with no
                            // comma added here.
                            logTypeContent += SR.GetString("Log_TheEffectiveTime") + js["ShareBeginTime"].ToString() + SR.GetString("search_FileTo") + js["ShareEndTime"].ToString();
                            break;

                        // 加密文件更改有效时间
                        case "424":
                            //解密清除有效时间
                        case "425":

                        //更改有效时间
                        case "322":
                            // Convert.ToInt32 receives null for a missing OperateType and returns
                            // 0, so only an explicit 374 picks the Log_EncryptTheEffectiveTime
                            // wording. ExpiredTime is required in both branches.
                            if (Convert.ToInt32(js["OperateType"]) == 374)
                            {
                                logTypeContent = SR.GetString("Log_EncryptTheEffectiveTime") + js["ExpiredTime"].ToString();
                            }
                            else
                            {
                                logTypeContent = SR.GetString("Log_TheEffectiveTime") + js["ExpiredTime"].ToString();
                            }
                            break;
                        // 修改文档评论// 修改文件夹评论
                        case "315":
                        case "330":
                        case "420":
                        case "421":
                            logTypeContent = SR.GetString("Log_Content") + js["CommentContent"].ToString();
                            break;

                        // 手机APP登录
                        case "314":
                        case "336":
                        case "340":
                            logTypeContent = string.Empty;
                            break;

                        // 文档版本回滚
                        case "377":
                            // When IsRollBack is false, the break leaves logTypeContent empty, so
                            // the entry's content is cleared.
                            if (!Convert.ToBoolean(js["IsRollBack"].ToString()))
                            {
                                break;
                            }
                            else
                            {
                                logTypeContent = SR.GetString("Log_RollbackVersion") + js["OldVerNumStr"].ToString() + SR.GetString("Log_ForTheNewVersion") + js["NewVerNumStr"].ToString();
                                break;
                            }
                        
                        // 添加文件提醒
                        case "349":
                            logTypeContent = SR.GetString("AddFileReMinder");
                            break;

                        // 修改文件提醒
                        case "350":
                            logTypeContent = SR.GetString("ModifyFileReMinder");
                            break;

                        // 删除文件提醒
                        case "351":
                            logTypeContent = SR.GetString("DeleteFileReMinder");
                            break;

                        // 新建文件夹
                        case "401":
                            logTypeContent = string.Empty;
                            break;

                        //// 移动文件夹
                        case "404":
                            string folderMoveType = Convert.ToString(js["type"].ToString());
                            if (folderMoveType == "from")
                            {
                                logTypeContent = log.OptSourceName + SR.GetString("From") + log.OptSourceParentName + SR.GetString("Move");
                            }

                            if (folderMoveType == "to")
                            {
                                logTypeContent = log.OptSourceName + SR.GetString("MoveTo") + log.OptSourceParentName;
                            }

                            break;

                        // 下载客户端
                        case "327":
                            // Client downloads copy OptContent unchanged, the only case in this
                            // switch whose stored text becomes the summary.
                            logTypeContent = log.OptContent;
                            break;

                        // Unlisted codes such as 317, 313 or 602 end up with an empty summary, the
                        // same result the listed no-detail cases produce.
                        default:
                            logTypeContent = string.Empty;
                            break;
                    }

                    log.OptContent = logTypeContent;
                }
                catch (Exception ex)
                {
                }
            }

            return operationList;
        }


        /// <summary>
        /// Converts entries held as string-keyed dictionaries and writes each summary back under
        /// OptContent. Indexing a missing key throws KeyNotFoundException, which the per-entry
        /// catch turns into leaving that entry as it was, while ?. only covers keys present with a
        /// null value. This overload loads no level list and asks GetSecurityLevel for each level
        /// name instead. Several codes show the entry's IP or user name rather than payload fields.
        /// </summary>
        public static List<Dictionary<string, object>> ConvertLogOperationList(Dictionary<string, string> valuePairs, string lang, List<Dictionary<string, object>> operationList)
        {
            var selectDocVerPermCategoryList = new List<MelvoZa.PermCtrl.DocPerm.PermCategory>();
            var selectFolderPermCategoryList = new List<MelvoZa.PermCtrl.DocPerm.PermCategory>();
            var selectPermCategoryList = new List<MelvoZa.PermCtrl.DocPerm.PermCategory>();
            WebsiteUtility.Instance.DocumentManagement.GetPermCategoryList(
                WebsiteUtility.CurrentUserToken,
                (int)EntryType.Category,
                lang,
                out selectDocVerPermCategoryList);
            WebsiteUtility.Instance.DocumentManagement.GetPermCategoryList(
                WebsiteUtility.CurrentUserToken,
                (int)EntryType.User,
                lang,
                out selectFolderPermCategoryList);
            selectPermCategoryList.AddRange(selectDocVerPermCategoryList);
            selectPermCategoryList.AddRange(selectFolderPermCategoryList);
            foreach (var log in operationList)
            {
                try
                {
                    JObject js = new JObject();

                    // A missing OptContent key throws here, before any normalizing. A key holding
                    // null is replaced by an empty string, which stays even if later steps throw.
                    if (log["OptContent"] == null)
                    {
                        log["OptContent"] = string.Empty;
                    }

                    if (log["OptContent"].ToString().IndexOf('[') == 0)
                    {
                        js = (JObject)JsonConvert.DeserializeObject(log["OptContent"].ToString().TrimStart('[').TrimEnd(']'));
                    }
                    else if (log["OptContent"].ToString().IndexOf('{') == 0)
                    {
                        js = (JObject)JsonConvert.DeserializeObject(log["OptContent"].ToString());
                    }

                    string logType = string.Empty;
                    logType = log["OptType"].ToString();
                    string logTypeZHName = string.Empty;
                    try
                    {
                        logTypeZHName = valuePairs[log["OptType"].ToString()];
                    }
                    catch (Exception ex)
                    {
                        logTypeZHName = string.Empty;
                    }

                    string logTypeContent = string.Empty;
                    switch (logType)
                    {

                        // 11、保存文档
                        case "303":
                            // These codes use the entry's IP as the summary. The IP key must exist
                            // with a non-null value, because ToString is called on it before the
                            // comparison; otherwise the entry is left unchanged.
                            logTypeContent = log["IP"].ToString() == null ? string.Empty : log["IP"].ToString();
                            break;

                        // 12、保存文档编号
                        case "338":
                            logTypeContent = log["IP"].ToString() == null ? string.Empty : log["IP"].ToString();
                            break;

                        // 13、删除文档
                        // 14、删除文档的某个版本
                        // 15、彻底删除文件
                        // 16、文档点击引用
                        case "316":
                        case "402":
                        case "409":
                            logTypeContent = log["IP"].ToString() == null ? string.Empty : log["IP"].ToString();
                            break;

                        // 使用模板创建了新文件//使用Office类型创建了新文件
                        case "304":
                        case "403":
                            // Null-conditional access turns a null field value into empty text in
                            // the concatenation, but the keys themselves must exist in the
                            // dictionary.
                            logTypeContent = "从" + log["OptDestName"]?.ToString() + "复制到" + log["OptSourceParentName"]?.ToString();
                            break;

                        // 移动文件
                        case "305":
                            // There is no type check here, so a payload without type throws and
                            // the entry stays as it was.
                            string type = Convert.ToString(js["type"].ToString());
                            if (type == "from")
                            {
                                logTypeContent = log["OptSourceName"]?.ToString() + SR.GetString("From") + log["OptSourceParentName"]?.ToString() + SR.GetString("Move");
                            }

                            if (type == "to")
                            {
                                logTypeContent = log["OptSourceName"]?.ToString() + SR.GetString("MoveTo") + log["OptSourceParentName"]?.ToString();
                            }

                            break;

                        // 阅读文档
                        case "306":
                            logTypeContent += SR.GetString("Reading");
                            break;

                        // 请求修订、批准、取消修订
                        case "308":
                        case "309":
                            // The parsed doubles only pick the wording, and the output reuses the
                            // original token text. String values 1.0 and 2.0 therefore print as
                            // 1.0升至2.0 instead of the re-rendered numbers the ILogOperation
                            // overloads produce. Both keys are required.
                            if (!double.TryParse(js["OldVerNumStr"].ToString(), out double oldVerNumStr))
                            {
                                oldVerNumStr = 0;
                            }

                            if (!double.TryParse(js["NewVerNumStr"].ToString(), out double newVerNumStr))
                            {
                                newVerNumStr = 0;
                            }

                            if (oldVerNumStr < newVerNumStr)
                            {
                                logTypeContent = js["OldVerNumStr"].ToString() + "升至" + js["NewVerNumStr"].ToString();
                            }
                            else
                            {
                                logTypeContent = js["NewVerNumStr"].ToString() + "覆盖版本" + js["OldVerNumStr"].ToString();
                            }

                            break;

                        // 设置文档权限// 设置文件夹权限
                        case "311":
                        case "407":
                            int permOptType = Convert.ToInt32(js["PermOptType"].ToString());
                            MelvoZa.PermCtrl.DocPerm.PermCategory permCategory = new MelvoZa.PermCtrl.DocPerm.PermCategory();
                            int cateId = Convert.ToInt32(js["PermEntry"]["PermCateId"].ToString());
                            foreach (MelvoZa.PermCtrl.DocPerm.PermCategory item in selectPermCategoryList)
                            {
                                if (item.CateId == cateId)
                                {
                                    permCategory = item;
                                    break;
                                }
                            }

                            string memberName = js["PermEntry"]["MemberName"].ToString();
                            DateTime startTime = Convert.ToDateTime(js["PermEntry"]["StartTime"].ToString());
                            DateTime expiredTime = Convert.ToDateTime(js["PermEntry"]["ExpiredTime"].ToString());
                            logTypeContent = GetPermAction(permOptType) + SR.GetString("member") + memberName + ",";
                            logTypeContent += "设置权限：" + permCategory.Name + ",";
                            if (startTime != expiredTime)
                            {
                                logTypeContent += "有效时间为：" + startTime.ToString() + "到" + expiredTime.ToString();
                            }
                            else
                            {
                                logTypeContent = logTypeContent.TrimEnd(',');
                            }

                            break;

                        // 09、保存文档属性、24、保存文档编号信息// 49、保存文件夹属性
                        case "405":
                        case "307":
                        case "339":
                            bool IsRename = Convert.ToBoolean(js["IsRename"].ToString());
                            bool IsUpdateRemark = Convert.ToBoolean(js["IsUpdateRemark"].ToString());
                            bool IsUpdateCode = Convert.ToBoolean(js["IsUpdateCode"].ToString());
                            bool IsUpdateSecurityLevelId = Convert.ToBoolean(js["IsUpdateSecurityLevelId"].ToString());

                            var logTypes = new List<string>();

                            var objName = logType == "405" ? "文件夹名由" : "文件名由";
                            if (IsRename)
                            {
                                logTypeContent = objName + (js["OldName"].ToString() == "" ? "\"\"" : js["OldName"].ToString()) + "变更为" + js["ObjectName"].ToString();
                                logTypes.Add(logTypeContent);
                            }
                            if (IsUpdateRemark)
                            {
                                logTypeContent = "备注由" + (js["OldRemark"].ToString() == "" ? "\"\"" : js["OldRemark"].ToString()) + "变更为" + js["Remark"].ToString();
                                logTypes.Add(logTypeContent);
                            }
                            if (IsUpdateCode)
                            {
                                logTypeContent = "编号由" + (js["OldCode"].ToString() == "" ? "\"\"" : js["OldCode"].ToString()) + "变更为" + js["FileCode"].ToString();
                                logTypes.Add(logTypeContent);
                            }
                            if (IsUpdateSecurityLevelId)
                            {
                                string oldSecLevelText = string.Empty;
                                string newSecLevelText = string.Empty;
                                // Each level name comes from its own GetSecurityLevel call, filled
                                // through an out parameter. Both OldSecurityLevelId and
                                // SecurityLevelId must be present and numeric, or the entry is
                                // left unchanged.
                                WebsiteUtility.Instance.DocumentManagement.GetSecurityLevel(Convert.ToInt32(js["OldSecurityLevelId"].ToString()), out oldSecLevelText);
                                WebsiteUtility.Instance.DocumentManagement.GetSecurityLevel(Convert.ToInt32(js["SecurityLevelId"].ToString()), out newSecLevelText);
                                logTypeContent = "密级由" + (oldSecLevelText==null?"\"\"": oldSecLevelText) + "变更为" + newSecLevelText;
                                logTypes.Add(logTypeContent);
                            }
                            // With no change flag set, the join yields an empty summary.
                            logTypeContent = string.Join(',', logTypes);
                           
                            break;

                        // 共享文档// 共享文件夹
                        case "342":
                        case "419":
                            List<string> memberShipNames = new List<string>();
                            List<JObject> shMemberMobels = new List<JObject>();
                            // An absent ShareMembers empties the summary. The text split and
                            // per-piece parsing match the ILogOperation overloads.
                            if (js["ShareMembers"] == null)
                            {
                                logTypeContent = string.Empty;
                                break;
                            }
                            else if (js["ShareMembers"].ToString().IndexOf('[') == 0)
                            {
                                string[] members = js["ShareMembers"].ToString().TrimStart('{').TrimEnd('}').TrimStart('[').TrimEnd(']').Split("},");
                                for (int i = 0; i < members.Length; i++)
                                {
                                    JObject m = new JObject();
                                    if (members.Length == i + 1)
                                    {
                                        m = (JObject)JsonConvert.DeserializeObject(members[i]);
                                    }
                                    else
                                    {
                                        m = (JObject)JsonConvert.DeserializeObject(members[i] + "}");
                                    }

                                    shMemberMobels.Add(m);
                                }
                            }
                            else if (js["ShareMembers"].ToString().IndexOf('{') == 0)
                            {
                                shMemberMobels.Add((JObject)JsonConvert.DeserializeObject(log["OptContent"].ToString()));
                            }

                            foreach (var model in shMemberMobels)
                            {
                                memberShipNames.Add(model["MemberName"].ToString());
                            }

                            string memberNames = string.Join("、", memberShipNames);
                            bool canPreview = Convert.ToBoolean(js["CanPreview"].ToString());
                            bool canDownload = Convert.ToBoolean(js["CanDownload"].ToString());
                            // This overload reads only the preview and download flags, so CanPrint
                            // and CanEdit do not affect the text. The validity clause follows the
                            // labels with no comma between.
                            logTypeContent = "共享给：" + memberNames + ",权限为：";

                            if (canPreview)
                            {
                                logTypeContent += SR.GetString("Previewing");
                            }

                            if (canDownload)
                            {
                                logTypeContent += SR.GetString("Downloading");
                            }

                            logTypeContent += "有效时间为：" + js["ShareBeginTime"].ToString() + "到" + js["ShareEndTime"].ToString();
                            break;

                            // 加密文件更改有效时间
                        case "424":

                        //解密清除有效时间
                        case "425":

                        //更改有效时间
                        case "322":
                            // ExpiredTime is read without a check, so a payload without it, or
                            // content that is not JSON, leaves the entry unchanged.
                            logTypeContent = "有效时间为：" + js["ExpiredTime"].ToString();
                            break;

                        // 修改文档评论// 修改文件夹评论
                        case "315":
                        case "330":
                        case "420":
                        case "421":
                            logTypeContent = "内容：" + js["CommentContent"].ToString();
                            break;

                        // 手机APP登录
                        case "314":
                        case "336":
                        case "340":
                            // Login codes show the IP after the OperatorIPIs value. A null IP
                            // value prints as empty, but the IP key must exist.
                            logTypeContent = SR.GetString("OperatorIPIs") + (log["IP"]?.ToString() ?? string.Empty);
                            break;

                        // 文档版本回滚
                        case "377":
                            // IsRollBack must be present. When it is false, the break leaves the
                            // summary empty.
                            if (!Convert.ToBoolean(js["IsRollBack"].ToString()))
                            {
                                break;
                            }
                            else
                            {
                                logTypeContent = "回滚版本" + js["OldVerNumStr"].ToString() + "为新版本" + js["NewVerNumStr"].ToString();
                                break;
                            }
                            
                            // 添加文件提醒
                        case "349":
                            // logTypeContent is still empty at this point, so += behaves as plain
                            // assignment for all three reminder codes.
                            logTypeContent += SR.GetString("AddFileReMinder");
                            break;

                        // 修改文件提醒
                        case "350":
                            logTypeContent += SR.GetString("ModifyFileReMinder");
                            break;

                        // 删除文件提醒
                        case "351":
                            logTypeContent += SR.GetString("DeleteFileReMinder");
                            break;

                        // 新建文件夹
                        case "401":
                            // New folders are summarised with the entry's UserRealName followed by
                            // the AddNewFolder value, reading no payload field, so this case works
                            // even when OptContent is not JSON.
                            logTypeContent = log["UserRealName"]?.ToString() + SR.GetString("AddNewFolder");
                            break;

                        //// 移动文件夹
                        case "404":
                            // A folder move needs a type key, and only from or to produce text;
                            // any other value leaves the summary empty.
                            string folderMoveType = Convert.ToString(js["type"].ToString());
                            if (folderMoveType == "from")
                            {
                                logTypeContent = log["OptSourceName"]?.ToString() + SR.GetString("From") + log["OptSourceParentName"]?.ToString() + SR.GetString("Move");
                            }

                            if (folderMoveType == "to")
                            {
                                logTypeContent = log["OptSourceName"]?.ToString() + SR.GetString("MoveTo") + log["OptSourceParentName"]?.ToString();
                            }

                            break;

                        // 下载客户端
                        case "327":
                            // Client downloads keep OptContent's own text as the summary.
                            logTypeContent = log["OptContent"]?.ToString();
                            break;

                        // Unlisted codes, including 301 and the version-number codes, become an
                        // empty summary.
                        default:
                            logTypeContent = string.Empty;
                            break;
                    }

                    log["OptContent"] = logTypeContent;
                }
                catch (Exception ex)
                {
                }
            }

            return operationList;
        }

        /// <summary>
        /// Maps a permission operation code to its action text: 1 gives the SR.GetString value for
        /// delete, 2 for add and 3 for modify. The dictionary is rebuilt on every call. Any other
        /// code makes the indexer throw KeyNotFoundException, and for the callers in this class
        /// that exception leaves the whole log entry unconverted.
        /// </summary>
        public static string GetPermAction(int permOptType)
        {
            Dictionary<int, string> PermOptTypeAction = new Dictionary<int, string>
            {
                { 1, SR.GetString("delete") },
                { 2, SR.GetString("add") },
                { 3, SR.GetString("modify") }
            };
            return PermOptTypeAction[permOptType];
        }
    }
}
