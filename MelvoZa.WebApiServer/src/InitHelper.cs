/*
 * Startup routines that block until backing services are ready, plus a generator of bulk
 * organization data. InitES loops until every search index exists, the ingest pipeline is stored
 * and the synwatchfile mapping update is applied; it then tries the devops log index and returns.
 * WaitRedisSuccess loops until a cache write can be read back. WaitEdoc2DbInit polls a notify
 * endpoint until the module reports available. InitOrgData builds a name tree in memory with
 * InitChildren, then creates departments, manager positions and users from it through
 * CreateOrgInfo, which recurses one tree level per call.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.InteropServices;
using MelvoZa.ElasticSearch;
using MelvoZa.Package.DatabaseInitializer;
using MelvoZa.Package.ElasticSearch;
using MelvoZa.Package.Log;
using MelvoZa.WebApiServer.Common;
using Nest;
using Newtonsoft.Json;

namespace MelvoZa.WebApiServer
{
    /// <summary>
    /// Only static members are declared here, so abstract just keeps the class from being
    /// instantiated.
    /// </summary>
    public abstract class InitHelper
    {
        /// <summary>
        /// 初始化elasticsearch索引数据结构
        /// </summary>
        public static void InitES()
        {

            MelvoZa.Package.Log.LogManager.Info("ES init  Start……");

            // Two clients are used: the search cluster holds the application indices, and the
            // devops cluster, which may be null, holds the log index.
            var clientSearch = ESClientProvider.GetESSearchClient();
            var clientDevops = ESClientProvider.GetESDevopsClient();
            // The loop exits only through the break after full success, so startup blocks while
            // the search cluster is unhealthy or any step fails.
            while (true)
            {
                try
                {
                    // An unhealthy cluster skips all index work and goes to the devops check and
                    // the 10-second wait at the bottom.
                    if (clientSearch.ClusterHealth())
                    {
                        bool b = true;
                        
                        // Each index is created only when missing, from the JSON schema file of
                        // the same name in the index schema folder, so existing indices and their
                        // data are left untouched.
                        if (!clientSearch.IndexExists("file"))
                        {
                            b = clientSearch.IndicesCreate("file",File.ReadAllText(Path.Combine(EDoc2Utility.GetIndexSchemaFilePath(), "file.json")));
                            MelvoZa.Package.Log.LogManager.Info($"Index-file,{(b == true ? "Success": "Failure")}");
                            if (!b)
                            {
                                // continue restarts the loop at once, without the 10-second wait,
                                // and rechecks from the first index. Indices already created are
                                // then skipped.
                                continue;
                            }
                        }

                        if (!clientSearch.IndexExists("folder"))
                        {
                            b = clientSearch.IndicesCreate("folder",File.ReadAllText(Path.Combine(EDoc2Utility.GetIndexSchemaFilePath(), "folder.json")));
                            MelvoZa.Package.Log.LogManager.Info($"Index-folder,{(b == true ? "Success" : "Failure")}");
                            if (!b)
                            {
                                continue;
                            }
                        }
                        if (!clientSearch.IndexExists("hotword"))
                        {
                            b = clientSearch.IndicesCreate("hotword", File.ReadAllText(Path.Combine(EDoc2Utility.GetIndexSchemaFilePath(), "hotword.json")));
                            MelvoZa.Package.Log.LogManager.Info($"Index-hotword,{(b == true ? "Success" : "Failure")}");
                            if (!b)
                            {
                                continue;
                            }
                        }
                        if (!clientSearch.IndexExists("signlog"))
                        {
                            b = clientSearch.IndicesCreate("signlog",File.ReadAllText(Path.Combine(EDoc2Utility.GetIndexSchemaFilePath(), "signlog.json")));
                            MelvoZa.Package.Log.LogManager.Info($"Index-signlog,{(b == true ? "Success" : "Failure")}");
                            if (!b)
                            {
                                continue;
                            }
                        }
                        if (!clientSearch.IndexExists("filelog"))
                        {
                            b = clientSearch.IndicesCreate("filelog",File.ReadAllText(Path.Combine(EDoc2Utility.GetIndexSchemaFilePath(), "filelog.json")));
                            MelvoZa.Package.Log.LogManager.Info($"Index-filelog,{(b == true ? "Success" : "Failure")}");
                            if (!b)
                            {
                                continue;
                            }
                        }
                        if (!clientSearch.IndexExists("orglog"))
                        {
                            b = clientSearch.IndicesCreate("orglog",File.ReadAllText(Path.Combine(EDoc2Utility.GetIndexSchemaFilePath(), "orglog.json")));
                            MelvoZa.Package.Log.LogManager.Info($"Index-orglog,{(b == true ? "Success" : "Failure")}");
                            if (!b)
                            {
                                continue;
                            }
                        }
                        if (!clientSearch.IndexExists("synwatchfile"))
                        {
                            b = clientSearch.IndicesCreate("synwatchfile", File.ReadAllText(Path.Combine(EDoc2Utility.GetIndexSchemaFilePath(), "synwatchfile.json")));
                            MelvoZa.Package.Log.LogManager.Info($"Index-synwatchfile,{(b == true ? "Success" : "Failure")}");
                            if (!b)
                            {
                                continue;
                            }
                        }
                        if (!clientSearch.IndexExists("eformoptlog"))
                        {
                            b = clientSearch.IndicesCreate("eformoptlog",File.ReadAllText(Path.Combine(EDoc2Utility.GetIndexSchemaFilePath(), "eformoptlog.json")));
                            MelvoZa.Package.Log.LogManager.Info($"Index-eformoptlog,{(b == true ? "Success" : "Failure")}");
                            if (!b)
                            {
                                continue;
                            }
                        }
                        if (!clientSearch.IndexExists("systemlog"))
                        {
                            b = clientSearch.IndicesCreate("systemlog",File.ReadAllText(Path.Combine(EDoc2Utility.GetIndexSchemaFilePath(), "systemlog.json")));
                            MelvoZa.Package.Log.LogManager.Info($"Index-systemlog,{(b == true ? "Success" : "Failure")}");
                            if (!b)
                            {
                                continue;
                            }
                        }
                        if (!clientSearch.IndexExists("iwchapter"))
                        {
                            b = clientSearch.IndicesCreate("iwchapter",File.ReadAllText(Path.Combine(EDoc2Utility.GetIndexSchemaFilePath(), "iwchapter.json")));
                            MelvoZa.Package.Log.LogManager.Info($"Index-iwchapter,{(b == true ? "Success" : "Failure")}");
                            if (!b)
                            {
                                continue;
                            }
                        }
                        if (!clientSearch.IndexExists("iwreflog"))
                        {
                            b = clientSearch.IndicesCreate("iwreflog",File.ReadAllText(Path.Combine(EDoc2Utility.GetIndexSchemaFilePath(), "iwreflog.json")));
                            MelvoZa.Package.Log.LogManager.Info($"Index-iwreflog,{(b == true ? "Success" : "Failure")}");
                            if (!b)
                            {
                                continue;
                            }
                        }
                        // The pipeline sets an indexTimeStamp field to the ingest time on each
                        // document indexed through it.
                        var res = new PutPipelineDescriptor("synwatchfile_timestamp")
                                    .Processors(pro => pro
                                        .Set<object>(s => s.Field("indexTimeStamp")
                                            .Value("{{_ingest.timestamp}}"))
                                    );
                        // The pipeline is stored on every pass, not only when missing.
                        b = clientSearch.PutPipeline("synwatchfile_timestamp", res);
                        MelvoZa.Package.Log.LogManager.Info($"PIPELINE-synwatchfile_timestamp,{(b == true ? "Success" : "Failure")}");
                        if (!b)
                        {
                            continue;
                        }
                        // synwatchfile was ensured above, so the update from synwatchfile_put.json
                        // is sent on every start once the index exists.
                        if (clientSearch.IndexExists("synwatchfile"))
                        {
                            b = clientSearch.IndicesPut("synwatchfile", File.ReadAllText(Path.Combine(EDoc2Utility.GetIndexSchemaFilePath(), "synwatchfile_put.json")));
                            MelvoZa.Package.Log.LogManager.Info($"Index-Put-synwatchfile,{(b == true ? "Success" : "Failure")}");
                            if (!b)
                            {
                                continue;
                            }
                        }
                        // Every failed step above continues the loop, so b is true whenever this
                        // point is reached.
                        if (b)
                        {
                            try
                            {
                                // The devops log index is optional. Its errors are logged here and
                                // do not block the success path.
                                if (clientDevops != null && clientDevops.ClusterHealth() && !clientDevops.IndexExists("edoc2log"))
                                {
                                    var c = clientDevops.IndicesCreate("edoc2log",File.ReadAllText(Path.Combine(EDoc2Utility.GetIndexSchemaFilePath(), "edoc2log.json")));
                                    MelvoZa.Package.Log.LogManager.Info($"Index-edoc2log,{(c == true ? "Success" : "Failure")}");
                                }
                            }
                            catch (Exception ex)
                            {
                                MelvoZa.Package.Log.LogManager.Error("ES init", ex.ToString() );
                            }
                            MelvoZa.Package.Log.LogManager.Info("ES init  Success……");
                            break;
                        }
                    }
                    // Reached when the search cluster is not healthy, so the log index can still
                    // be created while waiting.
                    if (clientDevops != null && clientDevops.ClusterHealth() && !clientDevops.IndexExists("edoc2log"))
                    {
                        var c = clientDevops.IndicesCreate("edoc2log",File.ReadAllText(Path.Combine(EDoc2Utility.GetIndexSchemaFilePath(), "edoc2log.json")));
                        MelvoZa.Package.Log.LogManager.Info($"Index-edoc2log,{(c == true ? "Success" : "Failure")}");
                    }
                    MelvoZa.Package.Log.LogManager.Info($"Please wait ES init……");
                    System.Threading.Thread.Sleep(TimeSpan.FromSeconds(10));

                }
                catch (Exception ex)
                {
                    // Any exception, such as a missing schema file or an unreachable cluster, is
                    // logged and retried after 10 seconds.
                    MelvoZa.Package.Log.LogManager.Error("ES init", ex.ToString() );
                    System.Threading.Thread.Sleep(TimeSpan.FromSeconds(10));
                }
            }
        }

        public static void WaitRedisSuccess()
        {
            // A probe cache without append-only persistence, used only to test the round trip.
            var appWaitRedisCacheManager = new MelvoZa.Common.Cache.EDoc2CacheManager(new MelvoZa.Common.Cache.CacheConfig{CacheName = "appWaitRedisCacheManager",Appendonly=false,EnableCSC=false});
            // For any cache module other than redis (compared case-insensitively), the method
            // returns at once.
            if(MelvoZa.Common.Cache.EDoc2CacheManager.CacheModule.ToLower()=="redis")
            {
                var flag = false;
                while(!flag)
                {
                    try
                    {
                        // A fresh key on each attempt means a leftover entry from an earlier run
                        // cannot count as success.
                        var key = System.Guid.NewGuid().ToString("N");
                        appWaitRedisCacheManager.Add(key,key);
                        if(appWaitRedisCacheManager.ContainsKey(key))
                        {
                            flag =true;
                            LogManager.Info("redis connection successed....");
                            var ClusterInitKey = "clusterInit";
                            var appInitCacheManager = new MelvoZa.Common.Cache.EDoc2CacheManager(new MelvoZa.Common.Cache.CacheConfig{CacheName = "appInitCacheManager",Appendonly=true,EnableCSC=false});
                            // After the first successful round trip, clusterInit is written as
                            // false to an append-only cache, followed by a 3-second pause before
                            // returning.
                            appInitCacheManager.Add(ClusterInitKey,false);
                            System.Threading.Thread.Sleep(3000);
                            break;
                        }
                        LogManager.Info("try connection redis server....");
                        // The key could not be read back, so wait 3 seconds and retry.
                        System.Threading.Thread.Sleep(3000);
                        continue;
                    }
                    catch(Exception ex)
                    {
                        LogManager.Error("WaitRedisSuccess", "redis connection exception:" + ex.Message);
                        // Exceptions back off longer, 10 seconds, before the next attempt.
                        System.Threading.Thread.Sleep(10*1000);
                        continue;
                    }
                }
            }
        }
        // 等待edoc2数据库初始化完成
        public static void WaitEdoc2DbInit()
        {
            var moduleId = "melvoza";
            // The notify URL comes from the PolicyApiUrl setting. If that is absent, it falls back
            // to the DATABASELOADURL environment variable and then to a built-in default.
            var url = DbEnvironmentHelper.GetConfigurationSettingsValue("PolicyApiUrl", Environment.GetEnvironmentVariable("DATABASELOADURL") ?? "http://initdatabase:8785/notify");
            var notify = new NodeStateHttpNotify(url, new List<Module>{new Module{ModuleId = moduleId}});
            while (true)
            {
                // Polls every 10 seconds until the melvoza module reports Available, with no
                // timeout.
                var state = notify.TryGetState(moduleId);
                if (state == NodeState.Available)
                {
                    Console.WriteLine("melvoza 已初始化完毕！");
                    return;
                }
                Console.WriteLine("等待edoc2初始化完毕,10s后重试...");
                System.Threading.Thread.Sleep(10*1000);
            }
        }
    }

    /// <summary>
    /// Creates a large generated organization tree through the organization services.
    /// </summary>
    public class InitOrgData
    {
        public void Start()
        {
            // Times the whole run; the elapsed milliseconds are printed at the end.
            Stopwatch work = new Stopwatch();
            work.Start();
            List<OrgInitInfo> sels = new List<OrgInitInfo>();
            // Builds 50 top departments named "Dept-1-1" to "Dept-1-50". InitChildren gives each a
            // subtree, starting at level 2.
            for (int i = 0; i < 50; i++)
            {
                OrgInitInfo info = new OrgInitInfo();
                info.name = "Dept-1-" + (i + 1);
                InitChildren(info, 10, 2);
                sels.Add(info);
            }
            // Top-level departments hang their manager positions under the top position.
            var topPos = OrgServiceFactory.PositionService.GetTopPosition();
            // The first argument is a fixed operator user id passed to every create call.
            CreateOrgInfo("90eb0c6350ce4284828e633304decc01", topPos.ID, sels);
            work.Stop();
            Console.WriteLine(work.ElapsedMilliseconds);
        }

        /// <summary>
        /// Creates one department per node, with a manager position named after it plus "-P" and
        /// parented on parentPositionId. It then adds ten users placed in that department and
        /// position, and recurses into the node's children under the new manager position.
        /// </summary>
        public void CreateOrgInfo(string optUserId, string parentPositionId, List<OrgInitInfo> orgs)
        {
            // Leaf nodes have a null child list, which ends the recursion here.
            if (orgs == null || orgs.Count == 0) return;
            foreach (var item in orgs)
            {
                var data = new Dto.Org.DepartmentCreateInfo
                {
                    Name = item.name,
                    ManagerPositionInfo = new MelvoZa.Dto.Org.PositionCreateInfo()
                    {
                        ParentId = parentPositionId,
                        Name = item.name + "-P"
                    }
                };
                var result = WebUtilities.DepartmentService.Create(optUserId, data);
                // A null create result skips that department's users and its whole subtree.
                if (result != null)
                {
                    for (int i = 0; i < 10; i++)
                    {
                        // Accounts are the department name plus "-User-0" to "-User-9". Since
                        // names encode the tree path, each account differs.
                        WebUtilities.UserService.Create(optUserId, new Dto.Org.UserCreateInfo { Account = item.name + "-User-" + i, Name = item.name + "-User-" + i, MainDid = result.ID, MainPositionId = result.ManagerPositionId, UserPositions = new List<string> { result.ManagerPositionId } });
                    }
                    CreateOrgInfo(optUserId, result.ManagerPositionId, item.child);
                }
            }
        }

        /// <summary>
        /// 初始化子数据
        /// </summary>
        /// <param name="info"></param>
        /// <param name="num"></param>
        /// <param name="level"></param>
        public void InitChildren(OrgInitInfo info, int num, int level)
        {
            // Levels above 4 stop the recursion. Starting at level 2 with num 10, a top node gets
            // 10 children, 100 grandchildren and 1000 great-grandchildren, whose child stays null.
            // That makes 1111 nodes per top and 55,550 for the 50 tops in Start.
            if (info == null || level > 4) return;

            var lv = level;
            // Replaces any existing child list.
            info.child = new List<OrgInitInfo>();
            for (int i = 0; i < num; i++)
            {
                OrgInitInfo init = new OrgInitInfo();
                // Each name extends the parent's with "-i", e.g. "Dept-1-3-7-2".
                init.name = info.name + "-" + (i + 1);
                InitChildren(init, num, lv + 1);
                info.child.Add(init);
            }
        }
    }

    /// <summary>
    /// A node of the in-memory tree; child is null on leaves.
    /// </summary>
    public class OrgInitInfo
    {
        public string name { get; set; }

        public List<OrgInitInfo> child { get; set; }
    }
}
