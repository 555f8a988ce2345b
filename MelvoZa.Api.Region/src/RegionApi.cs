/*
 * Provides file, decryption, storage, user, watermark and message operations that work on both the
 * main (Primary) site and branch sites. On the main site most methods call managers on the lazily
 * resolved Instance directly. On a branch site they post a module/fun parameter set to the main
 * site's WebCore controller and read keys such as result or data from the reply's Dict. A second
 * part keeps a shared Redis client built from environment settings. It also runs endless loops
 * that pop decryption jobs, save each decrypted file, report its new key and delete the shared
 * copy.
 */
using CSRedis;
using MelvoZa.Common;
using MelvoZa.Common.Cache;
using MelvoZa.Common.Cache.CacheDependency;
using MelvoZa.Common.HttpRequest;
using MelvoZa.Conversion;
using MelvoZa.Data;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;
using MelvoZa.Dto.Org;
using MelvoZa.FDFS;
using MelvoZa.FileAgent;
using MelvoZa.Message;
using MelvoZa.Form.Core.Api;
using MelvoZa.Form.Core.Api.Model;
using MelvoZa.MetaData;
using MelvoZa.NetCoreApi.Entity;
using MelvoZa.Package.Log;
using MelvoZa.Region;
using MelvoZa.RuleStorageService;
using MelvoZa.Services;
using MelvoZa.Storage;
using MelvoZa.Website;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.Extensions.Configuration;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using RedisHelper = MelvoZa.NetCoreApi.Entity.RedisHelper;

namespace MelvoZa.Api.Region
{
    /// <summary>
    /// Every member is static, so all callers and threads in the process share the Redis client,
    /// the parsed ports, the worker flag, the watermark cache and the resolved instance. Each
    /// branch-site method reads the reply's Dict after the post. Only some of them check it for
    /// null first, and those log the failure through ApiResultDictPaser or LogManager.
    /// </summary>
    public class RegionApi
    {
        /// <summary>
        /// Fixed base address of the local service. The methods shown here never read it.
        /// </summary>
        public const string LocalServer = "http://melvoza";
        /// <summary>
        /// Every branch-site request goes to this controller on the main site. The "module" and
        /// "fun" parameters then pick the handler.
        /// </summary>
        internal static readonly string ControllerName = "WebCore";
        /// <summary>
        /// Holds watermark lookups made by branch sites. Entries expire three minutes after they
        /// are added, as set in GetRegionWatermark.
        /// </summary>
        private static readonly EDoc2CacheManager Edoc2WaterMarkCache = new EDoc2CacheManager("edoc2WaterMarkCache",false);
        #region 获取文件扩展名
        /// <summary>
        /// On the main site the extension comes straight from the local file-version table. A
        /// branch site has no database, so it asks the main site for the whole file version.
        /// </summary>
        public static string QueryFileExtName(int fileVerId)
        {
            //当前网站为站点时
            if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
            {
                // This reads the _instance field, not the Instance property, so the instance must
                // already be resolved when it runs. FirstOrDefault gives null when no row has this
                // version id, and reading FileVerExtName from that null throws. The id must
                // therefore exist in the local table.
                return _instance.DataProviderManager.DmsFileVerDataProvider.Query(s => s.FileVerId == fileVerId).FirstOrDefault().FileVerExtName;
            }
            else
            {
                // GetFileVerById fetches the whole version from the main site and returns null
                // unless the reply's result is 0. The extension read here therefore needs a
                // successful reply. On both paths the extension text comes back exactly as stored,
                // with nothing added or removed.
                return GetFileVerById(fileVerId).File_VerExtName;
            }
        }
        #endregion
        #region 加解密

        /// <summary>
        /// Returns false when the main site's reply has no usable "data" value. Decryption
        /// therefore counts as off unless the main site says otherwise.
        /// </summary>
        public static bool IsEnableDecryption()
        {
            // Starts as false, so every early exit on a branch site reports decryption as off.
            bool isOpenDecrypt = false;
            if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
            {
                // On the main site the answer comes straight from the local decrypt management,
                // with no request and no parsing.
                return Instance.FileDecryptManagement.IsEnableDecryption();
            }
            IDictionary<string, string> parameter = new Dictionary<string, string>();
            parameter.Add("module", "DecryptManager");
            parameter.Add("fun", "IsEnableDecryption");
            // Every branch-site request in this class has this shape. The "module" entry names the
            // handler group, "fun" names the handler, and the other entries carry its arguments as
            // strings. ApiRequest.Post sends them to ControllerName at PrimaryUrl and wraps the
            // reply in an ApiResult whose Dict holds the parsed keys.
            ApiResult result = ApiRequest.Post(RegionConfig.PrimaryUrl, ControllerName, parameter, true);
            // A missing Dict means the main site gave no parsable reply. That case is logged and
            // gives false.
            if (result.Dict == null)
            {
                ApiResultDictPaser(result, parameter, "IsEnableDecryption");
                return isOpenDecrypt;
            }
            // The value must be a non-blank text that bool.Parse accepts, such as "True" or
            // "false".
            if (result.Dict.TryGetValue("data", out object nresult) && nresult != null && !string.IsNullOrWhiteSpace(nresult.ToString()))
            {
                // Nothing catches a parse failure here. Text such as "1" or "yes" raises a
                // FormatException to the caller instead of giving false.
                isOpenDecrypt = bool.Parse(nresult.ToString());
            }
            return isOpenDecrypt;
        }

        /// <summary>
        /// Returns 0 on a branch site when the reply has no "data" value. On the main site the
        /// local management call decides the result.
        /// </summary>
        public static int UpdateDecryptStatus(int fileVerId, string decryptIP, int status, string storagePath, string decError)
        {
            // 0 is what a branch site returns when the reply carries no usable value.
            int flag = 0;
            if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
            {
                // The main site returns the local result unchanged. The 0 fallback used on the
                // branch path does not apply here.
                return Instance.FileDecryptManagement.UpdateDecryptStatus(fileVerId, decryptIP, status, storagePath, decError);
            }
            else
            {
                IDictionary<string, string> parameter = new Dictionary<string, string>();
                parameter.Add("module", "DecryptManager");
                parameter.Add("fun", "UpdateDecryptStatus");
                parameter.Add("fileVerId", fileVerId.ToString());
                parameter.Add("decryptIP", decryptIP);
                parameter.Add("status", status.ToString());
                // When the worker loops call this method, storagePath holds the GUID returned by
                // SaveDecryptFile, so the main site records where the decrypted copy now lives.
                // Null arguments, such as a missing decError, are sent as null dictionary values.
                parameter.Add("storagePath", storagePath);
                parameter.Add("decError", decError);
                ApiResult apiResult = ApiRequest.Post(RegionConfig.PrimaryUrl, ControllerName, parameter, true);
                if (apiResult.Dict == null)
                {
                    ApiResultDictPaser(apiResult, parameter, "UpdateDecryptStatus");
                    return flag;
                }
                // The reply's "data" must be an integer text, such as "1", for int.Parse to
                // succeed.
                if (apiResult.Dict.TryGetValue("data", out object nresult) && nresult != null && !string.IsNullOrWhiteSpace(nresult.ToString()))
                {
                    // A value that is not an integer makes int.Parse throw out of this method,
                    // because this path has no catch.
                    flag = int.Parse(nresult.ToString());
                }
            }
            return flag;
        }
        /// <summary>
        /// A branch site returns 0 when the main site sends back no status.
        /// </summary>
        public static int GetDecryptStatus(int fileVerId)
        {
            // Follows the same request pattern as UpdateDecryptStatus, with only the file-version
            // id as argument. A local 0 default covers a reply that gives no status.
            int flag = 0;
            if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
            {
                return Instance.FileDecryptManagement.GetDecryptStatus(fileVerId);
            }
            else
            {
                IDictionary<string, string> parameter = new Dictionary<string, string>();
                parameter.Add("module", "DecryptManager");
                parameter.Add("fun", "GetDecryptStatus");
                parameter.Add("fileVerId", fileVerId.ToString());
                ApiResult apiResult = ApiRequest.Post(RegionConfig.PrimaryUrl, ControllerName, parameter, true);
                if (apiResult.Dict == null)
                {
                    ApiResultDictPaser(apiResult, parameter, "GetDecryptStatus");
                    return flag;
                }
                if (apiResult.Dict.TryGetValue("data", out object nresult) && nresult != null && !string.IsNullOrWhiteSpace(nresult.ToString()))
                {
                    // Example: a reply whose data is "2" gives status 2. Blank or missing data
                    // keeps 0, and data such as "done" makes int.Parse throw.
                    flag = int.Parse(nresult.ToString());
                }
            }
            return flag;
        }
        /// <summary>
        /// 通过fileVerId获取需要解密的文件
        /// </summary>
        /// <param name="fileVerId"></param>
        /// <returns></returns>
        public static FileDecryptInfo GetDecryptFile(int fileVerId)
        {
            // Starts as an empty FileDecryptInfo. A branch site therefore returns a non-null
            // object with default fields when the reply lacks data. On the main site the local
            // call's result replaces this object, whatever that call returns.
            FileDecryptInfo result = new FileDecryptInfo();
            if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
            {
                result = Instance.FileDecryptManagement.GetDecryptFile(fileVerId);
            }
            else
            {
                IDictionary<string, string> parameter = new Dictionary<string, string>();
                parameter.Add("module", "DecryptManager");
                parameter.Add("fun", "GetDecryptFile");
                parameter.Add("fileVerId", fileVerId.ToString());
                ApiResult apiResult = ApiRequest.Post(RegionConfig.PrimaryUrl, ControllerName, parameter, true);
                if (apiResult.Dict == null)
                {
                    // The log entry for this call is tagged with the GetDecryptStatus name.
                    ApiResultDictPaser(apiResult, parameter, "GetDecryptStatus");
                    return result;
                }
                if (apiResult.Dict.TryGetValue("data", out object nresult) && nresult != null && !string.IsNullOrWhiteSpace(nresult.ToString()))
                {
                    // The data value is JSON text and is read into a new FileDecryptInfo. Fields
                    // missing from that JSON keep their defaults.
                    result = JsonConvert.DeserializeObject<FileDecryptInfo>(nresult.ToString());
                }
            }
            return result;
        }
        /// <summary>
        /// The branch-site call also sends its own region id and type, so the main site knows which
        /// site is asking.
        /// </summary>
        public static bool VerifyFileEncrypted(int fileVerId, int fileId, string fileName)
        {
            // A branch site returns false when the reply cannot be parsed or carries no data. The
            // main site returns the local check unchanged.
            bool flag = false;
            if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
            {
                flag = Instance.FileDecryptManagement.VerifyFileEncrypted(fileVerId, fileId, fileName);
            }
            else
            {
                IDictionary<string, string> parameter = new Dictionary<string, string>();
                parameter.Add("module", "DecryptManager");
                parameter.Add("fun", "VerifyFileEncrypted");
                parameter.Add("fileVerId", fileVerId.ToString());
                parameter.Add("fileId", fileId.ToString());
                parameter.Add("fileName", fileName);
                parameter.Add("regionId", RegionConfig.CurrentRegion.RegionId.ToString());
                parameter.Add("regionType", RegionConfig.CurrentRegion.RegionType.ToString());
                // Writes the parameters, file name included, to the console before the call, and
                // the whole ApiResult after it. These writes come on top of any LogManager entry
                // made for a failed reply.
                Console.WriteLine("parameter参数为;" + JsonConvert.SerializeObject(parameter));
                ApiResult apiResult = ApiRequest.Post(RegionConfig.PrimaryUrl, ControllerName, parameter, true);
                Console.WriteLine("Api返回结果 result;" + JsonConvert.SerializeObject(apiResult));
                if (apiResult.Dict == null)
                {
                    ApiResultDictPaser(apiResult, parameter, "VerifyFileEncrypted");
                    return flag;
                }
                if (apiResult.Dict.TryGetValue("data", out object nresult) && nresult != null && !string.IsNullOrWhiteSpace(nresult.ToString()))
                {
                    // As in IsEnableDecryption, only text that bool.Parse accepts is allowed. Any
                    // other text throws to the caller.
                    flag = bool.Parse(nresult.ToString());
                }
            }
            return flag;
        }
        /// <summary>
        /// 在内网分站，调用主站Api获取空间（分站无数据库),电子病历二处用
        /// </summary>
        /// <param name="regionId">内外网的站点ID</param>
        /// <param name="fileStorageType">文件存储类型</param>
        /// <returns></returns>
        public static RegionStorageRuleResult GegRegionStorageRule(int regionId, FileStorageType fileStorageType)
        {
            // Starts null, so both paths return null when no rule is found. On the main site the
            // out argument of the management call sets it.
            RegionStorageRuleResult storageRule = null;
            if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
            {
                // Region id and file storage type pick the rule. The 0 argument is passed through
                // unchanged.
                Instance.RuleStorageManagement.GetRegionStorageRuleResult(regionId, 0, fileStorageType, out storageRule);
            }
            else
            {
                IDictionary<string, string> parameter = new Dictionary<string, string>();
                parameter.Add("module", "StorageManager");
                parameter.Add("regionId", regionId.ToString());
                // The enum is sent as its integer value, not as its name. The main-site handler
                // therefore receives a number text.
                parameter.Add("fileStorageType", ((int)fileStorageType).ToString());
                parameter.Add("fun", "GegRegionStorageRule");
                ApiResult result = ApiRequest.Post(RegionConfig.PrimaryUrl, ControllerName, parameter, true);
                // A rule is read only when "result" is 0. On any other code the method returns
                // null.
                if (result.Dict.TryGetValue("result", out object nResult) && int.Parse(nResult.ToString()) == 0)
                {
                    // Even when the reply succeeds, a missing storageRule key leaves the result
                    // null. Callers such as SaveConversionFile read fields from this rule right
                    // away.
                    if (result.Dict.TryGetValue("storageRule", out object data))
                    {
                        // The rule arrives as JSON text and is read into a
                        // RegionStorageRuleResult.
                        storageRule = JsonConvert.DeserializeObject<RegionStorageRuleResult>(data.ToString());
                    }
                }
            }
            return storageRule;
        }
        #endregion
        /// <summary>
        /// Parsed lazily from RedisPort. If the text is not an integer, 6379 is used instead.
        /// </summary>
        private static int Port
        {
            get
            {
                // Zero serves as the "not parsed yet" mark. A configured value of "0" is therefore
                // parsed again on every read and stays 0.
                if (_port == 0)
                {
                    // TryParse writes 0 into _port when it fails, and the fallback then replaces
                    // that 0. Example: RedisPort "6380" gives 6380, while "abc" gives 6379 on the
                    // first read and keeps it after that.
                    if (!int.TryParse(PortStr, out _port))
                    {
                        _port = 6379;
                    }
                }
                return _port;
            }
        }
        /// <summary>
        /// The sentinel ports fall back to 26379 in the same way.
        /// </summary>
        private static int Port1
        {
            get
            {
                // The first sentinel port is parsed lazily in the same way. Example: an unset
                // RedisPort1 leaves the default text "26379", which gives 26379.
                if (_port1 == 0)
                {
                    if (!int.TryParse(PortStr1, out _port1))
                    {
                        _port1 = 26379;
                    }
                }
                return _port1;
            }
        }

        /// <summary>
        /// The second sentinel port is parsed the same way as Port1, with 26379 as the fallback.
        /// </summary>
        private static int Port2
        {
            get
            {
                if (_port2 == 0)
                {
                    if (!int.TryParse(PortStr2, out _port2))
                    {
                        _port2 = 26379;
                    }
                }
                return _port2;
            }
        }

        /// <summary>
        /// The third sentinel port is parsed the same way as Port1, with 26379 as the fallback.
        /// </summary>
        private static int Port3
        {
            get
            {
                if (_port3 == 0)
                {
                    if (!int.TryParse(PortStr3, out _port3))
                    {
                        _port3 = 26379;
                    }
                }
                return _port3;
            }
        }

        /// <summary>
        /// Backing fields for the four port properties. The value 0 means the environment text has
        /// not been parsed yet.
        /// </summary>
        static int _port = 0;
        static int _port1 = 0;
        static int _port2 = 0;
        static int _port3 = 0;

        /// <summary>
        /// Sends one ICMP echo with a timeout of 1024 ms. Any exception, such as an unresolvable
        /// host name, is logged and gives false.
        /// </summary>
        private static bool Ping(string host)
        {
            try
            {
                string data = "Hello world";
                Ping p = new Ping();
                PingOptions options = new PingOptions();
                options.DontFragment = true;
                byte[] buffer = Encoding.ASCII.GetBytes(data);

                int timeout = 1024;
                // Send blocks the calling thread for up to the timeout. Inside InitRedisClient
                // this can add about a second per unreachable host on every pass.
                PingReply reply = p.Send(host, timeout);
                // Any status other than Success, such as a timeout or an unreachable destination,
                // returns false without a log entry. Only exceptions are logged.
                if (reply.Status == IPStatus.Success)
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                LogManager.Error("CSRedisProvider", "hostname 【" + host + "】 not founded ," + e.Message + e.StackTrace);
            }
            return false;
        }

        /// <summary>
        /// Opens a TCP connection to check the port. A socket that polls readable with no bytes
        /// waiting means the peer has already closed, so it counts as not connected.
        /// </summary>
        private static bool ValidateTcpIsConnection(string ip, int port)
        {
            try
            {
                // The constructor resolves the name and connects at once. An unreachable host or a
                // closed port throws here and is handled by the catch below.
                TcpClient client = new TcpClient(ip, port);
                // The poll waits 20 microseconds. Connect errors land in the catch block and give
                // false.
                if (client.Client.Poll(20, SelectMode.SelectRead) && (client.Client.Available == 0))
                {
                    return false;
                }
                else
                {
                    // A connection that looks alive is closed immediately, because this method
                    // only checks whether the port accepts connections.
                    client.Close();
                    client = null;
                }
            }
            catch (Exception ex)
            {
                // Failures go to the console, not to LogManager. The sentinel check in
                // InitRedisClient calls EDoc2CacheManager's method of the same name, not this one.
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Both worker loops share this client, and InitRedisClient replaces it. Each loop reads it
        /// right after InitRedisClient returns, so the loop uses whatever client that call left
        /// here.
        /// </summary>
        static CSRedisClient redisClient = null;

        /// <summary>
        /// Every Redis setting comes from the environment, read once when the type initialises.
        /// Changing one needs a process restart.
        /// </summary>
        static string HostID = System.Environment.GetEnvironmentVariable("RedisHostID") ?? "";
        /// <summary>
        /// The host for standalone mode. It is checked by ICMP and then by TCP on Port before any
        /// client is built.
        /// </summary>
        static string HostName = System.Environment.GetEnvironmentVariable("RedisHostName") ?? "redis";
        /// <summary>
        /// Added to both connection strings when it is set. In standalone mode it is combined with
        /// HostID when that is set too.
        /// </summary>
        static string Password = System.Environment.GetEnvironmentVariable("RedisPassword") ?? "";
        static string PortStr = System.Environment.GetEnvironmentVariable("RedisPort") ?? "6379";
        /// <summary>
        /// Used only in sentinel mode, where it takes the place of the host in the connection
        /// string.
        /// </summary>
        static string RedisMasterName = System.Environment.GetEnvironmentVariable("RedisMasterName") ?? "mymaster";
        /// <summary>
        /// Both pool sizes are inserted as text into the connection string, without checking that
        /// they are numbers.
        /// </summary>
        static string RedisPoolSize = System.Environment.GetEnvironmentVariable("RedisPoolSize") ?? "2000";
        static string RedisPoolMinSize = System.Environment.GetEnvironmentVariable("RedisPoolMinSize") ?? "50";
        /// <summary>
        /// These two have no default. They are added to the connection string only when set.
        /// </summary>
        static string PoolReleaseInterval = System.Environment.GetEnvironmentVariable("PoolReleaseInterval");
        static string IdleTimeout = System.Environment.GetEnvironmentVariable("IdleTimeout");
        /// <summary>
        /// Sentinel hosts, paired by position with Port1, Port2 and Port3 in InitRedisClient.
        /// </summary>
        static string HostID1 = System.Environment.GetEnvironmentVariable("RedisHostID1") ?? "redis1";
        static string HostID2 = System.Environment.GetEnvironmentVariable("RedisHostID2") ?? "redis2";
        static string HostID3 = System.Environment.GetEnvironmentVariable("RedisHostID3") ?? "redis3";
        static string PortStr1 = System.Environment.GetEnvironmentVariable("RedisPort1") ?? "26379";
        static string PortStr2 = System.Environment.GetEnvironmentVariable("RedisPort2") ?? "26379";
        static string PortStr3 = System.Environment.GetEnvironmentVariable("RedisPort3") ?? "26379";

        /// <summary>
        /// Reuses the current client while it still answers PING. Otherwise it tries one standalone
        /// host first, then the sentinel set.
        /// </summary>
        private static bool InitRedisClient()
        {
            // Ping makes a round trip to the server. Every pass of a worker loop therefore costs
            // one PING, even when the client is healthy.
            if (redisClient != null && redisClient.Ping())
            {
                return true;
            }
            LogManager.Info("CSRedisProvider", "1000 begin init redis client...............");
            LogManager.Info("CSRedisProvider", "1001 begin ping stand host" + HostName + "...............");
            //ping主机是否存在
            if (Ping(HostName))
            {
                LogManager.Info("CSRedisProvider", $"1002 begin ping stand host{HostName}:{Port}...............");
                //验证port是否能连接
                if (ValidateTcpIsConnection(HostName, Port))
                {
                    LogManager.Info("CSRedisProvider", $"1003 begin init redisClient host{HostName}:{Port}...............");
                    try
                    {
                        // writeBuffer=2097152 is a 2 MiB write buffer. preheat=false means no pool
                        // connections are opened up front.
                        var connectionString = $"{HostName}:{Port},defaultDatabase=0,poolsize={RedisPoolSize},ssl=false,preheat=false,writeBuffer=2097152";
                        // When both RedisHostID and RedisPassword are set, the password field
                        // becomes "id:password". When only the password is set, it is sent on its
                        // own.
                        if (!string.IsNullOrWhiteSpace(HostID) && !string.IsNullOrWhiteSpace(Password))
                        {
                            connectionString += ",password=" + HostID + ":" + Password;
                        }
                        else if (!string.IsNullOrWhiteSpace(Password))
                        {
                            connectionString += ",password=" + Password;
                        }
                        if (!string.IsNullOrWhiteSpace(PoolReleaseInterval))
                        {
                            connectionString += ",poolreleaseinterval=" + PoolReleaseInterval;
                        }
                        if (!string.IsNullOrWhiteSpace(IdleTimeout))
                        {
                            connectionString += ",idletimeout=" + IdleTimeout;
                        }
                        if (!string.IsNullOrWhiteSpace(RedisPoolMinSize))
                        {
                            connectionString += ",poolminsize=" + RedisPoolMinSize;
                        }
                        // The new client replaces the shared reference before it is tested.
                        // redisClient points at it even if the PING below fails.
                        redisClient = new CSRedisClient(connectionString);
                        // global::RedisHelper is the static helper. It is initialised only once
                        // the new client answers PING, so it never receives a client that cannot
                        // connect.
                        if (redisClient.Ping())
                        {
                            global::RedisHelper.Initialization(redisClient);
                            LogManager.Info("CSRedisProvider", $"{HostName}/{Port}" + " connection successed......");
                            LogManager.Info("CSRedisProvider", $"9999 stand redis client init successed host: {HostName}/{Port}, pool size: {RedisPoolSize}...............");
                            return true;
                        }
                    }
                    catch (Exception ex)
                    {
                        // After this error control does not return. It falls through to the
                        // sentinel attempt below.
                        LogManager.Error("CSRedisProvider", $"redis{HostName}/{Port} clinet init  failt。Error: {ex.Message}{ex.StackTrace}");
                    }
                }
                else
                {
                    // The host answered ICMP, but its Redis port did not accept a TCP connection.
                    LogManager.Info("CSRedisProvider", $"1003 host {HostName}/{Port} ping successed,port {Port} not open...............");
                }
            }
            else
            {
                LogManager.Info("CSRedisProvider", "1002  ping stand host" + HostName + " failt...............");
            }

            // Reached only when standalone mode did not return. canUseHost is filled but not read
            // afterwards.
            int canUseNum = 0;
            Dictionary<string, bool> canUseHost = new Dictionary<string, bool>();
            //尝试init cluster redis client
            string[] hosts = new string[] { HostID1, HostID2, HostID3 };
            int[] ports = new int[] { Port1, Port2, Port3 };
            LogManager.Info("CSRedisProvider", "1004 begin ping cluster host " + string.Join(",", hosts) + "  ports:" + string.Join(",", ports) + "...............");
            for (int i = 0; i < hosts.Length; i++)
            {
                // A sentinel counts only when both ICMP and TCP succeed. Example: redis1 and
                // redis2 reachable and redis3 down gives canUseNum 2, which is enough for sentinel
                // mode.
                if (Ping(hosts[i]) && EDoc2CacheManager.ValidateTcpIsConnection(hosts[i], ports[i]))
                {
                    canUseNum++;
                    // If two sentinels are configured with the same host and port, Add throws on
                    // the second one and the exception leaves this method. The worker loop's catch
                    // then logs it.
                    canUseHost.Add($"{hosts[i]}:{ports[i]}", true);
                }
            }
            LogManager.Info("CSRedisProvider", "1004 end ping cluster host " + string.Join(",", hosts) + "  ports:" + string.Join(",", ports) + "...............");
            // Sentinel mode needs at least two of the three sentinels reachable. With 0 or 1
            // reachable, no client is built on this pass.
            if (canUseNum > 1)
            {
                LogManager.Info("CSRedisProvider", "1005 begin init cluster redis client host " + string.Join(",", hosts) + "  ports:" + string.Join(",", ports) + "...............");
                try
                {
                    // In sentinel mode the master name goes where the host would be, and the
                    // sentinel list supplies the addresses. The HostID:Password form is not used
                    // here.
                    var connectionString = $"{RedisMasterName},defaultDatabase=0,poolsize={RedisPoolSize},ssl=false,preheat=false,writeBuffer=2097152";
                    if (!string.IsNullOrWhiteSpace(Password))
                    {
                        connectionString += ",password=" + Password;
                    }
                    if (!string.IsNullOrWhiteSpace(PoolReleaseInterval))
                    {
                        connectionString += ",poolreleaseinterval=" + PoolReleaseInterval;
                    }
                    if (!string.IsNullOrWhiteSpace(IdleTimeout))
                    {
                        connectionString += ",idletimeout=" + IdleTimeout;
                    }
                    if (!string.IsNullOrWhiteSpace(RedisPoolMinSize))
                    {
                        connectionString += ",poolminsize=" + RedisPoolMinSize;
                    }
                    // All three sentinels are passed to the client, including any that failed the
                    // reachability check above.
                    string[] sentinels = new string[] { $"{HostID1}:{Port1}", $"{HostID2}:{Port2}", $"{HostID3}:{Port3}" };
                    redisClient = new CSRedisClient(connectionString, sentinels);
                    // When this PING fails, RedisHelper is not initialised and nothing is logged,
                    // but redisClient still holds the new client.
                    if (redisClient.Ping())
                    {
                        global::RedisHelper.Initialization(redisClient);
                        LogManager.Info("CSRedisProvider", "9999 cluster redis client  init  successed hosts: " + string.Join(",", hosts) + "  ports:" + string.Join(",", ports) + "  pool size:" + RedisPoolSize + "...............");
                    }
                }
                catch (Exception ex)
                {
                    LogManager.Error("CSRedisProvider", "redis(master slave)  connection failt " + ex.Message + ex.StackTrace);
                }
            }
            else
            {
                LogManager.Info("CSRedisProvider", "1005 end ping cluster falit host " + string.Join(",", hosts) + "  ports:" + string.Join(",", ports) + "...............");
            }
            // The method returns true on every path, including when no client was created. Callers
            // cannot tell the result from the return value.
            return true;
        }
        /// <summary>
        /// Set once the worker is queued, so later calls in the same process do not start a second
        /// loop.
        /// </summary>
        public static bool isOpenRedisThread = false;

        /// <summary>
        /// Starts the decrypt-queue worker only if the main site reports decryption as enabled. If
        /// it is disabled at startup, no worker runs until this is called again.
        /// </summary>
        public static void InitDecrytRedisThread()
        {
            Console.WriteLine("开始验证是否开启加解密");
            // On a branch site this asks the main site. If the main site cannot be reached at
            // startup, decryption counts as disabled and no worker starts.
            bool isOpenDecrypt = RegionApi.IsEnableDecryption();
            Console.WriteLine("验证结果:" + isOpenDecrypt.ToString());
            LogManager.Info($"FileDecryptManagement.InitDecrytRedisThread.isOpenDecrypt={isOpenDecrypt}");
            // Both conditions must hold: decryption is enabled, and this method has not started a
            // loop yet in this process.
            if (isOpenDecrypt && !isOpenRedisThread)
            {
                isOpenRedisThread = true;
                // The work item occupies one thread-pool thread for the life of the process.
                ThreadPool.QueueUserWorkItem((obj) =>
                {
                    LogManager.Info("Redis线程启动");
                    // The loop never ends. It runs for the life of the process on a thread-pool
                    // thread.
                    while (true)
                    {
                        try
                        {
                            // BLPop then runs against whatever client redisClient holds. A client
                            // that cannot connect throws, and the catch below logs the error
                            // before the two-second sleep.
                            if (InitRedisClient())
                            {
                                // BLPop waits up to 5 seconds for a job. An empty wait gives an
                                // empty result, the deserializer returns the empty default list,
                                // and the loop just sleeps.
                                var str = redisClient.BLPop(5, DecryptRedisType.PreviewDecrypt);
                                List<FileDecryptInfo> fileDecryptInfoFromRedis = new List<FileDecryptInfo>();
                                Console.WriteLine("读取redis数据:" + str);
                                // One popped entry holds a JSON array, so several files can arrive
                                // in a single pop.
                                fileDecryptInfoFromRedis = JsonHelper.JosnDeserialize<List<FileDecryptInfo>>(str, fileDecryptInfoFromRedis);
                                // A null or empty result, such as after a pop that timed out, does
                                // nothing on this pass.
                                if (fileDecryptInfoFromRedis != null && fileDecryptInfoFromRedis.Any())
                                {
                                    foreach (var item in fileDecryptInfoFromRedis)
                                    {
                                        LogManager.Info($"FileDecryptManagement.InitDecrytRedisThread.FileVerId={item.FileVerId}");
                                        // When the job carries no file name, the file-version
                                        // extension from the local table stands in. Only the
                                        // extension is used later, through Path.GetExtension.
                                        if (string.IsNullOrEmpty(item.FileName))
                                        {
                                            // This reads _instance directly, so the fallback works
                                            // only on the main site after Instance has been
                                            // resolved. The branch loop uses QueryFileExtName
                                            // instead.
                                            var model = _instance.DataProviderManager.DmsFileVerDataProvider.Query(s => s.FileVerId == item.FileVerId).FirstOrDefault();
                                            item.FileName = model.FileVerExtName;
                                        }
                                        LogManager.Info($"扩展名-------" + item.FileName);
                                        // Order matters here. The file is copied from shared
                                        // storage first. Then the status is updated with the new
                                        // key. Only then is the shared copy deleted, so the source
                                        // exists until the new key is recorded.
                                        var path = SaveDecryptFile(item.FileVerId, Path.GetExtension(item.FileName), item.StoragePath);
                                        LogManager.Info($"FileDecryptManagement.InitDecrytRedisThread.保存转档文件");
                                        LogManager.Info($"FileDecryptManagement.InitDecrytRedisThread.UpdateDecryptStatus,storageKey={path}");
                                        // The job's own state, IP and error text are forwarded
                                        // together with the new key. The main site therefore
                                        // receives the key and the outcome in one update.
                                        UpdateDecryptStatus(item.FileVerId, item.DecryptIP, item.DecryptState, path, item.DecryptError);
                                        LogManager.Info($"FileDecryptManagement.InitDecrytRedisThread.DeleteSharedStorageFile,RegionId={item.RegionId}，StoragePath={item.StoragePath}");
                                        // The delete uses the job's StorageId, while
                                        // SaveDecryptFile read the file through the storage id in
                                        // SharedStorageId. The file removed here is the one at
                                        // item.StoragePath in the job's storage.
                                        DeleteSharedStorageFile(item.StorageId, item.StoragePath);

                                    }
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            // An exception on one job ends the whole pass, so the other jobs from
                            // that pop are not processed. The popped entry is not pushed back onto
                            // the list.
                            LogManager.Error("FileDecryptManagement.InitDecrytRedisThread", ex.Message + "\r\n" + ex.StackTrace);
                        }
                        // Waits two seconds after every pass, including failed ones, so an
                        // unreachable Redis is retried about every two seconds.
                        Thread.Sleep(2000);
                    }
                });
            }
        }

        /// <summary>
        /// Branch-site form of the worker. It does not check whether decryption is enabled or
        /// whether a worker is already running, so each call queues another loop.
        /// </summary>
        public static void RegionInitDecrytRedisThread()
        {
            // Writes only to the console before queuing. All later logging happens inside the
            // loop.
            Console.WriteLine("开始启动线程");
            ThreadPool.QueueUserWorkItem((obj) =>
            {
                LogManager.Info("Redis线程启动");
                while (true)
                {
                    try
                    {
                        // Each pass works as in the main-site loop: get a client, pop for up to 5
                        // seconds, process each job, then sleep two seconds.
                        if (InitRedisClient())
                        {
                            var str = redisClient.BLPop(5, DecryptRedisType.PreviewDecrypt);
                            List<FileDecryptInfo> fileDecryptInfoFromRedis = new List<FileDecryptInfo>();
                            Console.WriteLine("读取redis数据:" + str);
                            fileDecryptInfoFromRedis = JsonHelper.JosnDeserialize<List<FileDecryptInfo>>(str, fileDecryptInfoFromRedis);
                            if (fileDecryptInfoFromRedis != null && fileDecryptInfoFromRedis.Any())
                            {
                                foreach (var item in fileDecryptInfoFromRedis)
                                {
                                    LogManager.Info($"FileDecryptManagement.InitDecrytRedisThread.FileVerId={item.FileVerId}");
                                    if (string.IsNullOrEmpty(item.FileName))
                                    {
                                        // QueryFileExtName works on both site types. It asks the
                                        // main site for the version when this site has no
                                        // database.
                                        item.FileName = QueryFileExtName(item.FileVerId);
                                    }
                                    LogManager.Info($"扩展名-------" + item.FileName);
                                    // Copy, record, delete: the order is the same as in the
                                    // main-site loop. The shared copy stays in place until the new
                                    // key has been recorded.
                                    var path = SaveDecryptFile(item.FileVerId, Path.GetExtension(item.FileName), item.StoragePath);
                                    LogManager.Info($"FileDecryptManagement.RegionInitDecrytRedisThread.保存转档文件");
                                    LogManager.Info($"FileDecryptManagement.RegionInitDecrytRedisThread.UpdateDecryptStatus,storageKey={path}");
                                    UpdateDecryptStatus(item.FileVerId, item.DecryptIP, item.DecryptState, path, item.DecryptError);
                                    LogManager.Info($"FileDecryptManagement.RegionInitDecrytRedisThread.DeleteSharedStorageFile,RegionId={item.RegionId}，StoragePath={item.StoragePath}");
                                    DeleteSharedStorageFile(item.StorageId, item.StoragePath);

                                }
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        // Errors are logged under this loop's own name, and the loop carries on
                        // with the next pass.
                        LogManager.Error("FileDecryptManagement.RegionInitDecrytRedisThread", ex.Message + "\r\n" + ex.StackTrace);
                    }
                    Thread.Sleep(2000);
                }
            });
        }

        /// <summary>
        /// Reads the decrypted file from shared storage and saves it as a conversion file. Returns
        /// the new GUID that names it.
        /// </summary>
        public static string SaveDecryptFile(int fileVerId, string fileExtName, string SharedStoragePath)
        {
            int sharedStorageId;
            // SharedStorageId must be an integer. If it is missing or not a number, storage id 0
            // is used.
            if (!int.TryParse(Environment.GetEnvironmentVariable("SharedStorageId"), out sharedStorageId))
                sharedStorageId = 0;
            // The file agent is bound to this site and its TSAP address, so the shared file is
            // read through storage this site can reach.
            IEDoc2Region regionInfo = RegionConfig.CurrentRegion;
            IFileAgent fAgent = FA.FAInstance.Create(regionInfo, regionInfo.TSAP);
            LogManager.Info($"FileDecryptManagement.SaveDecryptFile准备获取共享流,regionInfo.TSAP={regionInfo.TSAP},sharedStorageId={sharedStorageId}");
            // The call blocks on the async open. A null stream is logged as length "0", and
            // SaveConversionFile then throws.
            var sharedFaStream = fAgent.OpenReadAsync(sharedStorageId, SharedStoragePath).Result;
            string fileLength = sharedFaStream == null ? "0" : sharedFaStream.Length.ToString();
            LogManager.Info($"FileDecryptManagement.SaveDecryptFile,streamLength=" + fileLength);
            // The GUID becomes both the stored file name and the returned key. SaveConversionFile
            // keeps it because it is not empty.
            string decryptfileName = Guid.NewGuid().ToString();
            string decrytGuid;
            try
            {
                decrytGuid = SaveConversionFile(fileVerId, fileExtName, sharedFaStream, decryptfileName);
            }
            finally
            {
                // The shared stream is disposed whether the save succeeds or throws. An exception
                // from the save still reaches the caller after the stream is disposed.
                sharedFaStream?.Dispose();
            }
            return decrytGuid;
        }

        /// <summary>
        /// Writes the stream to converted-file storage as "&lt;guid&gt;&lt;ext&gt;". Example: guid
        /// "6f1e…" with extension ".pdf" gives "6f1e….pdf". The returned GUID is the storage key
        /// callers keep.
        /// </summary>
        public static string SaveConversionFile(int fileVerId, string convFileExtName, System.IO.Stream fileStream, string guidString)
        {
            // An empty guid is replaced by a new one, so on success the returned key is never
            // empty.
            if (string.IsNullOrEmpty(guidString))
            {
                guidString = Guid.NewGuid().ToString();
            }

            if (fileStream == null)
            {
                // This check sits outside the try block. The exception reaches the caller as it
                // is, without the wrapping applied below.
                throw new Exception(string.Format("ConversionStorage.SaveConversionFile Error,fileStream == null"));
            }
            bool succ = false;
            try
            {
                if (string.IsNullOrEmpty(guidString))
                {
                    guidString = Guid.NewGuid().ToString();
                }
                const FileStorageType fileStorageType = FileStorageType.ConvertedFileStorage;
                // A file-version id must be positive. Zero or a negative id fails before any
                // storage is touched.
                if (fileVerId <= 0)
                {
                    // Thrown inside the try, so the caller receives it wrapped in the catch's
                    // message.
                    throw new Exception("ConversionStorage.SaveConversionFile fail,FileVerId is isvalid,FileVerId=" + fileVerId);
                }
                IEDoc2Region regionInfo = RegionConfig.CurrentRegion;
                IFileAgent FileAgent = FA.FAInstance.Create(regionInfo, regionInfo.TSAP);
                // Asks for this site's converted-file rule. On a branch site the rule is null when
                // the main site reports a non-zero result. Reading RuleStorageCode then throws,
                // and the catch below wraps the error.
                var storageRule = RegionApi.GegRegionStorageRule(regionInfo.RegionId, FileStorageType.ConvertedFileStorage);
                // A non-zero rule code is only logged. The write then goes on with whatever
                // platform and storage id the rule holds.
                if (storageRule.RuleStorageCode != 0)
                {
                    LogManager.Error("InitTempFile", "未找到可用存储，初始化模板失败");
                }
                // The extension is appended as given, with no dot added. Example: guid "g" with
                // "pdf" gives "gpdf", while ".pdf" gives "g.pdf".
                string fileFullName = string.Format("{0}{1}", guidString, convFileExtName);
                // The declared size is the full stream length, so the stream must support Length.
                FAInput fAInput_c = new FAWriteFileInput(fileVerId, fileStorageType, new RuleStorageResult() { RegionId = regionInfo.RegionId, RegionType = regionInfo.RegionType, RegionUrl = regionInfo.RegionServer, StoragePlatform = storageRule.StoragePlatform, StorageId = storageRule.StorageId }, fileFullName, "", "", fileStream.Length);
                if (fAInput_c == null)
                {
                    throw new Exception("ConversionStorage.SaveConversionFile fail,fAInput == null");
                }
                // Disposing the write stream ends the upload. Success is marked only after the
                // using block exits.
                using (Stream localStm = FileAgent.OpenWriteAsync(fAInput_c).Result)
                {
                    byte[] localBytes;
                    int n = 0;
                    // The copy starts from the stream's current Position, not from 0. A stream
                    // already read part of the way is copied only from there on.
                    while (fileStream.Position < fileStream.Length)
                    {
                        // Copies in chunks of at most 5 MiB (5242880). Example: a 12 MiB stream is
                        // written as 5, 5 and 2 MiB.
                        var wlocalLen = (int)Math.Min(fileStream.Length - fileStream.Position, 5242880L);
                        localBytes = new byte[wlocalLen];
                        // Position moves forward by n after each read, and that ends the loop once
                        // Position reaches Length.
                        n = fileStream.Read(localBytes, 0, wlocalLen);
                        // Writes n, the bytes actually read, which can be fewer than requested.
                        localStm.Write(localBytes, 0, n);

                    }
                    FAStream fALocalStream = localStm as FAStream;
                    if (fALocalStream != null)
                    {
                        int localDirId = fALocalStream.DirId;
                    }
                }
                // Reached only when the write stream was disposed without error.
                succ = true;
            }
            catch (Exception ex)
            {
                succ = false;
                // Every failure inside the try, including those thrown above, becomes a new
                // Exception. Its message holds the original's full ToString, and the original is
                // not kept as InnerException.
                throw new Exception(string.Format("SaveConversionFile fail,{0}", ex.ToString()));
            }

            if (!succ)
                return string.Empty;
            return guidString;
        }
        /// <summary>
        /// 删除共享存储下的文件
        /// </summary>
        /// <param name="StorageId"></param>
        /// <param name="StorageKey"></param>
        public static int DeleteSharedStorageFile(int StorageId, string StorageKey)
        {
            // Returns 0 on every path, including errors, which are only logged. Callers cannot
            // tell from the value whether anything was deleted.
            try
            {

                IEDoc2Region regionInfo = RegionConfig.CurrentRegion;
                IFileAgent fAgent = FA.FAInstance.Create(regionInfo, regionInfo.TSAP);
                // Waits for the existence check by blocking on Result. A key with no file skips
                // the delete and still returns 0.
                Task<bool> existResult = fAgent.ExistsFileAsync(StorageId, StorageKey);

                if (existResult.Result)
                    fAgent.DeleteFileAsync(StorageId, StorageKey);
                return 0;

            }
            catch (Exception e)
            {
                LogManager.Error("DeleteSharedStorageFile", e.Message + "\r\n" + e.StackTrace);
                return 0;
            }

        }
        #region EDoc2Application
        /// <summary>
        /// Public and settable, so code outside this class can supply the instance. Instance
        /// resolves it only while the field is still null.
        /// </summary>
        public static IEDoc2Instance _instance;
        /// <summary>
        /// Resolved only on the main site. On a branch site this stays null, so every Instance use
        /// must be inside a Primary check.
        /// </summary>
        public static IEDoc2Instance Instance
        {
            get
            {
                if (_instance == null)
                {
                    if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
                    {
                        // Looks up the instance registered as "default". If the lookup leaves it
                        // null, the next read of Instance tries again.
                        EDoc2Application.UniqueApplication.GetEDoc2Instance("default", out _instance);
                    }
                }
                return _instance;
            }
        }


        /// <summary>
        /// The main site builds the agent on its local instance. A branch site builds one that
        /// targets the main site's URL.
        /// </summary>
        public static IFileAgent CreateFileAgent()
        {
            if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
            {
                return FileAgentBase.Create(FA.FAInstance, Instance);
            }
            else
            {
                return FA.FAInstance.Create(RegionConfig.CurrentRegion, RegionConfig.PrimaryUrl);
            }
        }
        #endregion

        #region FAInput 转换
        /// <summary>
        /// Reads the "faInput" request value. Returns null when it is absent or cannot be parsed.
        /// </summary>
        public static FAInput DeserializeToFAInputObject(Type type = null)
        {
            if (type == null)
            {
                type = typeof(FAInput);
            }
            var faInput = PageHelper.GetRequestValue("faInput");
            if (!string.IsNullOrEmpty(faInput))
            {
                try
                {
                    // The first parse fills only the fields FAInput itself has, such as FileVerId,
                    // FileStorageType, RuleStorageResult and FileName. The rebuilt objects below
                    // take these fields from it.
                    FAInput faInputObj = Newtonsoft.Json.JsonConvert.DeserializeObject<FAInput>(faInput);
                    // Only the simple type name is compared. Any requested type other than these
                    // two returns the plain FAInput parse.
                    string typeName = type.Name;
                    // A plain FAInput parse drops the fields that belong only to derived types.
                    // For the copy and write types those fields are re-read from the raw JSON and
                    // the object is rebuilt.
                    if (typeName == "FAWriteFileInput" || typeName == "FACopyFileInput")
                    {
                        JObject obj = JObject.Parse(faInput);
                        if (typeName == "FACopyFileInput")
                        {
                            int targetFileVerId = 0;
                            string token = string.Empty;
                            if (obj["TargetFileVerId"] != null)
                            {
                                // A missing or non-numeric TargetFileVerId stays 0. The token is
                                // read but not passed to the rebuilt object.
                                int.TryParse(obj["TargetFileVerId"].ToString(), out targetFileVerId);
                            }
                            if (obj["Token"] != null)
                            {
                                token = obj["Token"].ToString();
                            }
                            // The copy input is rebuilt from the base fields plus the target
                            // version id.
                            faInputObj = new FACopyFileInput(faInputObj.FileVerId, targetFileVerId, faInputObj.FileStorageType, faInputObj.RuleStorageResult);
                        }
                        else if (typeName == "FAWriteFileInput")
                        {
                            string fileMd5 = string.Empty;
                            string headMd5 = string.Empty;
                            if (obj["FileMd5"] != null)
                            {
                                fileMd5 = obj["FileMd5"].ToString();
                            }
                            if (obj["HeadMd5"] != null)
                            {
                                headMd5 = obj["HeadMd5"].ToString();
                            }
                            long fileSize = 0;
                            if (obj["FileSize"] != null)
                            {
                                // A missing or non-numeric FileSize stays 0.
                                long.TryParse(obj["FileSize"].ToString(), out fileSize);
                            }
                            // Example: faInput with FileMd5 "a1", no HeadMd5 and FileSize "2048"
                            // is rebuilt as a write input with fileMd5 "a1", headMd5 "" and
                            // fileSize 2048.
                            faInputObj = new FAWriteFileInput(faInputObj.FileVerId, faInputObj.FileStorageType, faInputObj.RuleStorageResult, faInputObj.FileName, fileMd5, headMd5, fileSize);
                        }
                    }
                    return faInputObj;
                }
                catch (Exception ex)
                {
                    // Parse errors are logged with an empty category, and the method then returns
                    // null.
                    LogManager.Error("", ex.StackTrace + "--" + ex.Message);
                }
            }
            return null;
        }
        #endregion

        #region RegionApi调用辅助
        /// <summary>
        /// Logs a failed main-site call with every parameter except "token", so tokens never reach
        /// the log. It does nothing when Dict is present.
        /// </summary>
        internal static void ApiResultDictPaser(ApiResult result, IDictionary<string, string> parameter, string from)
        {
            if (result.Dict == null)
            {
                // 分站API访问错误信息，日志记录
                string parasJoin = string.Empty;
                if (parameter.Count > 0)
                {
                    foreach (string key in parameter.Keys)
                    {
                        if (key == "token")
                        {
                            continue;
                        }
                        // Example: module DecryptManager, fun GetDecryptStatus and fileVerId 5
                        // give
                        // "parameter[module]=DecryptManager,parameter[fun]=GetDecryptStatus,parameter[fileVerId]=5,"
                        // with the trailing comma kept.
                        parasJoin += "parameter[" + key + "]=" + parameter[key] + ",";
                    }
                }

                // The category is the caller's name plus a fixed suffix. A null RawData is logged
                // as an empty string.
                LogManager.Error(from + "----请求主服务接口失败", result.RawData ?? "", "parasJoin=" + parasJoin + ",PrimaryUrl:" + RegionConfig.PrimaryUrl);
            }
        }
        #endregion

        #region 通过token和fileId获取文件转档类
        /// <summary>
        /// 获取文件转档类
        /// </summary>
        /// <param name="token"></param>
        /// <param name="fileId"></param>
        /// <param name="fileVerId"></param>
        /// <param name="atFileVerId">当文件不存在而文件版本存在的情况下</param>
        /// <param name="requiredPerm"></param>
        /// <returns></returns>
        public static IEDoc2FileConversion GetFileConversion(string token, int fileId, int fileVerId, int atFileVerId, int requiredPerm, int browserPlatform)
        {
            // Both paths start from null. On the main site the out value of the management call is
            // returned, and that call's own result code is not looked at.
            IEDoc2FileConversion fileConvert = null;
            if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
            {
                Instance.DocumentManagement.GetFileConversion(token, fileId, fileVerId, atFileVerId, requiredPerm, browserPlatform, out fileConvert);
            }
            else
            {
                IDictionary<string, string> parameter = new Dictionary<string, string>();
                parameter.Add("module", "ConversionManager");
                parameter.Add("fun", "GetFileConversion");
                parameter.Add("token", token);
                parameter.Add("fileId", fileId.ToString());
                parameter.Add("fileVerId", fileVerId.ToString());
                parameter.Add("atFileVerId", atFileVerId.ToString());
                parameter.Add("requiredPerm", requiredPerm.ToString());
                parameter.Add("browserPlatform", browserPlatform.ToString());
                // Token, ids, required permission and browser platform are all forwarded unchanged
                // as text.
                ApiResult result = ApiRequest.Post(RegionConfig.PrimaryUrl, ControllerName, parameter, true);
                // A blank "conversion" value gives null. A missing key also leaves the result
                // null.
                if (result.Dict.TryGetValue("conversion", out object value))
                {
                    if (value == null || string.IsNullOrWhiteSpace(value.ToString()))
                    {
                        return null;
                    }
                    fileConvert = JsonConvert.DeserializeObject<IEDoc2FileConversion>(value.ToString());
                }
            }
            return fileConvert;
        }
        #endregion
        /// <summary>
        /// 获取文件转档类
        /// </summary>
        /// <param name="token"></param>
        /// <param name="fileId"></param>
        /// <param name="fileVerId"></param>
        /// <param name="requiredPerm"></param>
        /// <returns></returns>
        public static IEDoc2FileConversion GetFileConversion(string token, int fileId, int fileVerId, int requiredPerm, int browserPlatform)
        {
            // Passes 0 for atFileVerId and forwards everything else unchanged to the full
            // overload.
            return GetFileConversion(token, fileId, fileVerId, 0, requiredPerm, browserPlatform);
        }

        #region 附件转档专用
        /// <summary>
        /// On a branch site this returns false when the reply has no result key. Unlike most calls
        /// here, the result value is boolean text, not a numeric code.
        /// </summary>
        public static bool CheckMsgAttachIsCanPreviewAndDownload(string token, int msgId, int userId, int attachId, int msgType)
        {
            bool flag = false;
            if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
            {
                flag = Instance.MessageManagement.CheckMsgAttachIsCanPreviewAndDownload(token, msgId, userId, attachId, msgType);
            }
            else
            {
                IDictionary<string, string> parameter = new Dictionary<string, string>();
                parameter.Add("module", "ConversionManager");
                parameter.Add("fun", "CheckMsgAttachIsCanPreviewAndDownload");
                parameter.Add("token", token);
                parameter.Add("msgId", msgId.ToString());
                parameter.Add("userId", userId.ToString());
                parameter.Add("attachId", attachId.ToString());
                parameter.Add("msgType", msgType.ToString());

                ApiResult result = ApiRequest.Post(RegionConfig.PrimaryUrl, ControllerName, parameter, true);
                if (result.Dict.TryGetValue("result", out object nresult))
                {
                    // bool.Parse throws on any text other than True or False, in any letter case.
                    flag = bool.Parse(nresult.ToString());
                }
            }
            return flag;
        }
        #endregion
        /// <summary>
        /// Returns a new, empty ConverterItem unless a value is found. On the main site the out
        /// argument replaces it with whatever the management call sets.
        /// </summary>
        public static ConverterItem GetConfigItem(string token, string type)
        {
            ConverterItem item = new ConverterItem();
            if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
            {
                Instance.ConversionManagement.GetConfigItem(token, type, out item);
            }
            else
            {
                IDictionary<string, string> parameter = new Dictionary<string, string>();
                parameter.Add("module", "ConversionManager");
                // The branch site calls the "GetConfigItem2" handler. It returns a new, empty
                // ConverterItem unless "result" is 0 and "data" is present.
                parameter.Add("fun", "GetConfigItem2");
                // ToString on a null token or type throws before any request is sent.
                parameter.Add("token", token.ToString());
                parameter.Add("type", type.ToString());

                ApiResult result = ApiRequest.Post(RegionConfig.PrimaryUrl, ControllerName, parameter, true);
                if (result.Dict.TryGetValue("result", out object nresult))
                {
                    if (int.Parse(nresult.ToString()) == 0)
                    {
                        if (result.Dict.TryGetValue("data", out object data))
                        {
                            // When result is 0, data is JSON text that is read into a
                            // ConverterItem.
                            item = JsonConvert.DeserializeObject<ConverterItem>(data.ToString());
                        }
                    }
                }
            }
            return item;
        }

        #region 在内网分站，调用主站Api获取站点

        /// <summary>
        /// 在内网分站，调用主站Api获取站点
        /// </summary>
        /// <param name="regionId">站点id</param>
        /// <returns>站点信息</returns>
        public static IEDoc2Region GetRegionById(int regionId)
        {
            // Starts null, which is what both paths return when no region is found.
            IEDoc2Region region = null;
            if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
            {
                Instance.RegionManagement.GetRegionById(regionId, out region);
            }
            else
            {
                IDictionary<string, string> parameter = new Dictionary<string, string>();
                parameter.Add("module", "RegionManager");
                parameter.Add("fun", "GetRegionById");
                parameter.Add("regionId", regionId.ToString());
                try
                {
                    ApiResult aresult = ApiRequest.Post(RegionConfig.PrimaryUrl, ControllerName, parameter, true);
                    // This is the only branch-site lookup here that checks Dict and catches
                    // errors. On any failure it logs and returns null.
                    if (aresult.Dict != null)
                    {
                        if (aresult.Dict.TryGetValue("result", out object nResult))
                        {
                            // A result that is not a number makes int.Parse throw. The catch below
                            // logs that like any other failure.
                            if (int.Parse(nResult.ToString()) == 0)
                            {
                                if (aresult.Dict.TryGetValue("region", out object data))
                                {
                                    region = JsonConvert.DeserializeObject<IEDoc2Region>(data.ToString());
                                }
                            }
                            else
                            {
                                // A non-zero code is logged together with the region id and
                                // PrimaryUrl, and region stays null.
                                LogManager.Error("GetRegionById", string.Format("regionId：{0},PrimaryUrl:{1}", regionId, RegionConfig.PrimaryUrl), "nResult:" + nResult?.ToString());
                            }
                        }
                    }
                    else
                    {
                        // A missing Dict means the reply could not be parsed, so its raw text is
                        // logged instead.
                        LogManager.Error("GetRegionById", string.Format("regionId：{0},PrimaryUrl:{1}", regionId, RegionConfig.PrimaryUrl), aresult.RawData);
                    }
                }
                catch (Exception ex)
                {
                    LogManager.Error("GetRegionById", string.Format("regionId：{0},PrimaryUrl:{1} --- {2}", regionId, RegionConfig.PrimaryUrl, ex.Message), ex.ToString());
                }
            }
            return region;
        }
        #endregion
        /// <summary>
        /// Returns the thumbnail GUID text, or an empty string when none is known.
        /// </summary>
        public static string GetFileThumbnailByFileId(int fileId)
        {
            string guid = "";
            if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
            {
                guid = Instance.DocumentManagement.GetFileThumbnailByFileId(fileId);
            }
            else
            {
                IDictionary<string, string> parameter = new Dictionary<string, string>();
                parameter.Add("module", "FileManager");
                parameter.Add("fun", "GetFileThumbnailByFileId");
                parameter.Add("fileId", fileId.ToString());
                ApiResult result = ApiRequest.Post(RegionConfig.PrimaryUrl, ControllerName, parameter, true);
                if (result.Dict.TryGetValue("guidstring", out object nresult))
                {
                    // A null value gives an empty string rather than null.
                    guid = nresult == null ? "" : nresult.ToString();
                }
            }
            return guid;
        }
        public static IEDoc2StorageDirectory GetStorageDirectory(int dirId)
        {
            // Both paths start from an empty object, so the caller gets a non-null value when the
            // main site returns no "dic".
            IEDoc2StorageDirectory sDirectory = new IEDoc2StorageDirectory();
            if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
            {
                // The out argument replaces the empty object with whatever the management call
                // sets.
                Instance.StorageManagement.GetStorageDirectory(dirId, out sDirectory);
            }
            else
            {
                IDictionary<string, string> parameter = new Dictionary<string, string>();
                parameter.Add("module", "StorageManager");
                parameter.Add("fun", "GetStorageDirectory");
                parameter.Add("dirId", dirId.ToString());

                ApiResult result = ApiRequest.Post(RegionConfig.PrimaryUrl, ControllerName, parameter, true);
                // The directory is read only when result is 0 and the dic key is present. The dic
                // value is JSON text.
                if (result.Dict.TryGetValue("result", out object nResult) && int.Parse(nResult.ToString()) == 0)
                {
                    if (result.Dict.TryGetValue("dic", out object data))
                    {
                        sDirectory = JsonConvert.DeserializeObject<IEDoc2StorageDirectory>(data.ToString());
                    }
                }
            }
            return sDirectory;
        }

        /// <summary>
        /// Returns 0 when no region is found. On a branch site that covers every reply whose result
        /// is not 0.
        /// </summary>
        public static int GetFileRegionIdByFileVerId(int fileVerId)
        {
            int regionId = 0;
            if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
            {
                // On the main site the out value is returned, and the call's result code is not
                // looked at.
                Instance.ConversionManagement.GetFileRegionIdByFileVerId(fileVerId, out regionId);
            }
            else
            {
                IDictionary<string, string> parameter = new Dictionary<string, string>()
                {
                    { "module", "ConversionManager" },
                    { "fun", "GetFileRegionIdByFileVerId" },
                    { "fileVerId", fileVerId.ToString() }
                };

                ApiResult result = ApiRequest.Post(RegionConfig.PrimaryUrl, ControllerName, parameter, true);
                if (result.Dict.TryGetValue("result", out object nResult) && int.Parse(nResult.ToString()) == 0)
                {
                    if (result.Dict.TryGetValue("data", out object data))
                    {
                        // A non-numeric value leaves the region id at 0.
                        int.TryParse(data.ToString(), out regionId);
                    }
                }
            }
            return regionId;
        }



        /// <summary>
        /// Returns a new, empty entity unless a record is found, so callers get a non-null value.
        /// </summary>
        public static DmsFileVerGuidDataEntity GetFileVerGuid(string convKey)
        {
            DmsFileVerGuidDataEntity model = new DmsFileVerGuidDataEntity();
            if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
            {
                Instance.EDoc2Managers.EDoc2FileVerManager.GetFileVerGuid(convKey, out model);
            }
            else
            {
                // convKey.ToString() throws for a null key before any request is sent. This call
                // goes to FileManager, while the overload that also takes a version id goes to
                // ConversionManager.
                IDictionary<string, string> parameter = new Dictionary<string, string>()
                {
                    { "module", "FileManager" },
                    { "fun", "GetFileVerGuid" },
                    { "convKey", convKey.ToString()}
                };

                ApiResult result = ApiRequest.Post(RegionConfig.PrimaryUrl, ControllerName, parameter, true);
                if (result.Dict.TryGetValue("result", out object nResult) && int.Parse(nResult.ToString()) == 0)
                {
                    if (result.Dict.TryGetValue("data", out object data))
                    {
                        // The data value is JSON text that is read into the entity. Fields missing
                        // from it keep their defaults.
                        model = JsonConvert.DeserializeObject<DmsFileVerGuidDataEntity>(data.ToString());
                    }
                }
            }

            return model;
        }
        /// <summary>
        /// Looks up the record by both version id and conversion key. It returns an empty entity
        /// when the reply's result is not 0 or data is missing.
        /// </summary>
        public static DmsFileVerGuidDataEntity GetFileVerGuidByGuidAndFileVerId(int fileVerId, string convKey)
        {
            DmsFileVerGuidDataEntity model = new DmsFileVerGuidDataEntity();
            if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
            {
                Instance.EDoc2Managers.EDoc2FileVerManager.GetFileVerGuidByGuidAndFileVerId(fileVerId, convKey, out model);
            }
            else
            {
                IDictionary<string, string> parameter = new Dictionary<string, string>()
                {
                    { "module", "ConversionManager" },
                    { "fun", "GetFileVerGuidByGuidAndFileVerId" },
                    { "fileVerId", fileVerId.ToString()},
                    { "convKey", convKey.ToString()}
                };

                ApiResult result = ApiRequest.Post(RegionConfig.PrimaryUrl, ControllerName, parameter, true);
                if (result.Dict.TryGetValue("result", out object nResult) && int.Parse(nResult.ToString()) == 0)
                {
                    if (result.Dict.TryGetValue("data", out object data))
                    {
                        model = JsonConvert.DeserializeObject<DmsFileVerGuidDataEntity>(data.ToString());
                    }
                }
            }

            return model;
        }

        /// <summary>
        /// Has no return value. On a branch site the main site's reply is not read, so a failed
        /// request is not reported.
        /// </summary>
        public static void DeleteFileThumbnailByFileId(int fileId)
        {
            if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
            {
                // The instance id 1 is fixed here, and the branch site sends the same value.
                Instance.ConversionManagement.DeleteFileThumbnailByFileId(1, fileId);
            }
            else
            {
                IDictionary<string, string> parameter = new Dictionary<string, string>()
                {
                    { "module", "ConversionManager" },
                    { "fun", "DeleteFileThumbnailByFileId" },
                    { "fileId", fileId.ToString()},
                    { "instanceId", 1.ToString()}
                };
                ApiRequest.Post(RegionConfig.PrimaryUrl, ControllerName, parameter, true);

            }
        }

        /// <summary>
        /// Forwards the thumbnail task with region, file, version and extension. As in
        /// DeleteFileThumbnailByFileId, the reply is not read. fileExtName.ToString() throws for
        /// null before any request.
        /// </summary>
        public static void ReAddThumbnailTask(int regionId, int fileId, int fileVerId, string fileExtName)
        {
            if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
            {
                Instance.ConversionManagement.ReAddThumbnailTask(regionId, fileId, fileVerId, fileExtName);
            }
            else
            {
                IDictionary<string, string> parameter = new Dictionary<string, string>()
                {
                    { "module", "ConversionManager" },
                    { "fun", "ReAddThumbnailTask" },
                    { "regionId", regionId.ToString()},
                    { "fileId", fileId.ToString()},
                    { "fileVerId", fileVerId.ToString()},
                    { "fileExtName", fileExtName.ToString()}
                };
                ApiRequest.Post(RegionConfig.PrimaryUrl, ControllerName, parameter, true);

            }
        }

        /// <summary>
        /// Tells the given branch site to apply a watermark through its Preview endpoint. Any
        /// non-empty response text counts as a failure and is logged.
        /// </summary>
        public static void LoaDingWaterMark(string token, string urlBranch, int folderId, int fileVerId, int fileId, string convType, string convKey, int browserPlatform)
        {
            // Every argument goes to the branch site as a request parameter. convType and convKey
            // are sent as given, including null.
            IDictionary<string, string> parameter = new Dictionary<string, string>()
            {
                { "token", token},
                { "folderId", folderId.ToString()??"" },
                { "fileVerId", fileVerId.ToString()??""},
                {"fileId",fileId.ToString()??""},
                { "convType", convType},
                { "convKey", convKey},
                { "browserPlatform", browserPlatform.ToString()??""}
            };
            // The request goes to the urlBranch passed in, not to PrimaryUrl. It uses WebApiGet
            // instead of the Post used elsewhere in this class.
            string msg = IntegrationRequest.WebApiGet(urlBranch + "/Preview/LoaDingWaterMark", parameter, Encoding.UTF8, "", "Mozilla/5.0 (Windows NT 10.0; WOW64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/63.0.3239.132 Safari/537.36");
            if (!string.IsNullOrEmpty(msg))
            {
                // The log entry holds the file id and the whole response text.
                LogManager.Error("通知加水印失败", $"fileId"+fileId+"|msg:"+ msg);
            }
        }

        /// <summary>
        /// Posts to the region URL passed in, not to the main site. The result starts at 1, so
        /// anything except a reply with Code 0 and "result" 0 counts as failure.
        /// </summary>
        public static (string msg, int result, long fileSize) RegionExtractCompressedFile(int folderId, string fileName, string token, string key, string password, FAInput faInput, string regionUrl, IEDoc2FileVer fileVer, EDoc2FileStorageInfo fileStorageInfo, bool isDownFile, int maxDownCount)
        {
            // Complex arguments travel as JSON strings: faInput, fileVer and fileStorageInfo are
            // each serialized. The flag and the count go as text, such as "True" and "5".
            IDictionary<string, string> parameter = new Dictionary<string, string>();
            parameter.Add("module", "ConversionManager");
            parameter.Add("fun", "RegionExtractCompressedFile");
            parameter.Add("folderId", folderId.ToString());
            parameter.Add("fileName", fileName);
            parameter.Add("token", token);
            parameter.Add("key", key);
            parameter.Add("password", password);
            parameter.Add("faInput", JsonConvert.SerializeObject(faInput));
            parameter.Add("fileVer", JsonConvert.SerializeObject(fileVer));
            parameter.Add("fileStorageInfo", JsonConvert.SerializeObject(fileStorageInfo));
            parameter.Add("isDownFile", isDownFile.ToString());
            parameter.Add("maxDownCount", maxDownCount.ToString());
            ApiResult result = ApiRequest.Post(regionUrl, ControllerName, parameter, true);

            int nResult = 1;
            string info = "";
            long fileSize = 0;
            // A null result or a Code other than 0 keeps the defaults, which gives ("", 1, 0).
            if (result != null && result.Code == 0)//自定义code，0表示成功
            {
                if (result.Dict.TryGetValue("result", out object data) && data != null)
                {
                    // Example: result 0 with fileSize "2048" gives ("", 0, 2048). Result 3 with
                    // reason "bad" gives ("bad", 3, 0).
                    nResult = int.Parse(data.ToString());
                    // The file size is read only on success. The "reason" text is read only on
                    // failure.
                    if (nResult == 0)
                    {
                        if (result.Dict.TryGetValue("fileSize", out object data1) && data1 != null)
                        {
                            // A size that is not a number leaves 0.
                            long.TryParse(data1.ToString(), out fileSize);
                        }
                    }
                    else
                    {
                        if (result.Dict.TryGetValue("reason", out object data2) && data2 != null)
                        {
                            info = data2.ToString();
                        }
                    }
                }
            }
            return (info, nResult, fileSize);
        }
        #region IEDoc2File/IEDoc2FileVer 相关
        /// <summary>
        /// Returns null when the file is not found. The branch path checks no result code and
        /// deserializes whatever the file key holds.
        /// </summary>
        public static IEDoc2File GetFileById(int fileId)
        {
            IEDoc2File file = null;
            if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
            {
                // The management call's result code is not looked at; only the out file is
                // returned.
                Instance.DocumentManagement.GetFileById(fileId, out file);               
            }
            else
            {
                IDictionary<string, string> parameter = new Dictionary<string, string>();
                parameter.Add("module", "FileManager");
                parameter.Add("fun", "GetFileById");
                parameter.Add("fileId", fileId.ToString());
                ApiResult result = ApiRequest.Post(RegionConfig.PrimaryUrl, ControllerName, parameter, true);
                if (result.Dict.TryGetValue("file", out object nresult))
                {
                    file = JsonConvert.DeserializeObject<IEDoc2File>(nresult.ToString());
                }
            }
            return file;

        }
        /// <summary>
        /// Returns null unless the version is found. On a branch site the reply must carry result 0
        /// and a fileVer key.
        /// </summary>
        public static IEDoc2FileVer GetFileVerById(int fileVerId)
        {
            IEDoc2FileVer fileVer = null;
            if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
            {
                Instance.DocumentManagement.GetFileVerById(fileVerId, out fileVer);
            }
            else
            {
                IDictionary<string, string> parameter = new Dictionary<string, string>();
                parameter.Add("module", "FileManager");
                parameter.Add("fun", "GetFileVerById");
                // This call sends no token. The caller needs no session for it.
                parameter.Add("fileVerId", fileVerId.ToString());
                ApiResult result = ApiRequest.Post(RegionConfig.PrimaryUrl, ControllerName, parameter, true);
                if (result.Dict.TryGetValue("result", out object nResult))
                {
                    if (int.Parse(nResult.ToString()) == 0)
                    {

                        if (result.Dict.TryGetValue("fileVer", out object nresult))
                        {
                            // The fileVer value is JSON text that is read into an IEDoc2FileVer.
                            fileVer = JsonConvert.DeserializeObject<IEDoc2FileVer>(nresult.ToString());
                        }
                    }
                }
            }
            return fileVer;
        }
        /// <summary>
        /// Undoes the creation of a file version. The main site calls UndoCreateFileVer, and the
        /// branch site calls the FileManager DeleteFileVer handler.
        /// </summary>
        public static int DeleteFileVer(string token, int fileVerId, int fileType)
        {
            int nResult = (int)EDocErrorCode.Unsuccessful;
            // A file-version id of 0 returns Unsuccessful without any call. On the main site the
            // undo result is returned.
            if (fileVerId != 0)
            {
                if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
                {
                    nResult = Instance.DocumentManagement.UndoCreateFileVer(token, fileVerId, fileType);
                }
                else
                {
                    IDictionary<string, string> parameter = new Dictionary<string, string>();
                    parameter.Add("module", "FileManager");
                    parameter.Add("fun", "DeleteFileVer");
                    parameter.Add("token", token);
                    parameter.Add("fileVerId", fileVerId.ToString());
                    parameter.Add("fileType", fileType.ToString());
                    ApiResult result = ApiRequest.Post(RegionConfig.PrimaryUrl, ControllerName, parameter, true);
                    // The main site's code is returned as it is. A reply without result keeps
                    // Unsuccessful.
                    if (result.Dict.TryGetValue("result", out object nresult))
                    {
                        nResult = int.Parse(nresult.ToString());
                        return nResult;
                    }
                }
            }
            return nResult;
        }
        /// <summary>
        /// Removes a file by id only while it is still uploading. A fileId of 0 returns
        /// Unsuccessful without any call.
        /// </summary>
        public static int UndoCreateFile(string token, int fileId)
        {
            int nResult = (int)EDocErrorCode.Unsuccessful;
            if (fileId != 0)
            {
                if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
                {
                    // If the file is found but not uploading, this lookup's code becomes the
                    // return value. A finished file therefore reports the lookup result and stays
                    // in place.
                    nResult = Instance.DocumentManagement.GetFileById(token, fileId, out IEDoc2File file);
                    // Only a file still in the Uploading state is undone, so a finished file is
                    // never removed by this call.
                    if (file != null && file.FileState == (int)EDoc2FileStatus.Uploading)
                    {
                        int fileId1 = file.FileId;
                        nResult = Instance.DocumentManagement.UndoCreateFile(token, fileId1);
                    }
                }
                else
                {
                    // The branch request sends only the file id, without a token, to the WebClient
                    // UndoCreateFileByFileId handler.
                    IDictionary<string, string> parameter = new Dictionary<string, string>();
                    parameter.Add("module", "WebClient");
                    parameter.Add("fun", "UndoCreateFileByFileId");
                    parameter.Add("fileId", fileId.ToString());
                    ApiResult result = ApiRequest.Post(RegionConfig.PrimaryUrl, ControllerName, parameter, true);
                    if (result.Dict.TryGetValue("result", out object nresult))
                    {

                        nResult = int.Parse(nresult.ToString());
                        return nResult;
                    }

                }
            }
            return nResult;
        }
        /// <summary>
        /// 撤销新建
        /// </summary>
        /// <param name="token"></param>
        /// <param name="folderId"></param>
        /// <param name="fileName"></param>
        public static int UndoCreateFile(string token, int folderId, string fileName)
        {
            // Follows the same rule as the id overload, but finds the file by name within the
            // folder.
            int nResult = (int)EDocErrorCode.Unsuccessful;
            // Both a folder id and a non-empty file name are needed. Otherwise nothing is called.
            if (folderId != 0 && !string.IsNullOrEmpty(fileName))
            {
                if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
                {
                    // Example: folder 10 holding an uploading "a.docx" gets it undone. The same
                    // name after the upload has finished keeps GetFileByName's code and is left
                    // alone.
                    nResult = Instance.DocumentManagement.GetFileByName(token, folderId, fileName, out IEDoc2File file);
                    if (file != null && file.FileState == (int)EDoc2FileStatus.Uploading)
                    {
                        int fileId = file.FileId;
                        nResult = Instance.DocumentManagement.UndoCreateFile(token, fileId);
                    }
                }
                else
                {

                    IDictionary<string, string> parameter = new Dictionary<string, string>();
                    parameter.Add("module", "WebClient");
                    parameter.Add("fun", "UndoCreateFile");
                    parameter.Add("folderId", folderId.ToString());
                    parameter.Add("fileName", fileName);
                    // The branch request sends the folder id and the name, without a token.
                    ApiResult result = ApiRequest.Post(RegionConfig.PrimaryUrl, ControllerName, parameter, true);
                    if (result.Dict.TryGetValue("result", out object nresult))
                    {
                        nResult = int.Parse(nresult.ToString());
                        return nResult;
                    }
                }
            }
            return nResult;
        }
        /// <summary>
        /// Starts as Success. Both paths set the out value before returning.
        /// </summary>
        public static int CreateFileSubVersion(string token, int regionId, int fileId, long length, string fileName, string fileExtName, out FileVerValueInfo fileVerValueInfo)
        {
            int nResult = (int)EDocErrorCode.Success;
            if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
            {
                // The main site passes 0 as the last numeric argument. The branch request does not
                // send that argument.
                nResult = Instance.DocumentManagement.CreateFileSubVersion(regionId, token, fileId, length, fileName, fileExtName, 0, out fileVerValueInfo);
            }
            else
            {
                IDictionary<string, string> parameter = new Dictionary<string, string>();
                parameter.Add("module", "FileManager");
                parameter.Add("fun", "CreateFileSubVersion");
                parameter.Add("fileId", fileId.ToString());
                parameter.Add("token", token);
                parameter.Add("length", length.ToString());
                parameter.Add("fileName", fileName);
                parameter.Add("fileExtName", fileExtName);
                parameter.Add("regionId", regionId.ToString());
                var dictResult = ApiRequest.Post(RegionConfig.PrimaryUrl, ControllerName, parameter, true).Dict;
                // GetValueOrDefault returns null for a missing key. The reply must always carry
                // "result".
                nResult = int.Parse(dictResult.GetValueOrDefault("result").ToString());
                if (nResult == 0)
                {
                    // "data" is read only when "result" is 0. On any other code the out value is
                    // null.
                    fileVerValueInfo = JsonConvert.DeserializeObject<FileVerValueInfo>(dictResult.GetValueOrDefault("data").ToString());
                }
                else
                {
                    fileVerValueInfo = null;
                }

            }
            return nResult;
        }

        /// <summary>
        /// Has the same shape as CreateFileSubVersion, plus a strategy text. The strategy defaults
        /// to "" and is forwarded unchanged on both paths.
        /// </summary>
        public static int CreateFileVersion(string token, int regionId, int fileId, long length, string fileName, string fileExtName, out FileVerValueInfo fileToUpdate, string strategy = "")
        {
            int nResult = (int)EDocErrorCode.Success;
            if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
            {
                nResult = Instance.DocumentManagement.CreateFileVersion(regionId, token, fileId, length, fileName, fileExtName, 0, out fileToUpdate, strategy);
            }
            else
            {
                IDictionary<string, string> parameter = new Dictionary<string, string>();
                parameter.Add("module", "FileManager");
                parameter.Add("fun", "CreateFileVersion");
                parameter.Add("token", token);
                parameter.Add("fileId", fileId.ToString());
                parameter.Add("length", length.ToString());
                parameter.Add("fileName", fileName);
                parameter.Add("fileExtName", fileExtName);
                parameter.Add("strategy", strategy);
                parameter.Add("regionId", regionId.ToString());
                var dictResult = ApiRequest.Post(RegionConfig.PrimaryUrl, ControllerName, parameter, true).Dict;
                nResult = int.Parse(dictResult.GetValueOrDefault("result").ToString());
                if (nResult == 0)
                {
                    // Result 0 with FileVerValueInfo JSON in data fills fileToUpdate. Any other
                    // code sets it to null.
                    fileToUpdate = JsonConvert.DeserializeObject<FileVerValueInfo>(dictResult.GetValueOrDefault("data").ToString());
                }
                else
                {
                    fileToUpdate = null;
                }

            }
            return nResult;
        }

        /// <summary>
        /// A fileId of 0 returns Unsuccessful without any call. The branch request sends only the
        /// file id, without a token.
        /// </summary>
        public static int SetFileStateNormal(string token, int fileId)
        {
            int nResult = (int)EDocErrorCode.Unsuccessful;
            if (fileId != 0)
            {
                if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
                {
                    nResult = Instance.DocumentManagement.SetFileStateNormal(token, fileId);
                }
                else
                {
                    IDictionary<string, string> parameter = new Dictionary<string, string>();
                    parameter.Add("module", "FileManager");
                    parameter.Add("fun", "SetFileStateNormal");
                    parameter.Add("fileId", fileId.ToString());
                    ApiResult result = ApiRequest.Post(RegionConfig.PrimaryUrl, ControllerName, parameter, true);
                    if (result.Dict.TryGetValue("result", out object nresult))
                    {
                        // The main site's code is returned as it is. A reply without result keeps
                        // Unsuccessful.
                        nResult = int.Parse(nresult.ToString());
                        return nResult;
                    }
                }
            }
            return nResult;
        }
        /// <summary>
        /// Returns the message result. On a branch site it returns Unsuccessful when the reply
        /// lacks result.
        /// </summary>
        public static int SendDownloadMessage(string token, int fileId, bool isFolderObj, string userHostAddress, string code = "")
        {
            if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
            {
                return Instance.DocumentManagement.SendDownloadMessage(token, fileId, isFolderObj, userHostAddress, code);
            }
            else
            {
                // isFolderObj travels as "True" or "False", and code defaults to an empty string.
                IDictionary<string, string> parameter = new Dictionary<string, string>()
                    {
                        { "module", "MessagesManager" },
                        { "fun", "SendDownloadMessage" },
                        { "fileId", fileId.ToString()},
                        { "userHostAddress", userHostAddress},
                        { "code", code},
                        { "isFolderObj", isFolderObj.ToString()},
                        { "token", token}
                    };
                ApiResult result = ApiRequest.Post(RegionConfig.PrimaryUrl, ControllerName, parameter, true);
                if (result.Dict.TryGetValue("result", out object nresult))
                {
                    // int.Parse throws on a result that is not a number.
                    return int.Parse(nresult.ToString());
                }
            }
            return (int)EDocErrorCode.Unsuccessful;
        }
        public static int SendFileVersionDownloadMessage(string token, int fileId, string userHostAddress)
        {
            if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
            {
                return Instance.DocumentManagement.SendFileVersionDownloadMessage(token, fileId, userHostAddress);
            }
            else
            {
                // This starts as Success, unlike the other message senders, so a reply without
                // "result" counts as success.
                int nRresult = (int)EDocErrorCode.Success;
                IDictionary<string, string> parameter = new Dictionary<string, string>()
                {
                    { "module", "MessagesManager" },
                    { "fun", "SendFileVersionDownloadMessage" },
                    { "fileId", fileId.ToString()
                    }
                };
                // The address is sent only when it is non-empty.
                if (!string.IsNullOrEmpty(userHostAddress))
                {
                    parameter.Add("userHostAddress", userHostAddress);
                }
                // The token is added after the optional address, so every call sends it.
                parameter.Add("token", token);

                ApiResult result = ApiRequest.Post(RegionConfig.PrimaryUrl, ControllerName, parameter, true);
                if (result.Dict.TryGetValue("result", out object nresult))
                {
                    nRresult = int.Parse(nresult.ToString());
                }
                return nRresult;
            }
        }
        /// <summary>
        /// On a branch site this returns Unsuccessful when the reply lacks result.
        /// </summary>
        public static int SendPreviewMessage(string token, int fileId, string userHostAddress, string code = "")
        {
            if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
            {
                // The main site always passes an empty code. Only the branch-site request forwards
                // the caller's code.
                return Instance.DocumentManagement.SendPreviewMessage(token, fileId, userHostAddress, "");
            }
            else
            {
                IDictionary<string, string> parameter = new Dictionary<string, string>()
                    {
                        { "module", "MessagesManager" },
                        { "fun", "SendPreviewMessage" },
                        { "fileId", fileId.ToString()},
                        { "userHostAddress", userHostAddress},
                        { "code", code},
                        { "token", token}
                    };
                ApiResult result = ApiRequest.Post(RegionConfig.PrimaryUrl, ControllerName, parameter, true);
                if (result.Dict.TryGetValue("result", out object nresult))
                {
                    return int.Parse(nresult.ToString());
                }
            }
            return (int)EDocErrorCode.Unsuccessful;
        }
        /// <summary>
        /// Works like SendPreviewMessage, but with a version id and no code. The main site receives
        /// all four arguments.
        /// </summary>
        public static int SendPreviewFileVersionMessage(string token, int fileId, string userHostAddress, int fileVerId)
        {
            if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
            {
                return Instance.DocumentManagement.SendPreviewFileVersionMessage(token, fileId, userHostAddress, fileVerId);
            }
            else
            {
                IDictionary<string, string> parameter = new Dictionary<string, string>()
                    {
                        { "module", "MessagesManager" },
                        { "fun", "SendPreviewFileVersionMessage" },
                        { "fileId", fileId.ToString()},
                        { "userHostAddress", userHostAddress},
                        { "token", token},
                        { "fileVerId", fileVerId.ToString()},
                    };
                ApiResult result = ApiRequest.Post(RegionConfig.PrimaryUrl, ControllerName, parameter, true);
                if (result.Dict.TryGetValue("result", out object nresult))
                {
                    return int.Parse(nresult.ToString());
                }
            }
            return (int)EDocErrorCode.Unsuccessful;
        }
        /// <summary>
        /// Reads an instance configuration value by name, without a token. The main site passes ""
        /// as the fallback value.
        /// </summary>
        public static string GetSysInfoConfig(string cfgName)
        {
            string cfgValue = string.Empty;
            if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
            {
                return Instance.SystemManagement.GetInstanceCfgValue(cfgName, "");
            }
            else
            {
                IDictionary<string, string> parameter = new Dictionary<string, string>()
                {
                    { "module", "SystemManager" },
                    { "fun", "GetInstanceConfigValue" },
                    { "cfgName", cfgName.ToString()}
                };
                ApiResult result = ApiRequest.Post(RegionConfig.PrimaryUrl, ControllerName, parameter, true);
                // The branch site reads the value key. A missing key leaves an empty string.
                if (result.Dict.TryGetValue("value", out object nresult))
                {
                    cfgValue = nresult.ToString();
                }
            }
            return cfgValue;
        }
        /// <summary>
        /// The local method is SendSecpublishMessage, while the branch handler is
        /// SendFileSecPublishMessage. Both receive the file id and the expiry data, and isExpiredAt
        /// travels as "True" or "False".
        /// </summary>
        public static int SendSecPublishMessage(int fileId, bool isExpiredAt, string expiredAt)
        {
            if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
            {
                return Instance.DocumentManagement.SendSecpublishMessage(fileId, isExpiredAt, expiredAt);
            }
            else
            {
                IDictionary<string, string> parameter = new Dictionary<string, string>()
                {
                    { "module", "MessagesManager" },
                    { "fun", "SendFileSecPublishMessage" },
                    { "fileId", fileId.ToString()},
                    { "isExpiredAt", isExpiredAt.ToString()??""},
                    { "expiredAt", expiredAt},
                };
                ApiResult result = ApiRequest.Post(RegionConfig.PrimaryUrl, ControllerName, parameter, true);
                if (result.Dict.TryGetValue("result", out object nresult))
                {
                    return int.Parse(nresult.ToString());
                }
            }
            return (int)EDocErrorCode.Unsuccessful;
        }

        /// <summary>
        /// Gathers the user info and folder watermarks a preview needs, with a short-lived cache on
        /// branch sites. The main site returns null on any error.
        /// </summary>
        public static RegionWatermarkJson GetRegionWatermark(string token, int loadingtype, int fileId, int fileVerId, int folderId, int browserPlatform)
        {
            RegionWatermarkJson result = new RegionWatermarkJson();
            if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
            {
                try
                {
                    // The main site builds the watermark data from the user and the folder's
                    // watermarks. The file ids and loading type are used only on the branch site.
                    result.GetEDoc2UserInfoByToken = GetEDoc2UserInfoByToken(token);
                    Instance.WatermarkManagement.GetWatermarkByFolderId(token, folderId, out List<EDoc2FolderWatermark> folderWatermark);
                    result.Watermarks = folderWatermark;
                }
                catch (Exception ex)
                {
                    LogManager.Error("GetRegionWatermarkError:", ex?.ToString() ?? "");
                    return null;
                }
            }
            else
            {
                try
                {
                    // The cache key joins the current minute, fileId, fileVerId and token, then is
                    // MD5-hashed. Example: minute 7, fileId 100, fileVerId 20 gives "7_100_20_" plus
                    // the token. A hit is reused only while the minute stays the same, even though
                    // the entry itself lasts 3 minutes.
                    var id = DateTime.Now.Minute + "_" + fileId + "_" + fileVerId + "_" + token;
                    string key = Cryptography.MD5Encode(id.ToString());
                    // This replaces the empty object created above, so after a cache miss result
                    // is null until data arrives. A reply without result, or with result 0 but no
                    // data, therefore returns null.
                    result = Edoc2WaterMarkCache[key] as RegionWatermarkJson;
                    if (result != null)
                    {
                        return result;
                    }

                    // Parameter names are sent exactly as written, including "loadong" for the
                    // loading type and the lower-case fileid and fileverid.
                    Dictionary<string, string> parameter = new Dictionary<string, string>
                    {
                        { "module", "WatermarkManager"},
                        { "fun", "GetWaterConfiguration"},
                        { "token", token},
                        { "loadong", loadingtype.ToString()??"" },
                        { "fileid", fileId.ToString()??""},
                        { "fileverid", fileVerId.ToString()??""},
                        { "browserPlatform", browserPlatform.ToString()??""}
                    };
                    ApiResult aresult = ApiRequest.Post(RegionConfig.PrimaryUrl, ControllerName, parameter, true);
                    if (aresult.Dict.TryGetValue("result", out object nResult))
                    {
                        // Convert.ToInt32 accepts the value whether the reply holds it as a number
                        // or as text.
                        if (Convert.ToInt32(nResult) == 0)
                        {
                            if (aresult.Dict.TryGetValue("data", out object data))
                            {
                                result = JsonConvert.DeserializeObject<RegionWatermarkJson>(data.ToString());
                                // Only successful replies are cached, under the minute-based key.
                                // Failures are fetched again on the next call.
                                Edoc2WaterMarkCache.Add(key, result, new ExpirationCacheDependency(DateTime.Now.AddMinutes(3)));
                            }
                        }
                        else
                        {
                            // A non-zero result is logged with the message text as the category
                            // and gives null.
                            LogManager.Error(aresult.Dict["msg"].ToString(), "");
                            return null;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors are logged with an empty category. result is then null, or whatever
                    // was read before the error.
                    LogManager.Error("", string.Format("获取水印相关数据出错:{0}", ex));
                }


            }
            return result;
        }

        /// <summary>
        /// Returns the folder's watermark list, or null on any failure on either site.
        /// </summary>
        public static List<EDoc2FolderWatermark> GetWatermarks(string token, int folderId)
        {
            List<EDoc2FolderWatermark> result;
            if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
            {
                try
                {
                    Instance.WatermarkManagement.GetWatermarkByFolderId(token, folderId, out result);
                    return result;
                }
                catch (Exception ex)
                {
                    LogManager.Error("GetRegionWatermarkError:", ex.Message);
                    return null;
                }
            }
            else
            {
                try
                {
                    Dictionary<string, string> parameter = new Dictionary<string, string>
                    {
                        { "module", "WatermarkManager"},
                        { "fun", "GetWatermarkByFolderId"},
                        { "token", token},
                        { "folderId", folderId.ToString()??"" },
                    };
                    ApiResult aresult = ApiRequest.Post(RegionConfig.PrimaryUrl, ControllerName, parameter, true);
                    if (aresult.Dict.TryGetValue("result", out object nResult))
                    {
                        if (Convert.ToInt32(nResult) == 0)
                        {
                            if (aresult.Dict.TryGetValue("watermarklist", out object data))
                            {
                                // When result is 0, the watermarklist key holds JSON for the list.
                                // A missing key also ends in null.
                                return JsonConvert.DeserializeObject<List<EDoc2FolderWatermark>>(data.ToString());
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogManager.Error("", "获取水印相关数据出错:" + ex.Message);
                }
                return null;
            }
        }

        /// <summary>
        /// Returns the security level with this id, or null when the branch reply fails.
        /// </summary>
        public static SecLevel GetSecLevel(string token, int secLevelId)
        {
            SecLevel secLevel = null;
            if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
            {
                Instance.DocumentManagement.GetSecLevelById(token, secLevelId, out secLevel);
                return secLevel;
            }
            else
            {
                secLevel = new SecLevel();
                Dictionary<string, string> para = new Dictionary<string, string>
                {
                    { "module", "WebClient"},
                    { "fun", "GetSecLevelById"},
                    { "token", token},
                    { "securityLevelId", secLevelId.ToString()??""},
                };

                ApiResult result = ApiRequest.Post(RegionConfig.PrimaryUrl, ControllerName, para, true);
                // Three conditions must hold: Code 0, a result key, and a result of 0. The
                // secLevel key must then exist, or the indexer throws.
                if (result.Code == 0 && result.Dict.ContainsKey("result") && Convert.ToInt32(result.Dict["result"]) == 0)
                {
                    return JsonConvert.DeserializeObject<SecLevel>(result.Dict["secLevel"].ToString());
                }
            }

            return null;
        }
        /// <summary>
        /// Finds the metadata placeholders in txt and returns the metadata types and values the
        /// file holds for them. metaTypeIds receives every placeholder found.
        /// </summary>
        public static List<MetaTypeModel> GetMetaTypesAndValues(string token, int fileid, string txt, out List<string> metaTypeIds)
        {
            List<MetaTypeModel> list = new List<MetaTypeModel>();
            metaTypeIds = new List<string>();
            List<string> attrIds = new List<string>();
            var attrHashs = new Dictionary<string, string>();
            // Collects every "/meta{...}" placeholder. Example: "/meta{12-3}" gives "12-3" with
            // type id "12". attrIds keeps the first entry per type id, while metaTypeIds keeps
            // every match, duplicates included.
            foreach (Match item in Regex.Matches(txt, "\\/meta{([^\\}]+)\\}", RegexOptions.Compiled))
            {
                var matchVal = item.Groups[1].Value;
                // Text without a dash is its own type id. Example: "/meta{12}" gives "12".
                var metdataid = matchVal.Split('-')[0];
                if (!attrHashs.ContainsKey(metdataid))
                {
                    attrHashs.Add(metdataid, metdataid);
                    attrIds.Add(matchVal);
                }
                metaTypeIds.Add(matchVal);
            }
            if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
            {
                try
                {
                    foreach (var item in attrIds)
                    {
                        var typeid = item.Split('-')[0];
                        // The entity type "2" is passed unchanged with the file id as the entity
                        // id.
                        Instance.MetaDataManagement.GetEntityMetaMapByTypeIdAndEntityId(token, fileid.ToString(), "2", typeid, out List<EDoc2Entitymetamap> m);
                        // Each entity map found for the type gives one metadata record, which is
                        // read through FormApi.
                        foreach (var metaItem in m)
                        {

                            MetaTypeModel metatype = FormApi.GetMetaTypeRecordData(metaItem.metaTypeId, metaItem.metaRecordId, token: token);
                            foreach (var attr in metatype.MetaAttrList)
                            {
                                // Rewrites each attribute id as "TypeId-ControlType|AttrId".
                                // Example: type "12", control "text", attribute "5" becomes
                                // "12-text|5", so ids stay unique across types.
                                attr.AttrId = metatype.TypeId + "-" + attr.ControlModel.ControlType + "|" + attr.AttrId;
                            }
                            if (metatype != null)
                            {
                                list.Add(metatype);
                            }
                        }

                    }
                }
                catch (Exception ex)
                {
                    // An error stops the loop, and the types gathered so far are still returned.
                    LogManager.Error("GetMetaTypesAndValuesError:", "msg:" + ex);
                }

                return list;
            }
            else
            {
                try
                {
                    // The branch site sends every match, joined with ";", and leaves the lookup to
                    // the main site.
                    Dictionary<string, string> parameter = new Dictionary<string, string>
                    {
                        { "module", "WatermarkManager"},
                        { "fun", "GetMetaTypesAndValues"},
                        { "token", token},
                        { "fileid", fileid.ToString()??"" },
                        {"attrids",string.Join(";",metaTypeIds)}
                    };
                    ApiResult aresult = ApiRequest.Post(RegionConfig.PrimaryUrl, ControllerName, parameter, true);
                    if (aresult.Dict.TryGetValue("result", out object nResult))
                    {
                        if (Convert.ToInt32(nResult) == 0)
                        {
                            // The main site returns the metadata already built. When result is 0,
                            // the data key must exist.
                            list = JsonConvert.DeserializeObject<List<MetaTypeModel>>(aresult.Dict["data"].ToString());
                        }
                    }



                }
                catch (Exception)
                {
                }
                // On any error the list stays as it was, which is empty unless the parse above
                // finished.
                return list;
            }
        }

        /// <summary>
        /// Returns folder details. On a branch site the reply's fields are mapped by hand into a
        /// new folder.
        /// </summary>
        public static IEDoc2Folder GetFolderInfo(string token, int folderId)
        {
            IEDoc2Folder folder = new IEDoc2Folder();
            if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
            {

                // On the main site no token is used, and the out argument replaces the empty
                // folder.
                Instance.DocumentManagement.GetFolderById(folderId, out folder);
            }
            else
            {

                // The branch site calls the WebClient GetFolderId handler with the token and the
                // folder id.
                Dictionary<string, string> para = new Dictionary<string, string>
                {
                    { "module", "WebClient"},
                    { "fun", "GetFolderId"},
                    { "token", token},
                    { "folderId", folderId.ToString()??"" },
                };


                ApiResult result = ApiRequest.Post(RegionConfig.PrimaryUrl, ControllerName, para, true);
                if (result.Dict.TryGetValue("folder", out object nresult))
                {
                    // Blank folder data gives null. A missing "folder" key returns the empty
                    // folder created above.
                    if (string.IsNullOrEmpty(nresult?.ToString() ?? ""))
                    {
                        return null;
                    }
                    Dictionary<string, object> data = JsonConvert.DeserializeObject<Dictionary<string, object>>(nresult?.ToString() ?? "");
                    // Dates go through Convert.ToDateTime and counts through Convert.ToInt32.
                    // isDeleted is cast with (bool), so it must arrive as a JSON true or false,
                    // not as text. Example: size "1024" gives FolderSize 1024.
                    if (data != null)
                    {
                        // Every key used here must be in the main site's reply, except
                        // "creatorName", which may be absent. A size field that is missing or null
                        // fails in long.Parse.
                        folder = new IEDoc2Folder
                        {
                            FolderId = Convert.ToInt32(data["id"]),
                            FolderType = Convert.ToInt32(data["folderType"]),
                            FolderName = data["name"]?.ToString() ?? "",
                            FolderSize = long.Parse(data["size"]?.ToString() ?? ""),
                            FolderAlertSize = long.Parse(data["alertSize"]?.ToString() ?? ""),
                            FolderForbiddenFileExtensions = data["forbiddenFileExtensions"]?.ToString() ?? "",
                            FolderMaxFolderSize = long.Parse(data["maxFolderSize"]?.ToString() ?? ""),
                            FolderMaxFileSize = long.Parse(data["maxFileSize"]?.ToString() ?? ""),
                            FolderCreateTime = Convert.ToDateTime(data["createTime"]),
                            FolderPath = data["path"]?.ToString() ?? "",
                            FolderCreateOperator = Convert.ToInt32(data["creatorId"]),
                            FolderCreateOperatorName = !data.ContainsKey("creatorName") ? "" : data["creatorName"]?.ToString() ?? "",
                            FolderCode = data["code"]?.ToString() ?? "",
                            FolderState = Convert.ToInt32(data["state"]),
                            FolderModifyTime = Convert.ToDateTime(data["modifyTime"]),
                            SecurityLevelId = Convert.ToInt32(data["securityLevel"]),
                            FolderChildFoldersCount = Convert.ToInt32(data["childFolderCount"]),
                            FolderChildFilesCount = Convert.ToInt32(data["childFileCount"]),
                            IsDeleted = (bool)data["isDeleted"],
                            ParentFolderId = Convert.ToInt32(data["parentFolderId"])
                        };
                    }
                }
            }
            return folder;
        }

        /// <summary>
        /// Returns the attributes of one metadata type. On a branch site the list is empty when the
        /// reply has none.
        /// </summary>
        public static List<IEDoc2MetaAttr> GetAllMetaAttrByTypeId(string token, string typeId)
        {
            List<IEDoc2MetaAttr> result = new List<IEDoc2MetaAttr>();

            if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
            {
                // typeId is passed as text on both paths. A null typeId is sent as an empty string
                // on the branch path.
                Instance.MetaDataManagement.GetAllMetaAttrByTypeId(token, typeId, out result);
            }
            else
            {

                Dictionary<string, string> para = new Dictionary<string, string>
                {
                    { "module", "MetaDataManager"},
                    { "fun", "GetAllMetaAttrByTypeId"},
                    { "token", token},
                    { "typeId", typeId??"" },
                };


                ApiResult aresult = ApiRequest.Post(RegionConfig.PrimaryUrl, ControllerName, para, true);


                if (aresult.Dict.TryGetValue("metaAttrList", out object nresult))
                {
                    if (!string.IsNullOrEmpty(nresult?.ToString() ?? ""))
                    {
                        List<IEDoc2MetaAttr> data = JsonConvert.DeserializeObject<List<IEDoc2MetaAttr>>(nresult?.ToString() ?? "");
                        if (data != null)
                        {
                            // A null deserialization result keeps the empty list.
                            result = data;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns a file by id, or by version id when no file id is given. Returns null when
        /// neither finds one.
        /// </summary>
        public static IEDoc2File GetDoc2File(string token, int fileId = 0, int fileVerId = 0)
        {
            IEDoc2File file = null;
            if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
            {
                // fileId wins when both ids are given. fileVerId is used only when fileId is not
                // positive.
                if (fileId > 0)
                {
                    Instance.DocumentManagement.GetFileById(fileId, out file);
                }
                else
                {
                    if (fileVerId > 0)
                    {
                        Instance.DocumentManagement.GetFileByFileVerId(fileVerId, out file);
                    }
                }
            }
            else
            {
                // With only a version id, the branch site first fetches the version to learn its
                // File_Id. The file is then fetched by that id.
                if (fileId == 0 && fileVerId > 0)
                {
                    Dictionary<string, string> dic1 = new Dictionary<string, string>
                    {
                        { "module", "FileManager"},
                        { "fun", "GetFileVerById"},
                        { "token", token},
                        { "fileVerId", fileVerId.ToString()??"" },
                    };


                    ApiResult result1 = ApiRequest.Post(RegionConfig.PrimaryUrl, ControllerName, dic1, true);
                    // When the fileVer key is missing, fileId stays 0 and the file request below
                    // is made for id 0.
                    if (result1.Dict.TryGetValue("fileVer", out object nresult1))
                    {
                        if (string.IsNullOrEmpty(nresult1?.ToString() ?? ""))
                        {
                            return null;
                        }
                        Dictionary<string, object> data1 = JsonConvert.DeserializeObject<Dictionary<string, object>>(nresult1?.ToString() ?? "");
                        // The version JSON must contain File_Id, or the indexer throws.
                        fileId = Convert.ToInt32(data1["File_Id"]);
                    }
                }

                Dictionary<string, string> dic = new Dictionary<string, string>
                {
                    { "module", "FileManager"},
                    { "fun", "GetFileById"},
                    { "fileId", fileId.ToString()??""},
                    { "token", token},
                };


                ApiResult result = ApiRequest.Post(RegionConfig.PrimaryUrl, ControllerName, dic, true);

                if (result.Dict.TryGetValue("file", out object nresult))
                {
                    if (string.IsNullOrEmpty(nresult?.ToString() ?? ""))
                    {
                        return null;
                    }
                    // FileId comes from the id used for the request, not from the reply.
                    // SecurityLevelId and FileModifyOperatorName may be absent and then default to
                    // 0 and "". Every other key read here must be present.
                    Dictionary<string, object> data = JsonConvert.DeserializeObject<Dictionary<string, object>>(nresult?.ToString() ?? "");
                    file = new IEDoc2File
                    {
                        FileName = data["FileName"]?.ToString() ?? "",
                        FileState = Convert.ToInt32(data["FileState"]),
                        FileTotalSize = long.Parse(data["FileTotalSize"]?.ToString() ?? ""),
                        FileCurVerNumStr = data["FileCurVerNumStr"]?.ToString() ?? "",
                        FileModifyTime = Convert.ToDateTime(data["FileModifyTime"]?.ToString() ?? ""),
                        FileCurRemark = data["FileCurRemark"]?.ToString() ?? "",
                        FileCreateTime = Convert.ToDateTime(data["FileCreateTime"]?.ToString() ?? ""),
                        FileCurVerId = Convert.ToInt32(data["FileCurVerId"]),
                        FileExtName = data["FileExtName"]?.ToString() ?? "",
                        FileCurSize = long.Parse(data["FileCurSize"]?.ToString() ?? ""),
                        FileLastVerNumStr = data["FileLastVerNumStr"]?.ToString() ?? "",
                        FileModifyOperator = Convert.ToInt32(data["FileModifyOperator"]),
                        FileModifyOperatorName = !data.ContainsKey("FileModifyOperatorName") ? "" : data["FileModifyOperatorName"]?.ToString() ?? "",
                        FileCreateOperatorName = data["FileCreateOperatorName"]?.ToString() ?? "",
                        ParentFolderId = Convert.ToInt32(data["ParentFolderId"]),
                        FileLastVerId = Convert.ToInt32(data["FileLastVerId"]),
                        FileLastSize = long.Parse(data["FileLastSize"]?.ToString() ?? ""),
                        FileCurCode = data["FileCurCode"]?.ToString() ?? "",
                        SecurityLevelId = !data.ContainsKey("SecurityLevelId") ? 0 : Convert.ToInt32(data["SecurityLevelId"]?.ToString() ?? ""),
                        SecurityLevelName = data["SecurityLevelName"]?.ToString() ?? "",
                        FileCreateOperator = Convert.ToInt32(data["FileCreateOperator"]?.ToString() ?? ""),
                        FileId = fileId
                    };
                }
            }
            return file;
        }
        /// <summary>
        /// 返回基础信息
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        public static UserInfo GetEDoc2UserInfoByToken(string token)
        {
            // Starts null. The main site fills it through the out argument and passes true as the
            // third argument.
            UserInfo user = null;
            if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
            {
                Instance.OrgnizationManagement.GetCurrentUserInfo(token, out user, true);
            }
            else
            {
                // The branch request calls NewGetUserInfoByToken, a different handler from the one
                // GetUserInfoByToken uses.
                Dictionary<string, string> dic = new Dictionary<string, string>
                {
                    { "module", "OrgnizationManager"},
                    { "fun", "NewGetUserInfoByToken"},
                    { "token", token},
                };
                ApiResult result = ApiRequest.Post(RegionConfig.PrimaryUrl, ControllerName, dic, true);
                if (result.Dict.TryGetValue("userInfo", out object nresult))
                {
                    if (string.IsNullOrEmpty(nresult?.ToString() ?? ""))
                    {
                        return null;
                    }
                    // The userInfo value is JSON text that is read into a UserInfo.
                    user = JsonConvert.DeserializeObject<UserInfo>(nresult?.ToString() ?? "");
                }
            }
            return user;
        }

        public static string GetInstanceCfgValue(string token, string cfgName, string curUserLanguage)
        {
            string cfgValue = "";
            if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
            {
                // The config name carries the language as a suffix. Example: "Title" with language
                // "en" reads "Titleen".
                cfgValue = Instance.SystemManagement.GetInstanceCfgValue(cfgName + curUserLanguage, cfgValue);
            }
            else
            {
                Dictionary<string, string> dic = new Dictionary<string, string>
                {
                    { "module", "OrgnizationManager"},
                    { "fun", "GetCurrentUserConfig"},
                    { "token", token},
                };

                ApiResult result = ApiRequest.Post(RegionConfig.PrimaryUrl, ControllerName, dic, true);
                // The branch site learns the user's language from the main site before building
                // the suffixed name, so it makes two requests.
                if (result.Dict.TryGetValue("userConfig", out object nresult))
                {
                    if (string.IsNullOrEmpty(nresult?.ToString() ?? ""))
                    {
                        // Blank user config gives null here, not the empty string used elsewhere.
                        return null;
                    }
                    Dictionary<string, object> data = JsonConvert.DeserializeObject<Dictionary<string, object>>(nresult?.ToString() ?? "");
                    if (data != null)
                    {
                        // The user config must contain a language key, or the indexer throws. A
                        // null language adds nothing to the name.
                        string language = data["language"]?.ToString() ?? "";
                        cfgName += language;


                        Dictionary<string, string> dic1 = new Dictionary<string, string>
                        {
                            { "module", "SystemManager"},
                            { "fun", "GetInstanceConfigValue"},
                            { "token", token},
                            { "cfgName", cfgName},
                        };


                        ApiResult result1 = ApiRequest.Post(RegionConfig.PrimaryUrl, ControllerName, dic1, true);
                        if (result1.Dict.TryGetValue("value", out object nresult1))
                        {
                            cfgValue = nresult1?.ToString() ?? "";
                        }
                    }
                }
            }
            return cfgValue;
        }


        public static int CalculatePermission(string token, int fileId)
        {
            // Starts as None, so a missing reply grants no permission.
            int currentPerm = (int)RequiredPermissions.None;
            if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
            {
                // The trailing argument is passed as an empty string.
                Instance.EDoc2FileManagement.CalculatePermission(token, fileId, out currentPerm, "");
            }
            else
            {
                Dictionary<string, string> para = new Dictionary<string, string>
                {
                    { "module", "FileManager"},
                    { "fun", "CalculatePermission"},
                    { "token", token},
                    { "fileId", fileId.ToString()}
                };


                ApiResult result = ApiRequest.Post(RegionConfig.PrimaryUrl, ControllerName, para, true);
                if (result.Dict.TryGetValue("currentPerm", out object nresult))
                {
                    // int.Parse throws on a currentPerm value that is not a number.
                    currentPerm = int.Parse(nresult.ToString());
                }
            }
            return currentPerm;
        }
        /// <summary>
        /// Returns every version of a file. On the main site the out list replaces the empty one.
        /// </summary>
        public static List<IEDoc2FileVer> GetAllFileVersion(string token, int fileId)
        {
            List<IEDoc2FileVer> fileVerList = new List<IEDoc2FileVer>();
            if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
            {
                Instance.EDoc2FileManagement.GetAllFileVersion(token, fileId, out fileVerList);
            }
            else
            {
                Dictionary<string, string> para = new Dictionary<string, string>
                {
                    { "module", "FileManager"},
                    { "fun", "GetAllFileVersion"},
                    { "token", token},
                    { "fileId", fileId.ToString() }
                };

                ApiResult result = ApiRequest.Post(RegionConfig.PrimaryUrl, ControllerName, para, true);
                if (result.Dict.TryGetValue("data", out object nresult))
                {
                    string data = nresult?.ToString() ?? "";
                    // A null data value becomes "", which Json.NET reads as null. The returned
                    // list can therefore be null on a branch site, even though it starts empty.
                    fileVerList = JsonConvert.DeserializeObject<List<IEDoc2FileVer>>(data);
                }
            }
            return fileVerList;
        }
        /// <summary>
        /// 创建、触发被动计划根据目标站点
        /// </summary>
        /// <param name="token"></param>
        /// <param name="fileVerId"></param>
        /// <param name="targetRegionId"></param>
        /// <param name="sourceRegionId"></param>
        /// <returns></returns>
        public static int CreateAndTriggerPassivePlan(string token, int fileVerId, int targetRegionId, int sourceRegionId)
        {
            int result = (int)EDocErrorCode.Success;
            if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
            {
                result = Instance.RegionSyncManagement.CreateAndTriggerPassivePlan(token, fileVerId, targetRegionId, sourceRegionId);
            }
            else
            {
                IDictionary<string, string> parameter = new Dictionary<string, string>();
                // regionId carries the target region and sRegionId the source, in the method's
                // argument order.
                parameter.Add("module", "RegionSyncManager");
                parameter.Add("fileVerId", fileVerId.ToString());
                parameter.Add("regionId", targetRegionId.ToString());
                parameter.Add("sRegionId", sourceRegionId.ToString());
                parameter.Add("token", token);
                parameter.Add("fun", "CreateAndTriggerPassivePlan");

                ApiResult apiResult = ApiRequest.Post(RegionConfig.PrimaryUrl, ControllerName, parameter, true);
                apiResult.Dict.TryGetValue("result", out object objResult);
            }

            return result;
        }

        /// <summary>
        /// Returns where a file version is stored in a region, or null when the reply's result is
        /// not 0.
        /// </summary>
        public static EDoc2FileStorageInfo GetFileStorageInfo(string token, int fileVerId, int regionId)
        {
            EDoc2FileStorageInfo fsInfo = null;
            if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
            {
                Instance.FDFSManagement.GetFileStorageInfo(fileVerId, regionId, out fsInfo);
            }
            else
            {
                IDictionary<string, string> parameter = new Dictionary<string, string>();
                parameter.Add("module", "StorageManager");
                parameter.Add("fileVerId", fileVerId.ToString());
                parameter.Add("regionId", regionId.ToString());
                parameter.Add("token", token);
                parameter.Add("fun", "GetFileStorageInfo");

                ApiResult apiResult = ApiRequest.Post(RegionConfig.PrimaryUrl, ControllerName, parameter, true);

                // When result is 0, the fileStorageInfo key holds JSON that is read into
                // EDoc2FileStorageInfo.
                if (apiResult.Dict.TryGetValue("result", out object objResult) && int.Parse(objResult.ToString()) == 0)
                {

                    if (apiResult.Dict.TryGetValue("fileStorageInfo", out object fileStorageInfo))
                    {
                        fsInfo = JsonConvert.DeserializeObject<EDoc2FileStorageInfo>(fileStorageInfo.ToString());
                    }
                }
            }
            return fsInfo;
        }

        public static int UpdateFileVerFileCreateType(string token, int fileVerId, int fileCreateType)
        {
            int result = (int)EDocErrorCode.Unsuccessful;
            if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
            {
                result = Instance.DocumentManagement.UpdateFileVerFileCreateType(token, fileVerId, fileCreateType);
            }
            else
            {
                IDictionary<string, string> parameter = new Dictionary<string, string>();
                parameter.Add("module", "FileManager");
                parameter.Add("fun", "UpdateFileVerFileCreateType");
                parameter.Add("token", token);
                parameter.Add("fileVerId", fileVerId.ToString());
                parameter.Add("fileCreateType", fileCreateType.ToString());

                ApiResult apiResult = ApiRequest.Post(RegionConfig.PrimaryUrl, ControllerName, parameter, true);

                // Only a result of 0 is copied. Any other code from the main site comes back as
                // Unsuccessful, not as that code.
                if (apiResult.Dict.TryGetValue("result", out object objResult) && int.Parse(objResult.ToString()) == 0)
                {
                    result = Convert.ToInt32(objResult);
                }
            }

            return result;
        }

        public static int SetFileState(string token, int fileVerId, int fileState)
        {
            int nResult = (int)EDocErrorCode.Unsuccessful;

            if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
            {
                // On the main site a version id that is not positive returns Unsuccessful. The
                // branch path sends the request whatever the id.
                if (fileVerId > 0)
                {
                    nResult = Instance.EDoc2FileManagement.SetFileState(token, fileVerId, fileState);
                }
            }
            else
            {
                IDictionary<string, string> para = new Dictionary<string, string>
                {
                    { "module", "FileManager"},
                    { "fun", "SetFileState"},
                    { "token", token},
                    { "fileVerId", fileVerId.ToString()??""},
                    { "fileState", fileState.ToString()??""}
                };

                ApiResult result = ApiRequest.Post(RegionConfig.PrimaryUrl, ControllerName, para, true);
                if (result.Dict.TryGetValue("result", out object nresult))
                {
                    // Convert.ToInt32 accepts the result as a number or as text.
                    nResult = Convert.ToInt32(nresult);
                }
            }

            return nResult;
        }

        public static int SetFileStateByFileId(string token, int fileId, int fileState)
        {
            int nResult = (int)EDocErrorCode.Unsuccessful;

            if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
            {
                // Follows the same rule as SetFileState: a fileId that is not positive returns
                // Unsuccessful on the main site only.
                if (fileId > 0)
                {
                    nResult = Instance.EDoc2FileManagement.SetFileStateByFileId(token, fileId, fileState);
                }
            }
            else
            {
                IDictionary<string, string> para = new Dictionary<string, string>
                {
                    { "module", "FileManager"},
                    { "fun", "SetFileStateByFileId"},
                    { "token", token},
                    { "fileId", fileId.ToString()??""},
                    { "fileState", fileState.ToString()??""}
                };

                ApiResult result = ApiRequest.Post(RegionConfig.PrimaryUrl, ControllerName, para, true);
                if (result.Dict.TryGetValue("result", out object nresult))
                {
                    nResult = Convert.ToInt32(nresult);
                }
            }

            return nResult;
        }

        public static int CheckInFile(string token, string remark, int fileId)
        {
            int nResult = (int)EDocErrorCode.Unsuccessful;

            if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
            {
                // The main site stamps the check-in with the local DateTime.Now. The branch
                // request sends no time.
                nResult = Instance.EDoc2FileManagement.CheckInFileVersion(token, remark, fileId, DateTime.Now);
            }
            else
            {
                IDictionary<string, string> para = new Dictionary<string, string>
                {
                    { "module", "FileManager"},
                    { "fun", "CheckInFile"},
                    { "token", token},
                    { "fileId", fileId.ToString()??"" },
                    { "remark", remark},
                };

                ApiResult result = ApiRequest.Post(RegionConfig.PrimaryUrl, ControllerName, para, true);
                if (result.Dict.TryGetValue("result", out object nresult))
                {
                    nResult = Convert.ToInt32(nresult);
                }
            }

            return nResult;
        }

        /// <summary>
        /// Checks out a file and creates a new version for online editing. It returns the version
        /// id and the strategy text that CompleteFileVer_Online later maps back.
        /// </summary>
        public static int CreateFileVersion_Online(string token, int operatorId, int regionId, int fileId, long fileLength, string fileName, string fileExtName, bool isForceOverlay, out int fileVerId, out string strategy)
        {
            fileVerId = 0;
            strategy = "";
            int nResult = (int)EDocErrorCode.Unsuccessful;

            if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
            {
                // The file id must exist, since file is used below without a null check.
                Instance.DocumentManagement.GetFileById(fileId, out IEDoc2File file);
                IVersionStrategy vs;
                if (isForceOverlay)
                {
                    // A forced overlay skips the folder's version strategy.
                    strategy = "overlayLatestVersion";
                }
                else
                {
                    // Version type 0 overlays the latest version, 1 is a major upgrade and 2 is a
                    // minor upgrade. Any other type leaves the strategy empty.
                    nResult = Instance.EDoc2FolderManagement.GetVersionStrategy(file.FilePath, out vs);
                    // vs comes from the call above, and its VersionType picks the strategy.
                    if (vs.VersionType == 0)
                    {
                        strategy = "overlayLatestVersion";
                    }
                    else if (vs.VersionType == 1)
                    {
                        strategy = "majorUpgrade";
                    }
                    else if (vs.VersionType == 2)
                    {
                        strategy = "minorUpgrade";
                    }
                }
                nResult = Instance.EDoc2FileManagement.CheckOutFileVersion(token, fileId);
                // A subsequent version already being edited is treated like a successful
                // check-out, and the new version is still created.
                if (nResult == (int)EDocErrorCode.Success || nResult == (int)EDocErrorCode.ExistsFileEditInSubsequentVersion)
                {
                    nResult = Instance.EDoc2FileManagement.CreateFileVersionPassPerm(regionId, operatorId, file, fileLength, fileName, fileExtName, out IEDoc2FileVer ver, strategy);
                    // CheckInVersionExists also counts as success and yields the version's id.
                    if (nResult == (int)EDocErrorCode.Success || nResult == (int)EDocErrorCode.CheckInVersionExists)
                    {
                        if (ver != null)
                        {
                            // fileVerId is set only when the creation reports success and returns
                            // a version.
                            fileVerId = ver.File_VerId;
                        }
                        else
                        {
                            LogManager.Info($"内部错误，nResult：{nResult}");
                        }
                    }
                }
            }
            else
            {
                IDictionary<string, string> para = new Dictionary<string, string>
                {
                    { "module", "FileManager"},
                    { "fun", "CreateFileVersion_Online"},
                    { "token", token},
                    { "operatorId", operatorId.ToString()??""},
                    { "regionId", regionId.ToString()??""},
                    { "fileId", fileId.ToString()??""},
                    { "fileLength", fileLength.ToString()??""},
                    { "fileName", fileName},
                    { "fileExtName", fileExtName},
                    { "isForceOverlay", isForceOverlay.ToString()}
                };

                ApiResult result = ApiRequest.Post(RegionConfig.PrimaryUrl, ControllerName, para, true);
                if (result.Dict.TryGetValue("result", out object nresult))
                {
                    nResult = Convert.ToInt32(nresult);
                    // Only Success reads fileVerId and strategy here. The main-site path also
                    // accepts CheckInVersionExists.
                    if (nResult == (int)EDocErrorCode.Success)
                    {
                        if (result.Dict.TryGetValue("fileVerId", out object nresultsub))
                        {
                            fileVerId = Convert.ToInt32(nresultsub);
                        }
                        if (result.Dict.TryGetValue("strategy", out object nresultsub1))
                        {
                            strategy = Convert.ToString(nresultsub1);
                        }
                    }
                }

            }

            return nResult;
        }

        public static int CompleteFileVer_Online(string token, int fileId, int fileVerId, long fileLength, string strategy, string fileRemark, string optMsg = "")
        {
            int nResult = (int)EDocErrorCode.Unsuccessful;
            if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
            {
                EdocFileVerUpdateStrategy s;
                // These strategy names must match those set in CreateFileVersion_Online. Unknown
                // text, including "", maps to NotSelectUpdateStrategy.
                switch (strategy)
                {
                    case "publishMajorVersion":
                        s = EdocFileVerUpdateStrategy.PublishMajorVersion;
                        break;
                    case "overlayLatestVersion":
                        s = EdocFileVerUpdateStrategy.OverlayLatestVersion;
                        break;
                    case "minorUpgrade":
                        s = EdocFileVerUpdateStrategy.MinorUpgrade;
                        break;
                    case "majorUpgrade":
                        s = EdocFileVerUpdateStrategy.MajorUpgrade;
                        break;
                    default:
                        s = EdocFileVerUpdateStrategy.NotSelectUpdateStrategy;
                        break;
                }
                // The two nulls and DateTime.Now are fixed here. optMsg is passed only by the
                // branch request.
                nResult = Instance.DocumentManagement.CompleteFileverForStrategyUpdate(token, fileId, fileVerId, fileLength, s, null, null, fileRemark, DateTime.Now);
            }
            else
            {
                IDictionary<string, string> para = new Dictionary<string, string>
                {
                    { "module", "FileManager"},
                    { "fun", "CompleteFileVer_Online"},
                    { "token", token},
                    { "fileId", fileId.ToString()??"" },
                    { "fileVerId", fileVerId.ToString()??"" },
                    { "fileLength", fileLength.ToString()??"" },
                    { "strategy", strategy},
                    { "fileRemark", fileRemark},
                    { "optMsg", optMsg}
                };

                ApiResult result = ApiRequest.Post(RegionConfig.PrimaryUrl, ControllerName, para, true);
                if (result.Dict.TryGetValue("result", out object nresult))
                {
                    nResult = Convert.ToInt32(nresult);
                }

            }

            return nResult;
        }

        public static bool IsLogin_Online(string token)
        {
            bool isValid = false;
            // An empty token is rejected without any call. Errors also give false.
            if (string.IsNullOrEmpty(token))
            {
                return isValid;
            }
            try
            {
                if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
                {
                    // The out code from IsLogin is not used; only the bool counts.
                    isValid = OrgServiceFactory.AuthenticationService.IsLogin(token, out int nResult);
                }
                else
                {
                    // The token goes under the checkUserTokenValidity key, not under token.
                    IDictionary<string, string> para = new Dictionary<string, string>
                {
                    { "module", "OrgnizationManager"},
                    { "fun", "CheckUserTokenValidity"},
                    { "checkUserTokenValidity", token}
                };

                    ApiResult result = ApiRequest.Post(RegionConfig.PrimaryUrl, ControllerName, para, true);
                    if (result.Dict.TryGetValue("result", out object nresult))
                    {
                        // Convert.ToBoolean accepts a boolean or text such as "True". Other text
                        // throws, and the catch returns false.
                        isValid = Convert.ToBoolean(nresult);
                    }
                }
            }
            catch (Exception ex)
            {
                isValid = false;
                LogManager.Error("IsLogin_Online()", ex.Message + "\n" + ex.StackTrace);
            }

            return isValid;
        }

        /// <summary>
        /// Starts impersonation of the given account and returns the new token through
        /// impersonateToken, which stays "" on failure.
        /// </summary>
        public static int ImpersonateByLoginName_Online(string userAccount, out string impersonateToken)
        {
            int nResult = (int)EDocErrorCode.Unsuccessful;
            impersonateToken = "";
            if (string.IsNullOrEmpty(userAccount))
            {
                return nResult;
            }
            try
            {
                if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
                {
                    // Impersonation on the main site uses an access token created here, with an
                    // empty ip.
                    nResult = Instance.OrgnizationManagement.ImpersonateByLoginName(userAccount, "", new AccessToken().GetAccessToken(), out string iToken);
                    impersonateToken = iToken;
                }
                else
                {
                    IDictionary<string, string> para = new Dictionary<string, string>
                {
                    { "module", "OrgnizationManager" },
                    { "fun", "ImpersonationLoginByUserName" },
                    { "userName", userAccount.ToString()??"" },
                    { "ip", "" }
                };

                    ApiResult result = ApiRequest.Post(RegionConfig.PrimaryUrl, ControllerName, para, true);
                    if (result.Dict.TryGetValue("result", out object data))
                    {
                        nResult = Convert.ToInt32(data);
                        if (nResult == (int)EDocErrorCode.Success)
                        {
                            if (result.Dict.TryGetValue("data", out object nresult))
                            {
                                // The impersonation token is read from data only when result is
                                // Success.
                                impersonateToken = Convert.ToString(nresult);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                nResult = (int)EDocErrorCode.Unsuccessful;
                LogManager.Error("ImpersonateByLoginName_Online()", ex.Message + "\n" + ex.StackTrace);
            }

            return nResult;
        }

        public static int GetOnlineEditingFileVer_Online(int fileId, out IEDoc2FileVer fileVer)
        {
            int nRresult = (int)EDocErrorCode.Unsuccessful;
            fileVer = null;
            try
            {
                if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
                {
                    nRresult = Instance.DocumentManagement.GetFileById(fileId, out IEDoc2File file);
                    if (nRresult == (int)EDocErrorCode.Success && file != null)
                    {
                        // The file's last modifier is passed as the user whose editing version is
                        // looked up.
                        nRresult = Instance.ConversionManagement.GetOnlineEditingFileVer(file.FileModifyOperator, file, out fileVer);
                    }
                }
                else
                {
                    IDictionary<string, string> para = new Dictionary<string, string>
                {
                    { "module", "ConversionManager"},
                    { "fun", "GetOnlineEditingFileVer_Online"},
                    { "fileId", fileId.ToString()??"" }
                };

                    ApiResult result = ApiRequest.Post(RegionConfig.PrimaryUrl, ControllerName, para, true);
                    if (result.Dict.TryGetValue("result", out object nresult))
                    {
                        nRresult = Convert.ToInt32(nresult);
                        if (nRresult == (int)EDocErrorCode.Success)
                        {
                            if (result.Dict.TryGetValue("data", out object nresultSub))
                            {
                                // The reply value is JSON text read into an IEDoc2FileVer. A null
                                // value leaves fileVer null.
                                fileVer = nresultSub == null ? null : JsonConvert.DeserializeObject<IEDoc2FileVer>(nresultSub.ToString());
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                nRresult = (int)EDocErrorCode.Unsuccessful;
                // Logged under the ImpersonateByLoginName_Online() label.
                LogManager.Error("ImpersonateByLoginName_Online()", ex.Message + "\n" + ex.StackTrace);
            }

            return nRresult;
        }

        /// <summary>
        /// Reads a converter config item by preview type, without a token. The branch request uses
        /// the GetConfigItemNotToken handler.
        /// </summary>
        public static int GetConfigItem_Preview(string previewType, out ConverterItem converterItem)
        {
            int nRresult = (int)EDocErrorCode.Unsuccessful;
            converterItem = null;
            try
            {
                if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
                {
                    nRresult = Instance.ConversionManagement.GetConfigItem(previewType, out converterItem);
                }
                else
                {
                    IDictionary<string, string> para = new Dictionary<string, string>
                {
                    { "module", "ConversionManager"},
                    { "fun", "GetConfigItemNotToken"},
                    { "type", previewType},
                };

                    ApiResult result = ApiRequest.Post(RegionConfig.PrimaryUrl, ControllerName, para, true);
                    if (result.Dict.TryGetValue("result", out object nresult))
                    {
                        nRresult = Convert.ToInt32(nresult);
                        if (nRresult == (int)EDocErrorCode.Success)
                        {
                            if (result.Dict.TryGetValue("data", out object nresultsub))
                            {
                                if (nresultsub != null)
                                {
                                    converterItem = JsonConvert.DeserializeObject<ConverterItem>(nresultsub.ToString());
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                nRresult = (int)EDocErrorCode.Unsuccessful;
                LogManager.Error("GetConfigItem_Preview()", ex.Message + "\n" + ex.StackTrace);
            }

            return nRresult;
        }

        public static void AddOperateLog_Online(string token, int operatorId, int fileId, int operateType)
        {
            try
            {
                if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
                {
                    // operateType is used both as the message kind and inside the message data.
                    var messageData = new OnlineEditManagerOperationMessage(token, fileId, operateType, operatorId);
                    var msg = new EDoc2InstanceMessageData(Instance, operateType, messageData);
                    // The operation is recorded through the application's instance message
                    // notification.
                    EDoc2Application.UniqueApplication.NotifyEDoc2InstanceMessage(msg);
                }
                else
                {
                    IDictionary<string, string> para = new Dictionary<string, string>
                {
                    { "module", "ConversionManager"},
                    { "fun", "AddOperateLog_Online"},
                    { "token", token},
                    { "operatorId", operatorId.ToString()??"" },
                    { "fileId", fileId.ToString()??""},
                    { "operateType", operateType.ToString()??""}
                };

                    // The reply is not read. Errors from the post land in the catch and are
                    // logged.
                    ApiResult result = ApiRequest.Post(RegionConfig.PrimaryUrl, ControllerName, para, true);
                }
            }
            catch (Exception ex)
            {
                // Logged under the GetConfigItem_Preview() label.
                LogManager.Error("GetConfigItem_Preview()", ex.Message + "\n" + ex.StackTrace);
            }
        }

        /// <summary>
        /// Ends impersonation for the token. The branch reply is not read, and token.ToString()
        /// throws for a null token before any request.
        /// </summary>
        public static void UndoImpersonate(string token)
        {
            if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
            {
                Instance.OrgnizationManagement.UndoImpersonate(token);
            }
            else
            {
                IDictionary<string, string> para = new Dictionary<string, string>
                {
                    { "module", "OrgnizationManager" },
                    { "fun", "UndoImpersonate" },
                    { "token", token.ToString()??""}
                };

                ApiResult result = ApiRequest.Post(RegionConfig.PrimaryUrl, ControllerName, para, true);
            }
        }

        /// <summary>
        /// Returns basic user info for an id. On a branch site it returns null when data is
        /// missing.
        /// </summary>
        public static MelvoZa.Dto.Org.BasicInfo GetUserInfo(int userId, string token)
        {
            MelvoZa.Dto.Org.BasicInfo info = null;
            if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
            {
                info = Instance.OrgnizationManagement.GetUserBasicInfo(userId);
            }
            else
            {
                IDictionary<string, string> para = new Dictionary<string, string>
                {
                    { "module", "OrgnizationManager" },
                    { "fun", "GetUserBasicInfoByUserIdentityIdId" },
                    { "token", token },
                    { "userid", userId.ToString() }
                };

                ApiResult result = ApiRequest.Post(RegionConfig.PrimaryUrl, ControllerName, para, true);
                if (result.Dict != null)
                {
                    if (result.Dict.TryGetValue("data", out object nresult) && nresult != null && !string.IsNullOrWhiteSpace(nresult.ToString()))
                    {
                        // The reply is read as Dto.Org.UserInfo and returned as BasicInfo. That
                        // type must derive from BasicInfo for this assignment to compile.
                        info = JsonConvert.DeserializeObject<MelvoZa.Dto.Org.UserInfo>(nresult?.ToString() ?? "");
                    }
                }
            }
            return info;
        }
        public static bool CheckToken(string token)
        {
            if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
            {
                // A signed-in user id counts as a valid token only when it is greater than 1.
                return Instance.EDoc2Managers.SignedInUserManager.GetSignedInUserId(token) > 1;
            }
            else
            {
                IDictionary<string, string> para = new Dictionary<string, string>
                {
                    { "module", "OrgnizationManager"},
                    { "fun", "CheckToken"},
                    { "token", token}
                };

                ApiResult result = ApiRequest.Post(RegionConfig.PrimaryUrl, ControllerName, para, true);
                if (result.Dict != null)
                {
                    if (result.Dict.TryGetValue("result", out object nruslt))
                    {
                        // On the branch site only a "result" of 0 means valid. A missing Dict is
                        // logged and gives false.
                        if (int.Parse(nruslt.ToString()) == 0)
                        {
                            return true;
                        }
                        return false;
                    }
                }
                else
                {
                    LogManager.Info("RegionApi.CheckToken(),RegionConfig.PrimaryUrl:" + RegionConfig.PrimaryUrl, result.RawData);
                }
            }
            return false;
        }
        /// <summary>
        /// 返回用户信息
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        public static UserInfo GetUserInfoByToken(string token)
        {
            UserInfo info = null;
            if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
            {
                // A non-success code and a null user both end as null, and the code is logged.
                int result = Instance.OrgnizationManagement.GetCurrentUserInfo(token, out info);
                if (result != (int)EDocErrorCode.Success || info == null)
                {
                    LogManager.Info($"GetUserInfoByToken() nResult:{result}");
                    info = null;
                }
            }
            else
            {
                IDictionary<string, string> para = new Dictionary<string, string>
                {
                    { "module", "OrgnizationManager"},
                    { "fun", "GetUserInfoByToken"},
                    { "token", token}
                };

                ApiResult result = ApiRequest.Post(RegionConfig.PrimaryUrl, ControllerName, para, true);
                if (result.Dict != null)
                {
                    // The user is read only when result is 0 and the userInfo key holds JSON text.
                    if (result.Dict.TryGetValue("result", out object nResult) && int.Parse(nResult.ToString()) == 0)
                    {
                        if (result.Dict.TryGetValue("userInfo", out object userInfo))
                        {
                            info = JsonConvert.DeserializeObject<UserInfo>(userInfo.ToString());
                        }
                    }
                }
                else
                {
                    // A missing Dict is logged with the raw reply and PrimaryUrl, and null is
                    // returned.
                    LogManager.Info("RegionApi.GetUserInfoByToken(),RegionConfig.PrimaryUrl:" + RegionConfig.PrimaryUrl, result.RawData);
                }
            }
            return info;
        }

        public static DownloadRule GetDownloadCheck(string token, int fileVerId, string server, int regionId)
        {
            Dictionary<string, string> parameter = new Dictionary<string, string>()
                {
                    { "token",token}
                };
            // Calls the given server's download-check page directly. regionId is added only when
            // it is positive, and the raw reply is read as a DownloadRule.
            string str = string.Format("DownLoad/DownLoadCheck?ver_id={0}", fileVerId);
            if (regionId > 0)
            {
                str += string.Format("&regionId={0}", regionId);
            }

            // The path and query go in as the controller argument. Example: fileVerId 42 and
            // regionId 3 give "DownLoad/DownLoadCheck?ver_id=42&regionId=3", and regionId 0 gives
            // "DownLoad/DownLoadCheck?ver_id=42".
            ApiResult result = ApiRequest.Post(server, str, parameter, true);
            // A null RawData makes DeserializeObject throw an ArgumentNullException, and nothing
            // here catches it.
            return JsonConvert.DeserializeObject<DownloadRule>(result.RawData);
        }

        /// <summary>
        /// Returns the storage rule for downloading a version, or null when the branch reply lacks
        /// the RuleStorageResult key.
        /// </summary>
        public static RuleStorageResult GetDownloadRuleResult(string token, int fileVerId)
        {
            RuleStorageResult ruleStorageResult = null;
            if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
            {
                Instance.RuleStorageManagement.GetDownloadRuleResult(token, fileVerId, out ruleStorageResult);
            }
            else
            {
                IDictionary<string, string> parameter = new Dictionary<string, string>();
                parameter.Add("module", "StorageManager");
                parameter.Add("fun", "GetDownloadRuleResult");
                parameter.Add("token", token);
                parameter.Add("fileVerId", fileVerId.ToString());

                ApiResult result = ApiRequest.Post(RegionConfig.PrimaryUrl, ControllerName, parameter, true);
                var data = result.Dict;
                if (result.Dict.TryGetValue("RuleStorageResult", out object nresult))
                {
                    ruleStorageResult = JsonConvert.DeserializeObject<RuleStorageResult>(nresult.ToString());
                }
            }
            return ruleStorageResult;
        }

        /// <summary>
        /// Performs the same lookup as the overload that takes a token, but the branch request
        /// sends no token.
        /// </summary>
        public static EDoc2FileStorageInfo GetFileStorageInfo(int fileVerId, int regionId)
        {
            EDoc2FileStorageInfo fsInfo = null;
            if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
            {
                Instance.FDFSManagement.GetFileStorageInfo(fileVerId, regionId, out fsInfo);
            }
            else
            {
                IDictionary<string, string> parameter = new Dictionary<string, string>();
                parameter.Add("module", "StorageManager");
                parameter.Add("fileVerId", fileVerId.ToString());
                parameter.Add("regionId", regionId.ToString());
                parameter.Add("fun", "GetFileStorageInfo");

                ApiResult apiResult = ApiRequest.Post(RegionConfig.PrimaryUrl, ControllerName, parameter, true);

                if (apiResult.Dict.TryGetValue("result", out object objResult) && int.Parse(objResult.ToString()) == 0)
                {

                    if (apiResult.Dict.TryGetValue("fileStorageInfo", out object fileStorageInfo))
                    {
                        fsInfo = JsonConvert.DeserializeObject<EDoc2FileStorageInfo>(fileStorageInfo.ToString());
                    }
                }
            }
            return fsInfo;
        }

        /// <summary>
        /// Locates a conversion file of a version in a region. The branch site sends the file name
        /// under the fileName key.
        /// </summary>
        public static EDoc2FileStorageInfo GetConvFileStorageInfo(int fileVerId, int regionId, string convFileName)
        {
            EDoc2FileStorageInfo fsInfo = null;
            if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
            {
                Instance.FDFSManagement.GetConversionFileStorageInfo(fileVerId, regionId, convFileName, out fsInfo);
            }
            else
            {
                IDictionary<string, string> parameter = new Dictionary<string, string>();
                parameter.Add("module", "StorageManager");
                parameter.Add("fileVerId", fileVerId.ToString());
                parameter.Add("regionId", regionId.ToString());
                parameter.Add("fun", "GetConversionFileStorageInfo");
                parameter.Add("fileName", convFileName);

                ApiResult apiResult = ApiRequest.Post(RegionConfig.PrimaryUrl, ControllerName, parameter, true);

                if (apiResult.Dict.TryGetValue("result", out object objResult) && int.Parse(objResult.ToString()) == 0)
                {

                    if (apiResult.Dict.TryGetValue("fileStorageInfo", out object fileStorageInfo))
                    {
                        fsInfo = JsonConvert.DeserializeObject<EDoc2FileStorageInfo>(fileStorageInfo.ToString());
                    }
                }
            }
            return fsInfo;
        }

        /// <summary>
        /// Both storage refresh methods ignore every error, so callers never see a failure.
        /// </summary>
        public static void RefreshStorageSpace(int storageId)
        {
            try
            {
                if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
                {
                    Instance.RegionStorageManagement.GetRegionStorageById(storageId, out EDoc2RegionStorage storage);
                    // An unknown storage id leaves storage null, and nothing is refreshed.
                    if (storage != null)
                    {
                        Instance.RegionStorageManagement.UpdateStorageSpaceCache(storage);
                    }
                }
                else
                {
                    IDictionary<string, string> parameter = new Dictionary<string, string>();
                    parameter.Add("module", "RegionStorageManager");
                    parameter.Add("storageId", storageId.ToString());
                    parameter.Add("fun", "RefreshStorageSpace");

                    // The reply is not read.
                    ApiResult apiResult = ApiRequest.Post(RegionConfig.PrimaryUrl, ControllerName, parameter, true);
                }
            }
            catch (Exception)
            {

            }
        }

        public static void RefreshStorageSpaceByRegion(int regionId)
        {
            try
            {
                if (RegionConfig.CurrentRegion.RegionType == RegionTypes.Primary)
                {
                    // Refreshes the region's storage space cache in one call. The branch request
                    // passes only the region id.
                    Instance.RegionStorageManagement.UpdateRegionStorageSpaceCache(regionId);
                }
                else
                {
                    IDictionary<string, string> parameter = new Dictionary<string, string>();
                    parameter.Add("module", "RegionStorageManager");
                    parameter.Add("regionId", regionId.ToString());
                    parameter.Add("fun", "RefreshStorageSpaceByRegion");

                    ApiResult apiResult = ApiRequest.Post(RegionConfig.PrimaryUrl, ControllerName, parameter, true);
                }
            }
            catch (Exception)
            {

            }
        }

        #endregion
    }
}
