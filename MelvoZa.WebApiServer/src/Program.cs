/*
 * Boots the web API server. It sets up log4net and elects one node to run first-time
 * initialization, using a Redis counter or, without Redis, a flag in the app-init cache. It then
 * blocks until the database answers and runs the Redis, search-index and database setup, exiting
 * Main if that fails. Next it builds a Kestrel host on port 80 and on HTTP/2-only port 5002,
 * copies theme and resource files, and syncs region, storage and system-user settings. Most of the
 * heavier region and storage initialization runs only on the elected node, and host.Run() comes
 * last, after all of this.
 */
using MelvoZa.Api;
using MelvoZa.Api.Region;
using MelvoZa.Common;
using MelvoZa.Common.Cache;
using MelvoZa.Package.Log;
using MelvoZa.Region;
using MelvoZa.Region.Dto;
using MelvoZa.RuleEngine;
using MelvoZa.Storage;
using MelvoZa.Website;
using MelvoZa.Website.Download.Downloader;
using MelvoZa.NetCoreApi.Entity;
using log4net.Config;
using log4net.Repository;
using Microsoft.AspNetCore;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;

namespace MelvoZa.WebApiServer
{
    public class Program
    {
        /// <summary>
        /// 日志储存库
        /// </summary>
        public static ILoggerRepository repository { get; set; }

        /// <summary>
        /// Append-only cache that holds the clusterKey flag, so the non-Redis election path can see
        /// whether this process already claimed initialization.
        /// </summary>
        private static EDoc2CacheManager appInitCacheManager;

        public static void Main(string[] args)
        {
            // These switches let HttpClient send gRPC over HTTP/2, including cleartext HTTP/2 as
            // served on port 5002 below; they are set first so later clients see them.
            System.AppContext.SetSwitch("System.Net.Http.SocketsHttpHandler.Http2Support", true); // gRpc - .net core 3.x
            System.AppContext.SetSwitch("System.Net.Http.SocketsHttpHandler.Http2UnencryptedSupport", true); // gRpc - .net core 3.x

            // 将配置读入应用程序 log4net.Config
            repository = log4net.LogManager.CreateRepository("log4net.org");
            // The config path is relative to the current directory, so the process must be started
            // from the folder that holds log4net.config.
            XmlConfigurator.Configure(repository, new FileInfo("log4net.config"));
            bool dbCanConnect = false;
            string clusterKey = $"clusterInit";
            appInitCacheManager = new EDoc2CacheManager(new CacheConfig() { CacheName = "appInitCacheManager", Appendonly = true, EnableCSC = false });

            // 不管是否集群，未初始化前（必定是0），都先进行创建操作。如果升级，则不需要创建操作
            if (EDoc2CacheManager.CacheModule.ToLower() == "redis")
            {
                // Reset before the election so a node becomes the initializer only by winning it
                // below.
                EDoc2Utility.IsMeInitOrUpdate = false;
                if (RedisHelper.IsConnected())
                {
                    // IncrBy is atomic in Redis, so when several servers start together each gets
                    // a distinct number. For example, three nodes get 1, 2 and 3, and only the
                    // node with 1 initializes.
                    long clusterServerIndex = RedisHelper.IncrBy("clusterInitServer", 1);
                    LogManager.Info("Init", $"{DateTime.Now.ToString("[yyyy-MM-dd HH:mm:ss]")} clusterServerIndex= {clusterServerIndex} ......");
                    if (clusterServerIndex == 1)
                    {
                        EDoc2Utility.IsMeInitOrUpdate = true;
                        appInitCacheManager.Add(clusterKey, false);
                    }
                }
                else
                {
                    // Redis cache mode but Redis unreachable: fall back to the local flag, so the
                    // first pass in this process claims initialization.
                    if (!appInitCacheManager.ContainsKey(clusterKey))
                    {
                        EDoc2Utility.IsMeInitOrUpdate = true;
                        appInitCacheManager.Add(clusterKey, false);
                    }
                }
                LogManager.Info("Init", $"{DateTime.Now.ToString("[yyyy-MM-dd HH:mm:ss]")} isMeInit={EDoc2Utility.IsMeInitOrUpdate} ......");

                // Nodes that lost the election also have IsDefaultLogin turned off.
                if (!EDoc2Utility.IsMeInitOrUpdate)
                {
                    EDoc2Utility.IsDefaultLogin = false;
                }
            }
            else
            {
                // A non-Redis cache means a single server, which always initializes itself.
                EDoc2Utility.IsMeInitOrUpdate = true;
            }

            // Retries forever every 10 seconds until PriroRo2Utility.IsConnction returns without
            // throwing, so startup blocks while the database is unreachable and nothing below runs
            // until it succeeds.
            while (!dbCanConnect)
            {
                try
                {
                    LogManager.Info("try connection database server...");

                    EDoc2Utility.IsConnction();
                    dbCanConnect = true;
                }
                catch (Exception ex)
                {
                    LogManager.Error("connection exception...", ex.Message);
                    // Waits 10 seconds between attempts; the error message is logged on every
                    // failed try.
                    Thread.Sleep(10000);
                }
            }
            LogManager.Info("database server connection success..");

            #region 集群下，选择一个服务器来进行初始化配置（如redis等）；单机下，自己初始化。

            EDoc2Utility.IsInitialing = true;
            string theme = Environment.GetEnvironmentVariable("PRODUCTION");
            try
            {
                // 必须要保证redis能连接上
                InitHelper.WaitRedisSuccess();
                // Only the elected node sets up the search index; every node still waits for Redis
                // above and for the database below.
                if (EDoc2Utility.IsMeInitOrUpdate)
                {
                    InitHelper.InitES();   // 包内部如果没有初始化过的话，自己处理
                }

                InitHelper.WaitEdoc2DbInit();
            }
            catch (Exception ex)
            {
                LogManager.Error("priroro2v5库升级失败！", ex.ToString());
                EDoc2Application.PersistenceLog.Error("priroro2v5库升级失败！" + ex.ToString());
                // Leaves Main without building or running the host. The finally block below still
                // runs before the return takes effect.
                return;
            }
            finally
            {
                // 确保未初始化过，集群情况下，有一个初始化成功即可。无论是否成功，都删除该key
                if (EDoc2CacheManager.CacheModule.ToLower() == "redis")
                {
                    if (RedisHelper.IsConnected())
                    {
                        // Deleting the counter runs whether setup succeeded or failed, so the next
                        // cluster start counts from 1 again and elects a new initializer.
                        RedisHelper.Del("clusterInitServer");
                    }
                }
            }

            #endregion

            // PRODUCTION selects a theme pack. For example, "Dark" copies wwwroot/themes-pack/dark
            // over the current directory, and files with the same relative path are overwritten.
            if (!string.IsNullOrEmpty(theme))
            {
                string themePath = $"{Directory.GetCurrentDirectory()}/wwwroot/themes-pack/{theme.ToLower()}";
                string destPath = $"{Directory.GetCurrentDirectory()}";
                if (Directory.Exists(themePath))
                {
                    CopyFiles(themePath, destPath);  //严格按照文件夹位置替换文件
                }
            }

            // Registers the code-page encodings, which .NET Core does not include by default, so
            // Encoding.GetEncoding can resolve legacy code pages.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

            // From here on, unhandled exceptions in any thread are logged by
            // CurrentDomainUnhandledException.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomainUnhandledException);

            // The host is only built here; it does not accept requests until host.Run() at the end
            // of the try block.
            var host = WebHost.CreateDefaultBuilder(args)
               .UseKestrel(options =>
               {
                   // 4 × 1024³ = 4,294,967,296 bytes. The L suffix makes the arithmetic long,
                   // because the product does not fit in an int.
                   options.Limits.MaxRequestBodySize = 4L * 1024 * 1024 * 1024;   // 4G
                   options.Limits.MinRequestBodyDataRate = null;   // 客户端传来比较大的文件时，会因为该系统的原因导致报错：The request body was aborted: The client sent data at less than the required minimum rate.
                                                                   // 比较严重的问题，暂时忽略
                   options.Limits.MinResponseDataRate = null;

                   // Kestrel rejects synchronous reads and writes of request and response bodies
                   // unless this is enabled.
                   options.AllowSynchronousIO = true;
                   options.ListenAnyIP(80);
                   // Port 5002 accepts only HTTP/2, which lets cleartext gRPC clients connect
                   // without protocol negotiation; port 80 keeps Kestrel's default protocols.
                   options.ListenAnyIP(5002, o => o.Protocols = HttpProtocols.Http2);    // gRpc - 设置HTTP2
               })
               .ConfigureLogging(logging =>
               {
                   logging.AddConsole();
               })
               .UseContentRoot(Directory.GetCurrentDirectory())
               .UseStartup<Startup>()
               .Build();

            try
            {
                Console.Title = "ElsaTecServer";

                //先设定线程数，要不然少了也不行
                SetMinThreads();
                LogManager.Info("Init", $"{DateTime.Now.ToString("[yyyy-MM-dd HH:mm:ss]")} CopyInitFiles start");
                // Runs after the thread-pool settings and before the application object is
                // created, so the copied resources are in place for the startup steps after it.
                CopyInitFiles();
                LogManager.Info("Init", $"{DateTime.Now.ToString("[yyyy-MM-dd HH:mm:ss]")} CopyInitFiles over");

                var app = new EDoc2Application();
                LogManager.Info("Init", $"{DateTime.Now.ToString("[yyyy-MM-dd HH:mm:ss]")} PriroRo2Application over");

                // 外部访问地址修正
                string envExternalAddress = Environment.GetEnvironmentVariable("PUBLISH_EXTERNAL_ADDRESS");
                var dbPublishExternalAddress = WebsiteUtility.Instance.InstanceConfiguration.PublishExternalAddress;
                LogManager.Info("Init", $"{DateTime.Now.ToString("[yyyy-MM-dd HH:mm:ss]")} dbPublishExternalAddress={dbPublishExternalAddress}");

                // 容器环境下的修正从部署的环境变量入手
                if (!string.IsNullOrEmpty(envExternalAddress))
                {
                    string emptyAddress = "http://localhost/";
                    if (!envExternalAddress.Equals(emptyAddress) && !envExternalAddress.Equals(dbPublishExternalAddress))
                    {
                        // 如果当前配置文件没有则自动修正
                        if (dbPublishExternalAddress.Equals(emptyAddress))
                        {
                            WebsiteUtility.Instance.SystemManagement.SetConfigValue("", "publishExternalAddress", envExternalAddress, true);
                        }
                    }
                }

                // Only assemblies already loaded into the AppDomain are searched. If the extension
                // assembly is not loaded yet, this returns null and the extension init is skipped.
                var coreAssembly = GetAssembly("Melvoza.Extensions.Core");
                if (coreAssembly != null)
                {
                    LogManager.Info("Init", $"{DateTime.Now.ToString("[yyyy-MM-dd HH:mm:ss]")} coreAssembly 111 ");

                    // CreateInstance returns null when the type is absent, and a missing Init
                    // method is also skipped, so the extension hook is optional. Init receives
                    // WebsiteUtility.Instance as its single argument.
                    object build = coreAssembly.CreateInstance("Melvoza.Extensions.Core.BuildService");
                    if (build != null)
                    {
                        MethodInfo methodInfo_1 = build.GetType().GetMethod("Init");
                        object[] parameters = new object[] { WebsiteUtility.Instance };
                        if (methodInfo_1 != null)
                        {
                            methodInfo_1.Invoke(build, parameters);
                        }
                    }
                }

                LogManager.Info("Init", $"{DateTime.Now.ToString("[yyyy-MM-dd HH:mm:ss]")} coreAssembly 2222 ");

                //初始化水印缓存
                bool delete = MelvoZa.Watermark.WaterLocalCache.WaterMarkLocalCache.IsDelete;
                LogManager.Info("Init", $"{DateTime.Now.ToString("[yyyy-MM-dd HH:mm:ss]")} WaterMarkLocalCache 3333 ");
                // Rule engine setup takes the same WebsiteUtility instance as the extension hook.
                RuleEngineApi.InitRuleApi(WebsiteUtility.Instance);

                //区域配置定义 - 应用程序设置
                RegionConfig.SetCurrentRegion(RegionTypes.Company);
                LogManager.Info("Init", $"{DateTime.Now.ToString("[yyyy-MM-dd HH:mm:ss]")} 区域基础设置 4444 ");

                MelvoZa.Region.IEDoc2Region region;
                // Loads the stored region record for the configured current region, so it can be
                // compared with the in-memory configuration.
                WebsiteUtility.Instance.RegionManagement.GetRegionById(RegionConfig.CurrentRegionId, out region);
                LogManager.Info("Init", $"{DateTime.Now.ToString("[yyyy-MM-dd HH:mm:ss]")} 区域基础设置 5555 ");
                // The stored region is rewritten from RegionConfig when its storage platform
                // differs or its TSAP is empty, which keeps both in line on every start.
                if (RegionConfig.CurrentRegion.StoragePlatform != region.StoragePlatform || string.IsNullOrEmpty(region.TSAP))
                {
                    LogManager.Info("Init", $"{DateTime.Now.ToString("[yyyy-MM-dd HH:mm:ss]")} 区域基础设置 6666 ");
                    region.StoragePlatform = RegionConfig.CurrentRegion.StoragePlatform;
                    region.TSAP = RegionConfig.CurrentRegion.TSAP;   //用户身份，构建ES索引时需要使用到
                    WebsiteUtility.Instance.RegionManagement.UpdateRegion("", region);
                    LogManager.Info("Init", $"{DateTime.Now.ToString("[yyyy-MM-dd HH:mm:ss]")} 区域基础设置 777 ");
                }

                // Region storage is initialized and its space refreshed only on the elected node,
                // which avoids repeating this work across the cluster.
                if (EDoc2Utility.IsMeInitOrUpdate)
                {
                    LogManager.Info("Init", $"{DateTime.Now.ToString("[yyyy-MM-dd HH:mm:ss]")} 区域基础设置 8888 ");
                    //初始化区域的存储信息
                    InitRegionStorageDto initRegionStorageInfo = RegionConfig.GetInitRegionStorageInfo();
                    int initResult = WebsiteUtility.Instance.RegionStorageManagement.InitStorageByRegionId(RegionConfig.CurrentRegionId, initRegionStorageInfo);

                    RegionApi.RefreshStorageSpaceByRegion(RegionConfig.CurrentRegionId);

                    initRegionStorageInfo.Mount = true;
                    LogManager.Info("Init", $"{DateTime.Now.ToString("[yyyy-MM-dd HH:mm:ss]")} 区域基础设置 999 ");
                }
                LogManager.Info("Init", $"{DateTime.Now.ToString("[yyyy-MM-dd HH:mm:ss]")} 区域基础设置 eeee ");

                // This and the following calls run on every node, whether or not it won the
                // election.
                WebsiteUtility.Instance.RegionStorageManagement.TimedUpdateRegionStorageSpaceCache();
                LogManager.Info("Init", $"{DateTime.Now.ToString("[yyyy-MM-dd HH:mm:ss]")} 区域基础设置 aaaa ");

                DownloaderBase.TimedClearTempFiles();
                LogManager.Info("Init", $"{DateTime.Now.ToString("[yyyy-MM-dd HH:mm:ss]")} 区域基础设置 bbbb ");

                LogManager.Info("Init", $"{DateTime.Now.ToString("[yyyy-MM-dd HH:mm:ss]")} 系统用户权限设置 ccc ");
                SystemUserConfig.SetSystemUser();
                LogManager.Info("Init", $"{DateTime.Now.ToString("[yyyy-MM-dd HH:mm:ss]")} 系统用户权限设置 ddd ");

                LogManager.Info("开始初始化模板文件");
                MelvoZa.Website.WebsiteUtility.Instance.StorageManagement.InitTempFile();
                LogManager.Info("结束初始化模板文件");

                // Any non-empty value of init50w, such as "1", runs InitOrgData before the host
                // starts serving.
                string init50W = Environment.GetEnvironmentVariable("init50w");
                if (!string.IsNullOrEmpty(init50W))
                {
                    LogManager.Info("开始造数据，50W");
                    new InitOrgData().Start();
                    LogManager.Info("结束造数据，50W");
                }

                // Blocks until the host shuts down; everything above has to finish before requests
                // are served.
                host.Run();
            }
            catch (Exception ex)
            {
                LogManager.Error(nameof(Main), ex.ToString());
                // After a startup failure the process waits for console input instead of exiting,
                // so the logged error stays visible.
                Console.ReadLine();
            }
        }

        public static Assembly GetAssembly(string name)
        {
            // Linear scan with an exact, case-sensitive comparison of simple assembly names. It
            // returns the first match, or null when none matches.
            Assembly[] asses = AppDomain.CurrentDomain.GetAssemblies();
            foreach (Assembly ass in asses)
            {
                if (ass.GetName().Name == name)
                {
                    return ass;
                }
            }

            return default;

        }

        /// <summary>
        /// Logged at Info level. An ExceptionObject that is not an Exception is not logged.
        /// </summary>
        public static void CurrentDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Exception exception = e.ExceptionObject as Exception;
            if (exception != null)
            {
                LogManager.Info("UnhandledException >> " + exception);
            }
        }

        #region 方法

        /// <summary>
        /// 复制文件
        /// </summary>
        private static void CopyInitFiles()
        {
            // Based on the application base directory, while the theme copy in Main uses the
            // current directory; these two can differ.
            string webFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "wwwroot");
            try
            {
                LogManager.Info("begin copy external files");

                // 复制debug文件
                string sourcePath = Path.Combine(webFilePath, "resources");
                string destPath = Path.Combine(webFilePath, "external");
                if (!Directory.Exists(destPath))
                {
                    Directory.CreateDirectory(destPath);
                }
                if (Directory.Exists(sourcePath))
                {
                    var fileList = Directory.GetDirectories(sourcePath);
                    var filePath = Directory.GetFiles(sourcePath);
                    // The external folder is always created, but copying starts only when
                    // resources has at least one file or subfolder.
                    if (fileList.Length > 0 || filePath.Length > 0)
                    {
                        CopyFiles(sourcePath, destPath);
                    }
                }
                LogManager.Info("end copy external files");
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so a failed copy does not stop startup.
                LogManager.Info(ex.ToString());
            }
        }

        /// <summary>
        /// 复制文件
        /// </summary>
        /// <param name="srcPath"></param>
        /// <param name="destPath"></param>
        private static void CopyFiles(string srcPath, string destPath)
        {
            // Returns without copying when either path is null or empty.
            if (string.IsNullOrEmpty(srcPath) || string.IsNullOrEmpty(destPath)) return;
            if (!Directory.Exists(destPath))
            {
                Directory.CreateDirectory(destPath);//不存在目录，创建此目录
            }
            DirectoryInfo dir = new DirectoryInfo(srcPath);
            // 获取目录下（不包含子目录）的文件和子目录
            FileSystemInfo[] fileinfo = dir.GetFileSystemInfos();
            foreach (FileSystemInfo fsinfo in fileinfo)
            {
                string fpath = Path.Combine(destPath, fsinfo.Name);//合并文件夹路径或文件路径
                if (fsinfo is DirectoryInfo)    // 判断是否为文件夹
                {
                    if (!Directory.Exists(fpath))
                    {
                        Directory.CreateDirectory(fpath);//不存在目录，创建此目录
                    }
                    // Recursion copies the full tree. Files already in the destination but missing
                    // from the source are left in place.
                    CopyFiles(fsinfo.FullName, fpath);   //递归调用复制子文件夹
                }
                else
                {
                    // Overwrite is true, so a source file replaces any destination file with the
                    // same name.
                    File.Copy(fsinfo.FullName, fpath, true); //不是文件夹, 直接复制文件
                }
            }
        }

        private static void SetMinThreads()
        {
            int MinThreads = 1000;
            IDictionary keyValuePairs = Environment.GetEnvironmentVariables();
            if (keyValuePairs.Contains("MinThreads"))
            {
                // TryParse sets MinThreads to 0 when parsing fails, so the default of 1000 is
                // restored. For example, MinThreads=abc gives 1000, and MinThreads=200 gives 200.
                if (!int.TryParse(keyValuePairs["MinThreads"].ToString(), out MinThreads))
                {
                    MinThreads = 1000;
                }
            }

            // The minimum worker threads come from above and the minimum I/O completion threads
            // are fixed at 1000. A higher minimum lets the pool start threads right away under
            // bursts instead of adding them slowly.
            ThreadPool.SetMinThreads(MinThreads, 1000);
            ThreadPool.SetMaxThreads(32767, 1000);   //这个是系统默认值，如果修改这个值，太容易因为线程数上去，导致系统的崩溃。
            // Reads the limits back so the log shows the values actually in force.
            ThreadPool.GetMinThreads(out int workerThreads, out int minIOC);
            LogManager.Info($"最小线程数 workerThreads:{workerThreads},minIOC:{minIOC}");
            ThreadPool.GetMaxThreads(out int maxworkerThreads, out int maxIOC);
            LogManager.Info($"最大线程数 workerThreads:{maxworkerThreads},maxIOC:{maxIOC}");
        }

        #endregion 方法
    }
}
