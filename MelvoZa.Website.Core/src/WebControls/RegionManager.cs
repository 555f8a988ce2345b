/*
 * Web handlers for managing regions: listing them with an optional reachability probe, reading the
 * current or a single region, deleting, rotating the master register code, and registering or
 * reconfiguring branch regions. Handlers read the posted form and fill the caller's result
 * dictionary, where "result" carries a status code. Region 1 is treated as the master: its
 * register code gates InitRegionServerInfo and SetBranchRegionUrlByRegionId, DeleteRegionById
 * refuses it, and SetBranchRegionUrlByRegionId rejects it as a target. Registration runs
 * CreateRegion then CreatePreviewUrl and reports the new id only when both succeed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.Security.Cryptography;
using MelvoZa.Package.Log;
using MelvoZa.Common.HttpRequest;
using MelvoZa.Region;
using MelvoZa.FDFS;

namespace MelvoZa.Website.WebControls
{
    public class RegionManager : RichClientControl
    {
        private void GetServersByRegionId(Dictionary<string, object> result)
        {
            // The value is read straight from the request form; int.Parse throws on non-numeric
            // text, and an empty or missing value leaves "servers" unset.
            string regionId = (string)Context.Request.Form["regionId"];
            if (!string.IsNullOrEmpty(regionId))
            {
                int _regionId = int.Parse(regionId);
                result["servers"] = GetAllStorageServers(_regionId);
            }
        }

        /// <summary>
        /// Flattens a region's storage servers into string dictionaries for the client. The
        /// password entry is always an empty string, so stored credentials are not returned, and
        /// ServerType is emitted as its numeric enum value.
        /// </summary>
        private List<Dictionary<string, string>> GetAllStorageServers(int regionId)
        {
            List<Dictionary<string, string>> serverList = new List<Dictionary<string, string>>();
            List<Storage.IEDoc2StorageServer> storageServers = null;
            // The returned status code is not checked; if storageServers comes back null the
            // foreach below throws.
            WebsiteUtility.Instance.StorageManagement.GetStorageServerList(WebsiteUtility.CurrentUserToken, regionId, out storageServers);
            foreach (var ss in storageServers)
            {
                Dictionary<string, string> server = new Dictionary<string, string>();
                server.Add("RegionId", ss.RegionId.ToString());
                server.Add("ServerAddress", ss.ServerAddress.ToString());
                server.Add("ServerId", ss.ServerId.ToString());
                server.Add("ServerName", ss.ServerName);
                server.Add("ServerPassword", string.Empty);
                server.Add("ServerPort", ss.ServerPort.ToString());
                server.Add("ServerType", ((int)ss.ServerType).ToString());
                server.Add("ServerUserName", ss.ServerUserName);
                serverList.Add(server);
            }
            return serverList;
        }

        public void GetAllRegions(Dictionary<string, object> result)
        {
            // When tryConnect is false the raw region list is returned; when true, each region is
            // reduced to an anonymous object carrying a status string.
            bool tryConnect = PageHelper.GetFormValue("tryConnect", false);
            List<IEDoc2Region> regions;
            int r = WebsiteUtility.Instance.RegionManagement.GetAllRegions(WebsiteUtility.CurrentUserToken, out regions);
            result["result"] = r;
            if (!tryConnect)
            {
                //不尝试连接
                result["regions"] = regions;
            }
            else
            {
                //尝试连接
                List<object> li = new List<object>();
                // If the lookup failed, the probe branch returns an empty list instead of regions.
                if (r == 0)
                {
                    foreach (var region in regions)
                    {
                        // The master region is reported as "normal" without a probe and is the
                        // only entry that includes TSAP; every other region is contacted.
                        if (region.RegionType == RegionTypes.Master)
                        {
                            li.Add(new { region.RegionId, region.RegionName, region.RegionServer, region.RegionType, region.RegisterCode, region.StoragePlatform, region.IntranetAddress, region.TSAP, status = "normal", region.PassiveRun });
                        }
                        else
                        {
                            // Each probe runs synchronously inside this request, so total time
                            // grows with the number of non-master regions.
                            bool isSuccess = TryConnectServer(region.RegionServer);
                            li.Add(new { region.RegionId, region.RegionName, region.RegionServer, region.RegionType, region.RegisterCode, region.StoragePlatform, region.IntranetAddress, status = isSuccess ? "normal" : "loss", region.PassiveRun });
                        }
                    }
                }
                result["regions"] = li;
            }
        }

        /// <summary>
        /// Returns true if a GET to the server's api/values path completes without an exception and
        /// false otherwise; the response body is ignored. A server string without a trailing slash
        /// gets one before api/values is appended.
        /// </summary>
        public bool TryConnectServer(string server)
        {
            string _s = server;
            if (!_s.EndsWith("/"))
            {
                _s = _s + "/";
            }
            // The query value is the current time down to the second, giving each probe a distinct
            // URL.
            server = _s + "api/values?r=" + DateTime.Now.ToString("yyyyMMddHHmmss");
            try
            {
                string html = "";
                // Any exception from the request, whatever its cause, lands in the catch and is
                // logged with the full probe URL.
                HttpWebResponseUtility.CreateGetHttpResponse(server, 3500, string.Empty, Encoding.UTF8, ref html, "");
                return true;
            }
            catch (Exception exception)
            {
                MelvoZa.Package.Log.LogManager.Error("TryConnectRegion", "TryConnectServer -> Server:" + server + "--" + exception.Message);
                return false;
            }
        }

        /// <summary>
        /// Generates a fresh 32-character code and stores it on region 1, whose code
        /// InitRegionServerInfo and SetBranchRegionUrlByRegionId compare against. The new code is
        /// returned only when UpdateRegion reports 0.
        /// </summary>
        public void UpdateRegisterCode(Dictionary<string, object> result)
        {
            int regionId = 1;
            string registerCode = this.CreateRandCode(32);
            IEDoc2Region region;
            // The lookup status is ignored; if region comes back null the assignment below throws.
            WebsiteUtility.Instance.RegionManagement.GetRegionById(regionId, out region);
            region.RegisterCode = registerCode;
            int r = WebsiteUtility.Instance.RegionManagement.UpdateRegion(WebsiteUtility.CurrentUserToken, region);
            if (r == 0)
            {
                result["registerCode"] = registerCode;
            }
            result["result"] = r;
        }

        public void DeleteRegionById(Dictionary<string, object> result)
        {
            int regionId = PageHelper.GetFormValue("regionId", 0);
            string userToken = WebsiteUtility.CurrentUserToken;
            // A regionId of 0, which is what a missing form value gives, is reported as success
            // without deleting anything.
            if (regionId == 0)
            {
                result["result"] = EDoc2ErrorCode.Sucess;
                return;
            }
            // Region 1 is refused, so the master region cannot be removed through this handler.
            if (regionId == 1)
            {
                result["result"] = EDoc2ErrorCode.Region_MasterRegionCannotDelete;
                return;
            }
            int r = WebsiteUtility.Instance.RegionManagement.DeleteRegion(userToken, regionId);
            result["result"] = r;
        }
		
        /// <summary>
        /// Builds a code by drawing codeLen symbols from a 42-symbol list with
        /// RandomNumberGenerator.GetInt32, whose upper bound is exclusive, so every index lands
        /// inside the array. The list omits characters such as 0, 1, o and l. A codeLen of 0 falls
        /// back to 16; a negative one skips the loop and returns an empty string.
        /// </summary>
        private string CreateRandCode(int codeLen)
        {
            string codeSerial = "2,3,4,5,6,7,a,c,d,e,f,h,i,j,k,m,n,p,r,s,t,A,C,D,E,F,G,H,J,K,M,N,P,Q,R,S,U,V,W,X,Y,Z";
            if (codeLen == 0)
            {
                codeLen = 16;
            }
            string[] arr = codeSerial.Split(',');
            string code = "";
            int randValue = -1;
            for (int i = 0; i < codeLen; i++)
            {
                randValue = RandomNumberGenerator.GetInt32(0, arr.Length);
                code += arr[randValue];
            }
            return code;
        }
		
        public void GetCurrentRegion(Dictionary<string, object> result)
        {
            // The incoming dictionary and the configured current region are logged as JSON before
            // the response is built.
            LogManager.Info("FTOStart:" + Newtonsoft.Json.JsonConvert.SerializeObject(result));
            LogManager.Info("FTOStart:" + Newtonsoft.Json.JsonConvert.SerializeObject(RegionConfig.CurrentRegion));
            // Only the listed fields are copied from RegionConfig.CurrentRegion; RegisterCode and
            // PassiveRun are not taken from it.
            IEDoc2Region Region = new IEDoc2Region
            {
                RegionId = RegionConfig.CurrentRegion.RegionId,
                RegionServer = RegionConfig.CurrentRegion.RegionServer,
                RegionType = RegionConfig.CurrentRegion.RegionType,
                RegionPort = RegionConfig.CurrentRegion.RegionPort,
                RegionName = RegionConfig.CurrentRegion.RegionName,
                IntranetAddress = RegionConfig.CurrentRegion.IntranetAddress,
                TSAP = RegionConfig.CurrentRegion.TSAP,
                StoragePlatform = RegionConfig.CurrentRegion.StoragePlatform
            };
            result["region"] = Region;
            LogManager.Info("FTOStart:" + Newtonsoft.Json.JsonConvert.SerializeObject(Region));
            // PrimaryUrl is filled only for a Branch region; any other type gets an empty string.
            result["PrimaryUrl"] = Region.RegionType == RegionTypes.Branch ? RegionConfig.PrimaryUrl : string.Empty;
        }

        public void GetRuleAndStorageByRegionId(Dictionary<string, object> result)
        {
            int regionId = PageHelper.GetFormValue("regionId", 0);
            string userToken = WebsiteUtility.CurrentUserToken;

            StoragePlatform storagePlatform = StoragePlatform.all;
            result["storagePlatform"] = storagePlatform;

            IEDoc2Region region;
            WebsiteUtility.Instance.RegionManagement.GetRegionById(regionId, out region);
            // An unknown region stops here with NoRegion, before any rule is created.
            if (region == null)
            {
                result["result"] = EDoc2ErrorCode.NoRegion;
                return;
            }
            WebsiteUtility.Instance.SystemManagement.GetStoragePlatform(regionId, ref storagePlatform);
            MelvoZa.Rule.EDoc2Rule rule = null;
            int ruleSort;
            // When the upload-rule lookup returns 4207, a new HighLight rule under catalog 1 is
            // created whose value is the region id, together with an UPLOAD storage rule. The
            // status codes of both create calls are not checked.
            if (WebsiteUtility.Instance.RuleManagement.GetUploadRuleByRegionId(regionId, out rule, out ruleSort) == 4207)
            {
                rule = new MelvoZa.Rule.EDoc2Rule();
                rule.CatalogId = 1;
                // The rule name is the region name followed by a fixed suffix.
                rule.RuleName = region.RegionName + "的上传规则";
                rule.RuleType = MelvoZa.Rule.EDoc2RuleType.HighLight;
                rule.RuleValue = regionId.ToString();

                int ruleId;
                WebsiteUtility.Instance.RuleManagement.CreateRule(userToken, rule, out ruleId);
                int cStorageRuleID;
                // RuleSort is ruleSort + 1, e.g. a returned 3 gives 4, placing the storage rule
                // after the position the lookup reported; it is created with IsApply false.
                WebsiteUtility.Instance.FDFSManagement.CreateStorageRule(userToken, new MelvoZa.FDFS.EDoc2StorageRule { RuleId = ruleId, RuleName = rule.RuleName, RuleSort = (ruleSort + 1), StorageRuleType = FDFS.StorageRuleType.UPLOAD, IsApply = false }, out cStorageRuleID);
                // RuleId is copied in after creation so the response carries the id CreateRule
                // produced.
                rule.RuleId = ruleId;

                result["rule"] = new { rule.RuleId, rule.RuleType, rule.CatalogId, rule.RuleName };
                // A freshly created rule has no condition groups, so an empty list is returned.
                result["ruleConditionGroups"] = new List<object>();
            }
            else if (rule != null)
            {
                // For an existing rule its condition groups are fetched; if the lookup returned
                // neither 4207 nor a rule, neither key is set but result is still Sucess.
                result["rule"] = new { rule.RuleId, rule.RuleType, rule.CatalogId, rule.RuleName };
                IList<MelvoZa.Rule.EDoc2RuleConditionGroup> cigs;
                WebsiteUtility.Instance.RuleManagement.GetRuleConditionGroupByRuleId(rule.RuleId, out cigs);
                result["ruleConditionGroups"] = cigs;
            }
            result["result"] = EDoc2ErrorCode.Sucess;
        }
		
        /// <summary>
        /// Registers a new branch region for a caller presenting region 1's register code. Checks
        /// run in order: code present and matching, licence limit non-zero, branch count below the
        /// limit; each failure returns early. Then the form addresses are normalised and
        /// CreateRegion and CreatePreviewUrl run in turn.
        /// </summary>
        public void InitRegionServerInfo(Dictionary<string, object> result)
        {
            string registerCode = PageHelper.GetFormValue("registerCode", "");
            if (string.IsNullOrEmpty(registerCode))
            {
                result["result"] = 3005;
                return;
            }
            IEDoc2Region region;
            int rint;
            // Region 1 holds the register code to compare against; any failure reading it is
            // returned unchanged.
            rint = WebsiteUtility.Instance.RegionManagement.GetRegionById(1, out region);
            if (rint != (int)EDoc2ErrorCode.Sucess)
            {
                result["result"] = rint;
                return;
            }

            // If region 1 has no register code every request is rejected, so one has to be
            // generated with UpdateRegisterCode first; both sides are lowercased before comparing.
            if (string.IsNullOrEmpty(region.RegisterCode) || registerCode.ToLower() != region.RegisterCode.ToLower())
            {
                result["result"] = 3005;
                return;
            }

            var ls = WebsiteUtility.Instance.SystemManagement.GetLicenseInfo();
            
            // A limit of 0 is rejected directly, without counting branches.
            if (ls.MaxRegionServers == 0)
            {
                result["result"] = EDoc2ErrorCode.RegionOverCountLimit;
                return;
            }

            // With a limit of 3 and a branch count of 3, 3 >= 3 rejects the request, so
            // registration succeeds only while the count is below the limit.
            if (WebsiteUtility.Instance.RegionManagement.GetBranchRegionCount() >= ls.MaxRegionServers)
            {
                result["result"] = EDoc2ErrorCode.RegionOverCountLimit;
                return;
            }
            


            string regionName = PageHelper.GetFormValue("regionName", "");
            string regionServer = PageHelper.GetFormValue("regionServer", "");
            // Only one trailing slash is dropped: "host/" becomes "host", while "host//" becomes
            // "host/". The same trimming is applied to the intranet address and TSAP when present.
            if (regionServer.EndsWith("/"))
            {
                regionServer = regionServer.Substring(0, regionServer.Length - 1);
            }
            string intranetAddress = PageHelper.GetFormValue("intranetAddress", "");
            if (!string.IsNullOrEmpty(intranetAddress))
            {
                if (intranetAddress.EndsWith("/"))
                {
                    intranetAddress = intranetAddress.Substring(0, intranetAddress.Length - 1);
                }
            }
            string TSAP = PageHelper.GetFormValue("TSAP", "");
            if (!string.IsNullOrEmpty(TSAP))
            {
                if (TSAP.EndsWith("/"))
                {
                    TSAP = TSAP.Substring(0, TSAP.Length - 1);
                }
            }

            StoragePlatform storagePlatform = StoragePlatform.all;
            // Enum.Parse throws on text that is neither a StoragePlatform name nor a number, and
            // nothing here catches it; an empty value keeps all.
            string sp = PageHelper.GetFormValue("storagePlatform", "");
            if (!string.IsNullOrEmpty(sp))
            {
                storagePlatform = (StoragePlatform)Enum.Parse(typeof(StoragePlatform), sp);
            }

            int regionId;
            // The name and server are only validated inside CreateRegion, so an empty one comes
            // back as RequestParamsError after the licence checks have passed.
            rint = CreateRegion(regionName, regionServer, intranetAddress, TSAP, storagePlatform, out regionId);
            if (rint != (int)EDoc2ErrorCode.Sucess)
            {
                result["result"] = rint;
                return;
            }
            // If the preview URL step fails, the region created above is kept and only the error
            // code is returned.
            rint = CreatePreviewUrl(regionId);
            result["result"] = rint;
            if(rint == (int)EDoc2ErrorCode.Sucess)
            {
                result["regionId"] = regionId;
            }
        }
        /// <summary>
        /// Builds a Branch-type region and hands it to RegionManagement.CreateRegion, which fills
        /// regionId through the ref argument; regionId stays 0 when the parameter check fails.
        /// </summary>
        private int CreateRegion(string regionName, string regionServer, string intranetAddress, string TSAP, StoragePlatform storagePlatform, out int regionId)
        {
            regionId = 0;
            if (string.IsNullOrEmpty(regionServer) || string.IsNullOrEmpty(regionName))
            {
                return (int)EDoc2ErrorCode.RequestParamsError;
            }

            byte b = (byte)0;
            // With b fixed at 0, the port assigned is 80.
            int _regionPort = (b == 0) ? 80 : 443;
            MelvoZa.Region.IEDoc2Region Branch = new MelvoZa.Region.IEDoc2Region
            {
                RegionName = regionName,
                RegionServer = regionServer,
                IntranetAddress = intranetAddress,
                TSAP = TSAP,
                RegionPort = _regionPort,
                RegionType = RegionTypes.Branch,
                StoragePlatform = storagePlatform
            };
            return WebsiteUtility.Instance.RegionManagement.CreateRegion(Branch, ref regionId);
        }
        /// <summary>
        /// Adds a preview URL record for the region under config id 16 with an empty URL, then
        /// calls UpdateOnlineEditingUrlCacheAsync for the same id without using its result. Only
        /// the add call's status is returned.
        /// </summary>
        private int CreatePreviewUrl(int regionId)
        {
            MelvoZa.Conversion.ConverterRegionPreviewUrl prveviewerUrl = new MelvoZa.Conversion.ConverterRegionPreviewUrl
            {
                RegionId = regionId,
                ConfigId = 16,
                PreviewerUrl = ""
            };
            int res = WebsiteUtility.Instance.ConversionManagement.AddPreviewUrlInfo(prveviewerUrl);
            WebsiteUtility.Instance.ConversionManagement.UpdateOnlineEditingUrlCacheAsync(16);
            return res;
        }
        /// <summary>
        /// Lets a caller presenting region 1's register code update a branch region and initialise
        /// its storage. Besides the code check shared with InitRegionServerInfo, it rejects
        /// regionId 0 or 1 with NoRegion. Changed fields go out in a single UpdateRegion call only
        /// if something differs; then storage is initialised, and the encryption values and region
        /// storages are returned.
        /// </summary>
        public void SetBranchRegionUrlByRegionId(Dictionary<string, object> result)
        {
            #region 检查
            string registerCode = PageHelper.GetFormValue("registerCode", "");
            if (string.IsNullOrEmpty(registerCode))
            {
                result["result"] = 3005;
                return;
            }
            IEDoc2Region region;
            int rint;
            rint = WebsiteUtility.Instance.RegionManagement.GetRegionById(1, out region);
            if (rint != (int)EDoc2ErrorCode.Sucess)
            {
                result["result"] = rint;
                return;
            }

            if (string.IsNullOrEmpty(region.RegisterCode) || registerCode.ToLower() != region.RegisterCode.ToLower())
            {
                result["result"] = 3005;
                return;
            }

            int regionId = PageHelper.GetFormValue("regionId", 0);
            if (regionId == 0)
            {
                result["result"] = EDoc2ErrorCode.NoRegion;
                return;
            }

            if (regionId == 1)
            {
                result["result"] = EDoc2ErrorCode.NoRegion;
                return;
            }

            StoragePlatform storagePlatform = StoragePlatform.all;
            string sp = PageHelper.GetFormValue("storagePlatform", "");
            if (!string.IsNullOrEmpty(sp))
            {
                storagePlatform = (StoragePlatform)Enum.Parse(typeof(StoragePlatform), sp);
            }
            #endregion

            bool isRegionUpdated = false;
            IEDoc2Region Region;
            rint = WebsiteUtility.Instance.RegionManagement.GetRegionById(regionId, out Region);
            if (Region == null)
            {
                result["result"] = EDoc2ErrorCode.NoRegion;
                return;
            }
            // Unlike the address fields below, the platform is always compared, so omitting it
            // from the form sets a differing region back to all.
            if (Region.StoragePlatform != storagePlatform)
            {
                Region.StoragePlatform = storagePlatform;
                isRegionUpdated = true;
            }

            string regionServer = PageHelper.GetFormValue("regionServer", "");
            if (!string.IsNullOrEmpty(regionServer))
            {
                // The trimmed input is compared but the untrimmed input is stored: with "x"
                // stored, " x " counts as unchanged, while " y" is saved with its leading space.
                if (!(Region.RegionServer.Equals(regionServer.Trim())))
                {
                    Region.RegionServer = regionServer;
                    isRegionUpdated = true;
                }
            }

            string TSAP = PageHelper.GetFormValue("TSAP", "");
            if (!string.IsNullOrEmpty(TSAP))
            {
                // A null stored TSAP compares as empty, so any non-empty input counts as a change;
                // the intranet address below works the same way.
                if (!(Region.TSAP ?? String.Empty).Equals(TSAP.Trim()))
                {
                    Region.TSAP = TSAP;
                    isRegionUpdated = true;
                }
            }

            string newIntranetAddress = PageHelper.GetFormValue("intranetAddress", "");
            if (!string.IsNullOrEmpty(newIntranetAddress))
            {
                if (!(Region.IntranetAddress ?? String.Empty).Equals(newIntranetAddress.Trim()))
                {
                    Region.IntranetAddress = newIntranetAddress;
                    isRegionUpdated = true;
                }
            }

            if (isRegionUpdated)
            {
                // UpdateRegion is called with an empty token string rather than the current user's
                // token.
                rint = WebsiteUtility.Instance.RegionManagement.UpdateRegion("", Region);
                if (rint != (int)EDoc2ErrorCode.Sucess)
                {
                    result["result"] = rint;
                    return;
                }
            }

            #region 初始化分支的存储，直接用分中心的存储服务器配置信息直接修改
            // Storage setup runs whether or not the region record changed. storagePathList is
            // split on commas with empty entries dropped, so "a,,b" gives two paths.
            string storageConfig = PageHelper.GetFormValue("storageConfig");
            string storagePathList = PageHelper.GetFormValue("storagePathList");
            MelvoZa.Region.Dto.InitRegionStorageDto InitRegionStorageDto = new MelvoZa.Region.Dto.InitRegionStorageDto()
            {
                StoragePlatform = storagePlatform,
                StorageConfig = storageConfig,
            };

            if (!string.IsNullOrEmpty(storagePathList))
            {
                InitRegionStorageDto.StoragePaths = new List<string>(storagePathList.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries));
            }

            IList<FDFS.EDoc2RegionStorage> storages;

            // A failure fetching either encryption value is logged and swallowed, so the response
            // can lack dseSecKey or VtInitKey and still report success; if the first call throws,
            // VtInit is not attempted.
            try
            {
                //直接拿到已加密的key
                string dseSecKey = WebsiteUtility.Instance.EncryptionManagement.GetDseSecKey();
                result["dseSecKey"] = dseSecKey;
                //VT IV 初始化向量
                string VtInitKey = WebsiteUtility.Instance.EncryptionManagement.VtInit();
                result["VtInitKey"] = VtInitKey;
            }
            catch (Exception ex)
            {
                LogManager.Error(ex.Message, ex.ToString());
            }

            // The status codes of both storage calls are not checked; the handler reports Sucess
            // regardless.
            WebsiteUtility.Instance.RegionStorageManagement.InitStorageByRegionId(regionId, InitRegionStorageDto);
            WebsiteUtility.Instance.RegionStorageManagement.GetRegionStorageByRegionId(regionId, out storages);
            result["regionStorages"] = storages;
            result["result"] = EDoc2ErrorCode.Sucess;
            #endregion
        }
		
        public void GetRegionById(Dictionary<string, object> result)
        {
            // A regionId of 0 yields NoRegion; otherwise the region is attached only when the
            // lookup returns 0, and that code is always reported.
            int regionId = PageHelper.GetFormValue("regionId", 0);
            if (regionId == 0)
            {
                result["result"] = EDoc2ErrorCode.NoRegion;
                return;
            }
            IEDoc2Region region;
            int r = WebsiteUtility.Instance.RegionManagement.GetRegionById(regionId, out region);
            if(r == 0)
            {
                result["region"] = region;
            }
            result["result"] = r;
        }

        /// <summary>
        /// Sets a region's PassiveRun flag from the form. A missing regionId reaches GetRegionById
        /// as 0, and a null region gives NoRegion. Any exception from the lookup or the update is
        /// caught and reported as RequestParamsError.
        /// </summary>
        public void UpdatePassiveRunById(Dictionary<string, object> result)
        {
            int regionId = PageHelper.GetFormValue("regionId", 0);
            bool isEnabled = PageHelper.GetFormValue("isEnabled", false);


            string userToken = WebsiteUtility.CurrentUserToken;
            try
            {
                IEDoc2Region region;
                WebsiteUtility.Instance.RegionManagement.GetRegionById(regionId, out region);

                if (region == null)
                {
                    result["result"] = EDoc2ErrorCode.NoRegion;
                    return;
                }

                region.PassiveRun = isEnabled;

                int rint = WebsiteUtility.Instance.RegionManagement.UpdateRegion(WebsiteUtility.CurrentUserToken, region);
                if (rint != (int)EDoc2ErrorCode.Sucess)
                {
                    result["result"] = rint;
                    return;
                }
                result["result"] = EDoc2ErrorCode.Sucess;
            }
            catch (Exception)
            {
                result.Add("result", (int)EDoc2ErrorCode.RequestParamsError);
            }
        }
    }
}
