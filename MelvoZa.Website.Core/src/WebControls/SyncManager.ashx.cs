/*
 * Handles posted requests for client sync strategies: listing them with readable folder paths and
 * member names, saving (add or update) and deleting them, and looking up a member name or whether
 * a folder has a custom operation URL or an enabled security strategy. The protected handlers fill
 * in the result dictionary they are given instead of returning a value, and most of them read
 * their inputs from Context.Request.Form. SaveSync stores a strategy's settings as XML built by
 * GenSyncXml, and LoadSyncByCondition parses that same XML shape back into flags and an
 * hours/minutes interval, so the element names in both places must stay in step.
 */
using MelvoZa.Document;
using MelvoZa.SyncEntry;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Text;
using System.Xml;
using Newtonsoft.Json;
using System.Security;
using static ICSharpCode.SharpZipLib.Zip.FastZip;
using System.Linq;
using MelvoZa.Security;
using System.Net.Http;

namespace MelvoZa.Website.WebControls
{
    public class SyncManager : RichClientControl
    {

        #region 加密方式

        protected void IsIsoOrSecurity(Dictionary<string, object> result)
        {
            int foldid = -1;
            // A missing or non-numeric folderid leaves foldid at 0, not -1, because int.TryParse
            // sets its out value to 0 when it fails.
            int.TryParse(Context.Request.Form["folderid"], out foldid);
            string uril = "";
            bool newWindow = false;

            // The folder's custom operation URL comes back through uril. Only whether that URL is
            // non-empty is reported, as isResult.
            WebsiteUtility.Instance.DocumentManagement.GetCustomOperationUrl(WebsiteUtility.CurrentUserToken, foldid, 1, out uril, out newWindow, 0);
            bool OrSecurity = false;
            if (uril != "")
            {
                OrSecurity = true;
            }
            result["isResult"] = OrSecurity;
        }

        /// <summary>
        /// Returns 621 when the configured content safety engine has no enabled strategy for the
        /// folder, otherwise 0. Engines other than MelvoZa, DES and QY always give 0.
        /// </summary>
        public int isSecEnabled(string token, int folderId)
        {
            MelvoZa.InstanceConfigInfo configEntity;
            WebsiteUtility.Instance.SystemManagement.GetInstanceConfig(out configEntity);
            // MelvoZa and DES share the standard folder security strategy. QY uses its own strategy
            // type below.
            if (configEntity.ContentSafeEngine == "MelvoZa" || configEntity.ContentSafeEngine == "DES")
            {
                MelvoZa.Security.FolderSecurityStrategy strategy = null;
                WebsiteUtility.Instance.SecurityManagement.GetFolderSecurityStrategy(token, folderId, out strategy);
                if (strategy == null || !strategy.Enabled)
                {
                    return 621;
                }
            }
            else if (configEntity.ContentSafeEngine == "QY")
            {
                MelvoZa.Security.FolderQySecurityStrategy strategy = null;
                WebsiteUtility.Instance.SecurityManagement.GetFolderQyStrategy(token, folderId, out strategy);
                if (strategy == null || !strategy.Enabled)
                {
                    return 621;
                }
            }

            return 0;
        }

        #endregion

        #region 获取名称

        protected void GetMemberName(Dictionary<string, object> result)
        {
            int memberType = 0;
            int memberId = 0;

            // Missing or non-numeric fields give 0 for both id and type. The handler always
            // reports result 0, whatever name the lookup returns.
            int.TryParse(Context.Request.Form["memberId"], out memberId);
            int.TryParse(Context.Request.Form["memberType"], out memberType);
            string name = WebsiteUtility.Instance.OrgnizationManagement.GetMemberName(memberType, memberId, false);
            result["name"] = name;
            result["result"] = 0;
        }
        #endregion




        #region 数据库操作


        #region 删除


        /// <summary>
        /// 删除同步策略
        /// </summary>
        /// <param name="result"></param>
        protected void DeleteSync(Dictionary<string, object> result)
        {
            int Id = 0;
            int.TryParse(Context.Request.Form["Id"], out Id);
            // The return code of the delete call is passed back unchanged as result.
            int test = WebsiteUtility.Instance.ClientSyncManagement.DeleteClientSyncStrategy(WebsiteUtility.CurrentUserToken, Id);
            result["result"] = test;
        }
        #endregion

        #region 取得

        protected void LoadSyncByCondition(Dictionary<string, object> result)
        {
            List<Dictionary<string, object>> listClientSyncStrategy = new List<Dictionary<string, object>>();
            List<IEDoc2ClientSyncStrategy> tempSyncList = null;
#pragma warning disable CS0618 // 类型或成员已过时
            // With a null list, the response has SynCnt 0 and an empty Sync list.
            WebsiteUtility.Instance.ClientSyncManagement.GetAllSyncServerStrategy(WebsiteUtility.CurrentUserToken, out tempSyncList);
#pragma warning restore CS0618 // 类型或成员已过时
            if (tempSyncList != null)
            {
                foreach (IEDoc2ClientSyncStrategy syc in tempSyncList)
                {
                    Dictionary<string, object> tempSyc = new Dictionary<string, object>();
                    //Id 
                    tempSyc["Id"] = syc.Id;
                    //名称
                    tempSyc["Name"] = syc.Name;
                    //服务器ID
                    tempSyc["ServerFolderId"] = syc.ServerFolderId;
                    // The same folder id is exposed under two keys, ServerFolderId and folderId.
                    tempSyc["folderId"] = syc.ServerFolderId;
                    IEDoc2Folder Folder = null;
                    WebsiteUtility.Instance.DocumentManagement.GetFolderById(syc.ServerFolderId, out Folder);
                    // If the folder cannot be found, ServerPathName is sent as an empty string.
                    if (Folder != null)
                    {
                        //服务器地址名
                        string _path = "";
                        // The folder's relative path goes through Processingpath, which swaps a
                        // known root segment for its display name.
                        WebsiteUtility.Instance.EDoc2FolderManagement.GetRelativePath(Folder.FolderPath, out _path);
                        tempSyc["ServerPathName"] = Processingpath(_path);

                    }
                    else
                    {
                        tempSyc["ServerPathName"] = "";
                    }
                    tempSyc["shareMember"] = syc.IncludeMems;
                    tempSyc["ClientPath"] = syc.ClientPath;
                    // IncludeMems is read as "id,type" entries joined by ';'. For example,
                    // "12,1;7,2" becomes "name:12:1;name:7:2;" in shareNameMember. Each entry must
                    // contain a comma, because members[1] is read.
                    string[] musers = syc.IncludeMems.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                    StringBuilder sb = new StringBuilder();
                    for (int i = 0; i < musers.Length; i++)
                    {
                        string member = musers[i];
                        string[] members = member.Split(',');

                        int memberId = -1;
                        int memberType = -1;
                        int.TryParse(members[1], out memberType);
                        int.TryParse(members[0], out memberId);
                        string name = WebsiteUtility.Instance.OrgnizationManagement.GetMemberName(memberType, memberId, false);
                        sb.Append(name + ":" + memberId + ":" + memberType);
                        sb.Append(";");
                    }
                    tempSyc["shareNameMember"] = sb.ToString();
                    XmlDocument doc = new XmlDocument();
                    try
                    {
                        // If the stored config is not valid XML, a FormatException with the
                        // message "result.Config" is thrown, and the whole listing stops.
                        doc.LoadXml(syc.Config);
                    }
                    catch (Exception)
                    {
                        throw new FormatException("result.Config");
                    }
                    XmlNode rootnode = doc.DocumentElement;
                    XmlNode ConfigNode = rootnode.SelectSingleNode("config");
                    XmlNode personalRoot = ConfigNode.SelectSingleNode("personalRoot");
                    XmlNode serverConfig = ConfigNode.SelectSingleNode("serverConfig");
                    XmlNode clientConfig = ConfigNode.SelectSingleNode("clientConfig");
                    // A flag is true only when its section exists and the element text parses to
                    // the integer 1. A missing clientConfig or serverConfig makes its flags false.
                    bool CTS = (clientConfig != null && Convert.ToInt32(clientConfig.SelectSingleNode("enable").InnerText) == 1);
                    bool STC = (serverConfig != null && Convert.ToInt32(serverConfig.SelectSingleNode("enable").InnerText) == 1);
                    bool CTSFileDelete = (clientConfig != null && Convert.ToInt32(clientConfig.SelectSingleNode("serverFileDelete").InnerText) == 1);
                    bool STCFileDelete = (serverConfig != null && Convert.ToInt32(serverConfig.SelectSingleNode("clientFileDelete").InnerText) == 1);
                    tempSyc["CTS"] = CTS;
                    tempSyc["STC"] = STC;
                    tempSyc["CTSFileDelete"] = CTSFileDelete;
                    tempSyc["STCFileDelete"] = STCFileDelete;
                    // The interval is expected as "hh:mm". Empty parts are dropped, so ":30" and
                    // "" yield fewer than two parts and fall to the 0/0 branch.
                    string[] interval = serverConfig.SelectSingleNode("interval").InnerText.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                    if (interval.Length == 2)
                    {
                        // TimeSpan normalises overflow. For "25:90", the span is 1 day 2:30, so
                        // Hours is 2 and Minute is 30, and the whole day is dropped.
                        TimeSpan ts = new TimeSpan(Convert.ToInt32(interval[0]), Convert.ToInt32(interval[1]), 0);
                        tempSyc["Hours"] = ts.Hours;
                        tempSyc["Minute"] = ts.Minutes;
                    }
                    else
                    {
                        tempSyc["Hours"] = 0;
                        tempSyc["Minute"] = 0;
                    }
                    listClientSyncStrategy.Add(tempSyc);
                }
            }
            // SynCnt always equals the number of entries in Sync.
            result["SynCnt"] = listClientSyncStrategy.Count;
            result["Sync"] = listClientSyncStrategy;
        }

        private string Processingpath(string path)
        {
            // Only the first backslash-separated segment decides which display name is used.
            string[] patharray = path.Split('\\');
            if (patharray[0] == "PublicRoot")
            {
                // For example, "PublicRoot\Docs" becomes the company name followed by "\Docs".
                // Replace changes every occurrence of that text in the path, not only the leading
                // one.
                path = path.Replace(patharray[0], WebsiteUtility.GetCompanyName());

            }
            else if (patharray[0] == "PersonalRoot")
            {
                path = path.Replace(patharray[0], WebsiteUtility.GetPersonalSpaceName());

            }
            // Paths under any other root are returned unchanged.
            return path;
        }

        #endregion

        #region 保存

        protected void SaveSync(Dictionary<string, object> result)
        {
            //标识 0为add 非0为edit
            try
            {
                // isAdd "0" adds a new strategy. Any other value, including a missing one, updates
                // the strategy whose id is Id2.
                string isAdd = Context.Request.Form["isAdd"];
                //同步名
                string Name = Context.Request.Form["Name"];
                string Id = Context.Request.Form["Id"];

                int Id2 = 0;
                // A missing or non-numeric Id gives Id2 0, which is the id an update would then
                // use.
                int.TryParse(Id, out Id2);

                int SystemFolderID = -1;
                int.TryParse(Context.Request.Form["ServerFolderId"].ToString().Trim(), out SystemFolderID);

                //分享者
                string shareMember = Context.Request.Form["shareMember"];
                //STC后是否删除客户端文件
                string STCFileDelete = Context.Request.Form["STCFileDelete"];
                //CTS后是否删除客户端文件
                string CTSFileDelete = Context.Request.Form["CTSFileDelete"];
                //是否开起CTS同步
                string CTS = Context.Request.Form["CTS"];
                //是否开起STC同步
                string STC = Context.Request.Form["STC"];
                //STC是时间间隔
                string Hours = Context.Request.Form["Hours"];
                string Minute = Context.Request.Form["Minute"];
                bool STCFileDeleteb = false;
                bool CTSFileDeleteb = false;
                bool CTSb = false;
                bool STCb = false;
                // bool.TryParse accepts only "true" or "false", ignoring case and surrounding
                // whitespace. Values such as "1", "on" or a missing field all give false.
                bool.TryParse(STCFileDelete, out STCFileDeleteb);
                bool.TryParse(CTSFileDelete, out CTSFileDeleteb);
                bool.TryParse(CTS, out CTSb);
                bool.TryParse(STC, out STCb);
                // The delete flags become "0" or "1" strings because GenSyncXml takes them as
                // strings and converts them with Convert.ToInt32.
                int STCFileDeletes = 0;
                int CTSFileDeletes = 0;
                if (STCFileDeleteb)
                {
                    STCFileDeletes = 1;
                }

                if (CTSFileDeleteb)
                {
                    CTSFileDeletes = 1;
                }
                // Hours and minutes are joined into the "hh:mm" form that LoadSyncByCondition
                // splits again on ':'.
                // A non-numeric part is stored as 0; numeric parts are kept as sent.
                if (!string.IsNullOrEmpty(Hours) && !int.TryParse(Hours, out _)) Hours = "0";
                if (!string.IsNullOrEmpty(Minute) && !int.TryParse(Minute, out _)) Minute = "0";
                // An empty Hours or Minute stays empty. For example, Hours "" and Minute "30"
                // store ":30", which LoadSyncByCondition reads back as 0 hours and 0 minutes. No
                // icon data, no undo list and personalRoot 0 are written.
                string config = GenSyncXml(CTSb, CTSFileDeletes.ToString(), STCb, STCFileDeletes.ToString(), Hours + ":" + Minute, "", "", null, 0);
                //新增 需要返回eid
                IEDoc2ClientSyncStrategy clientsyncstrategy = null;
                // The initial 1 is always replaced by the return code of the add or update call.
                int test = 1;
                if (isAdd == "0")
                {
#pragma warning disable CS0618 // 类型或成员已过时
                    test = WebsiteUtility.Instance.ClientSyncManagement.AddClientSyncStrategy(WebsiteUtility.CurrentUserToken, Name, 0, shareMember, "", SystemFolderID, "", "", 0, 0, false, "", "", config, out clientsyncstrategy);
#pragma warning restore CS0618 // 类型或成员已过时
                }
                else
                {
#pragma warning disable CS0618 // 类型或成员已过时
                    test = WebsiteUtility.Instance.ClientSyncManagement.UpdateClientSyncStrategy(WebsiteUtility.CurrentUserToken, Id2, 0, Name, shareMember, "", SystemFolderID, "", "", 0, 0, false, "", "", config, out clientsyncstrategy);
#pragma warning restore CS0618 // 类型或成员已过时
                }
                result["result"] = test;
            }
            catch (Exception ex)
            {
                // On any exception, the message is logged at Info level and result gets no
                // "result" key.
                writeLog(ex.Message.ToString());
            }

        }
        #endregion
        public void writeLog(string text)
        {
            // The text goes to the shared log at Info level, with null as the second argument.
            MelvoZa.Package.Log.LogManager.Info(text, null);
        }
        #endregion



        /// <summary>
        /// 生成客户端的配置信息 
        /// </summary>
        /// <param name="cts">client-to-server 开关</param>
        /// <param name="ctsFileDelete">同步cts时，把该参数传递给客户端，由客户端删掉本地的已删文件元数据</param>
        /// <param name="stc">server-to-client 开关</param>
        /// <param name="stcFileDelete">同步stc时，把该参数传递给客户端，由客户端删掉本地的已删文件元数据</param>
        /// <param name="interval">间隔时间,stc周期，以hh:mm形式,例如 01:00，这个是严格按照hh:mm的格式</param>
        /// <param name="iconKey">修改图标的注册表键值串，多key用逗号分开</param>
        /// <param name="iconPath">修改图标的大图标数据存放路径</param>
        /// <returns></returns>
        public static string GenSyncXml(bool cts, string ctsFileDelete, bool stc, string stcFileDelete, string interval, string iconKey, string iconPath, List<string> undoList, int personalRoot = 0)
        {
            // The XML is built by string concatenation. Numeric fields pass through
            // Convert.ToInt32, and text fields pass through SecurityElement.Escape, which replaces
            // <, >, &, " and ' with entities.
            string result = "<xml>\r\n";
            result += "<config>\r\n";
            result += "<personalRoot>" + Convert.ToInt32(personalRoot).ToString() + "</personalRoot>\r\n";
            result += "<clientConfig>\r\n";
            result += "<enable>" + Convert.ToInt32(cts).ToString() + "</enable>\r\n";
            // Convert.ToInt32 on a string gives 0 for null and throws FormatException for
            // non-numeric text. SaveSync only ever passes "0" or "1".
            result += "<serverFileDelete>" + Convert.ToInt32(ctsFileDelete).ToString() + "</serverFileDelete>\r\n";
            result += "</clientConfig>\r\n";
            result += "<serverConfig>\r\n";
            result += "<enable>" + Convert.ToInt32(stc).ToString() + "</enable>\r\n";
            // The interval is stored as given, after escaping. Its hh:mm form is not checked here.
            result += "<interval>" + SecurityElement.Escape(interval) + "</interval>\r\n";
            result += "<clientFileDelete>" + Convert.ToInt32(stcFileDelete).ToString() + "</clientFileDelete>\r\n";
            result += "</serverConfig>\r\n";

            // SecurityElement.Escape returns null for null input, and concatenating null adds
            // nothing, so the element is left empty.
            result += "<iconPath>" + SecurityElement.Escape(iconPath) + "</iconPath>\r\n";
            result += "<iconKey>" + SecurityElement.Escape(iconKey) + "</iconKey>\r\n";

            StringBuilder undos = new StringBuilder();
            // A null or empty undoList still writes an empty undoList element.
            if (undoList != null)
            {
                foreach (string str in undoList)
                {
                    undos.Append("<undoPath>" + SecurityElement.Escape(str) + "</undoPath>\r\n");
                }
            }
            result += "<undoList>" + undos.ToString() + "</undoList>\r\n";

            result += "</config>\r\n";
            result += "</xml>";
            return result;
        }
    }
}
