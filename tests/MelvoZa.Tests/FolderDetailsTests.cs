using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// The folder and file details handlers (WebClient.FolderSettings, WebClient_MelvoZa_Document, WebClient.Form): folder settings,
    /// security strategies, expirations, archive conditions, shortcuts, inner links, index sites, the user operation
    /// report, PDF attachments, the file-exchange agent's zip packages.
    /// </summary>
    [Collection("server")]
    public class FolderDetailsTests
    {
        private readonly ServerFixture server;

        public FolderDetailsTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task FolderAndFileAreReadByIdAndMissingOnesAreRefused()
        {
            string token = await SignInAsync();
            int folder = await CreateFolderAsync(token, 1);
            int file = await UploadAsync(token, folder, "byid.txt");

            JsonElement readFolder = await CallAsync(token, "GetFolderById", ("folderId", folder.ToString()));
            JsonElement readFile = await CallAsync(token, "GetFileById", ("fileId", file.ToString()));

            Assert.Equal(folder, readFolder.GetProperty("folder").GetProperty("id").GetInt32());
            Assert.Equal("1\\" + folder, readFolder.GetProperty("folder").GetProperty("path").GetString());
            Assert.Equal("byid.txt", readFile.GetProperty("file").GetProperty("name").GetString());
            Assert.False((await CallAsync(token, "GetFolderById", ("folderId", "999999"))).TryGetProperty("folder", out _));
            Assert.Equal(701, (await CallAsync(token, "GetFileById", ("fileId", "999999"))).GetProperty("result").GetInt32());
        }

        [Fact]
        public async Task FileCodeAndDatesAreKeptAndReadBackButABadNameChangesNothing()
        {
            string token = await SignInAsync();
            int file = await UploadAsync(token, await CreateFolderAsync(token, 1), "coded.txt");
            (string Name, string Value)[] Change(string name, string code) => new[] { ("fileId", file.ToString()), ("newName", name), ("remark", ""), ("fileCode", code),
                ("effectiveTime", "2026-01-02"), ("expirationTime", "2027-03-04"), ("levelId", "") };

            JsonElement changed = await CallAsync(token, "ChangeFileName", Change("coded.txt", "FC-1"));
            JsonElement badName = await CallAsync(token, "ChangeFileName", Change("bad?.txt", "FC-2"));
            JsonElement read = (await CallAsync(token, "GetFileById", ("fileId", file.ToString()))).GetProperty("file");

            Assert.Equal(0, changed.GetProperty("result").GetInt32());
            Assert.Equal(7, badName.GetProperty("result").GetInt32());
            Assert.Equal("FC-1", read.GetProperty("code").GetString());
            Assert.StartsWith($"/Date({new DateTimeOffset(new DateTime(2026, 1, 2)).ToUnixTimeMilliseconds()}", read.GetProperty("effectiveTime").GetString());
            Assert.StartsWith($"/Date({new DateTimeOffset(new DateTime(2027, 3, 4)).ToUnixTimeMilliseconds()}", read.GetProperty("expirationTime").GetString());
        }

        [Fact]
        public async Task TopLevelFolderIsListedAndDeletedButAnotherFolderIsNot()
        {
            string token = await SignInAsync();
            int top = await CreateFolderAsync(token, 1);
            int inside = await CreateFolderAsync(token, top);
            Assert.Contains((await CallAsync(token, "GetTopLevelFolderList")).GetProperty("topLevelFolderList").EnumerateArray(), f => f.GetProperty("id").GetInt32() == top);

            Assert.Equal(1, (await CallAsync(token, "DeleteTopLevelFolder", ("folderId", inside.ToString()))).GetProperty("result").GetInt32());
            Assert.Equal(0, (await CallAsync(token, "DeleteTopLevelFolder", ("folderId", top.ToString()))).GetProperty("result").GetInt32());

            Assert.DoesNotContain((await CallAsync(token, "GetTopLevelFolderList")).GetProperty("topLevelFolderList").EnumerateArray(), f => f.GetProperty("id").GetInt32() == top);
        }

        [Fact]
        public async Task WhatTheUserCreatedIsListedByName()
        {
            string token = await SignInAsync();
            string stamp = Guid.NewGuid().ToString("N");
            await UploadAsync(token, 1, "own " + stamp + ".txt");

            JsonElement own = await CallAsync(token, "GetCreateFiles", ("pageNum", "1"), ("pageSize", "10"), ("fileName", stamp), ("startTime", ""), ("endTime", ""));

            Assert.Equal(1, own.GetProperty("totalCount").GetInt32());
            Assert.Equal("own " + stamp + ".txt", own.GetProperty("files")[0].GetProperty("name").GetString());
        }

        [Fact]
        public async Task FolderConfigurationListsTheFolderAndTheFoldersAboveIt()
        {
            string token = await SignInAsync();
            int parent = await CreateFolderAsync(token, 1);
            int child = await CreateFolderAsync(token, parent);
            Assert.Equal(0, (await CallAsync(token, "SetFolderCfg", ("folderId", parent.ToString()), ("xmlCfg", "<cfg>p</cfg>"))).GetProperty("result").GetInt32());
            await CallAsync(token, "SetFolderCfg", ("folderId", child.ToString()), ("xmlCfg", "<cfg>c</cfg>"));

            JsonElement cfg = await CallAsync(token, "GetFolderCfg", ("folderId", child.ToString()));

            Assert.Equal(new[] { "<cfg>p</cfg>", "<cfg>c</cfg>" }, cfg.GetProperty("folderCfg").EnumerateArray().Select(c => c.GetProperty("xmlCfg").GetString()));
            Assert.Equal(1, (await CallAsync(token, "SetFolderCfg", ("folderId", "999999"), ("xmlCfg", "<cfg/>"))).GetProperty("result").GetInt32());
        }

        [Fact]
        public async Task SecurityStrategyIsKeptAndAMissingFolderIsRefused()
        {
            string token = await SignInAsync();
            int folder = await CreateFolderAsync(token, 1);

            JsonElement set = await CallAsync(token, "SetFolderSecurityStrategy", ("folderId", folder.ToString()), ("enabled", "true"), ("mustOnline", "true"),
                ("startTime", ""), ("expiredTime", ""), ("validateType", "1"), ("ipRange", "10.0.0.0/8"), ("macAddress", ""));
            JsonElement strategy = (await CallAsync(token, "GetFolderSecurityStrategy", ("folderId", folder.ToString()))).GetProperty("folderSecurityStrategy");

            Assert.Equal(0, set.GetProperty("result").GetInt32());
            Assert.True(strategy.GetProperty("Enabled").GetBoolean());
            Assert.Equal("10.0.0.0/8", strategy.GetProperty("IpRange").GetString());
            JsonElement missing = await CallAsync(token, "SetFolderSecurityStrategy", ("folderId", "999999"), ("mustOnline", "true"), ("startTime", ""), ("expiredTime", ""));
            Assert.Equal(801, missing.GetProperty("result").GetInt32());
        }

        [Fact]
        public async Task ExpirationPlanIsSavedReadAndDeleted()
        {
            string token = await SignInAsync();
            int folder = await CreateFolderAsync(token, 1);
            await CallAsync(token, "SaveExpiration", ("folderId", folder.ToString()), ("userInfo", "2,1"), ("day", "30"));

            JsonElement saved = await CallAsync(token, "GetExpiration", ("folderId", folder.ToString()));
            Assert.Equal("30", saved.GetProperty("day").GetString());
            Assert.Equal("admin,1,2", saved.GetProperty("expirationMemberStr").GetString());

            Assert.Equal(0, (await CallAsync(token, "DeleteExpiration", ("folderId", folder.ToString()))).GetProperty("result").GetInt32());
            Assert.Equal(1, (await CallAsync(token, "GetExpiration", ("folderId", folder.ToString()))).GetProperty("result").GetInt32());
        }

        [Fact]
        public async Task ArchiveConditionMakesTheFilesBelowArchived()
        {
            string token = await SignInAsync();
            int parent = await CreateFolderAsync(token, 1);
            int child = await CreateFolderAsync(token, parent);
            int file = await UploadAsync(token, child, "arc.txt");
            Assert.False((await CallAsync(token, "GetFolderIsArcFolder", ("entryId", file.ToString()), ("entryType", "2"))).GetProperty("isArcFolder").GetBoolean());

            await CallAsync(token, "SetFolderArchiveStrategy", ("folderId", parent.ToString()), ("destFolderId", "1"), ("cdtXml", "<condition/>"));

            Assert.True((await CallAsync(token, "GetFolderIsArcFolder", ("entryId", file.ToString()), ("entryType", "2"))).GetProperty("isArcFolder").GetBoolean());
        }

        [Fact]
        public async Task ShortcutIsAFileThatPointsAtTheEntryAndASecondOneIsNumbered()
        {
            string token = await SignInAsync();
            int folder = await CreateFolderAsync(token, 1);

            await CallAsync(token, "CreateShortcut", ("parentId", folder.ToString()), ("name", "to company"), ("entryId", "1"), ("entryType", "1"));
            JsonElement second = await CallAsync(token, "CreateShortcut", ("parentId", folder.ToString()), ("name", "to company"), ("entryId", "1"), ("entryType", "1"));

            Assert.Equal(0, second.GetProperty("result").GetInt32());
            Assert.Equal("to company(1).link", await server.ExecuteScalarAsync($"select FileName from DmsFile where ParentFolderId = {folder} and FileType = 32 order by FileId desc limit 1"));
            Assert.Equal(2L, await server.ExecuteScalarAsync($"select count(*) from DmsShortcut s join DmsFile f on f.FileId = s.FileId where f.ParentFolderId = {folder} and s.ScObjId = 1 and s.ScObjType = 1"));
        }

        [Fact]
        public async Task InnerLinkReachesTheMembersAsAMessage()
        {
            string token = await SignInAsync();
            int folder = await CreateFolderAsync(token, 1);

            JsonElement sent = await CallAsync(token, "SendLink", ("type", "1"), ("id", folder.ToString()), ("userInfo", "2,1;2,1"), ("message", "see this"));

            Assert.Equal(0, sent.GetProperty("result").GetInt32());
            Assert.Equal(1L, await server.ExecuteScalarAsync($"select count(*) from DmsMessage where MsgUserId = 2 and MsgOptSourceId = {folder} and MsgContent = 'see this'"));
        }

        [Fact]
        public async Task IndexSitesAndCoresAreSavedChangedAndDeleted()
        {
            string token = await SignInAsync();
            int site = (await CallAsync(token, "SaveIndexSite", ("siteIsmaster", "true"), ("siteState", "1"), ("siteUrl", "http://index-a"), ("parentSiteId", "0"))).GetProperty("siteId").GetInt32();
            int core = (await CallAsync(token, "SaveIndexCore", ("coreMaxCount", "100"), ("coreName", "c1"), ("coreState", "1"), ("siteId", site.ToString()))).GetProperty("coreId").GetInt32();

            await CallAsync(token, "ChangeIndexCore", ("coreIds", core.ToString()), ("coreMaxCounts", "500"));
            JsonElement cores = (await CallAsync(token, "GetIndexCoreList", ("siteId", site.ToString()))).GetProperty("indexCores");
            Assert.Equal(500, cores.EnumerateArray().Single().GetProperty("CoreMaxCount").GetInt64());

            await CallAsync(token, "DeleteIndexSite", ("siteIds", site.ToString()));
            Assert.DoesNotContain((await CallAsync(token, "GetIndexSiteList")).GetProperty("indexSites").EnumerateArray(), s => s.GetProperty("SiteId").GetInt32() == site);
            Assert.Empty((await CallAsync(token, "GetIndexCoreList", ("siteId", site.ToString()))).GetProperty("indexCores").EnumerateArray());
            Assert.Equal(1, (await CallAsync(token, "SaveIndexCore", ("coreName", "c2"), ("siteId", site.ToString()))).GetProperty("result").GetInt32());
        }

        [Fact]
        public async Task UserOperationReportCountsTheFoldersAndFilesCreated()
        {
            string token = await SignInAsync();
            int folders = await AdminRowAsync(token, "CreateFolderCount");
            int files = await AdminRowAsync(token, "CreateFileCount");

            await UploadAsync(token, await CreateFolderAsync(token, 1), "counted.txt");

            Assert.Equal(folders + 1, await AdminRowAsync(token, "CreateFolderCount"));
            Assert.Equal(files + 1, await AdminRowAsync(token, "CreateFileCount"));
        }

        [Fact]
        public async Task CopyToOtherFoldersAndDownloadReasonAreKept()
        {
            string token = await SignInAsync();
            int source = await CreateFolderAsync(token, 1);
            int target = await CreateFolderAsync(token, 1);
            int file = await UploadAsync(token, source, "sent.txt");

            await CallAsync(token, "SendFileToOtherFolders", ("fileId", file.ToString()), ("folderIds", target.ToString()));
            await CallAsync(token, "InsertDownloadDesc", ("fileId", file.ToString()), ("downloadDesc", "for the audit"));

            Assert.Equal(1L, await server.ExecuteScalarAsync($"select count(*) from DmsFile where ParentFolderId = {target} and FileName = 'sent.txt'"));
            Assert.Equal(1L, await server.ExecuteScalarAsync($"select count(*) from LogOperation where OptSourceId = {file} and OptType = 314 and OptContent = 'for the audit'"));
        }

        [Fact]
        public async Task PermissionTemplateOfAFolderIsInheritedBelowIt()
        {
            string token = await SignInAsync();
            int parent = await CreateFolderAsync(token, 1);
            int child = await CreateFolderAsync(token, parent);
            await server.ExecuteAsync($"insert into DmsPermissionTemplate (TemplateName, OwnerType, OwnerId) values ('readers', 1, {parent})");

            JsonElement inherited = await CallAsync(token, "GetSuccessionPermissionTemplateId", ("folderId", child.ToString()));
            JsonElement none = await CallAsync(token, "GetSuccessionPermissionTemplateId", ("folderId", (await CreateFolderAsync(token, 1)).ToString()));

            Assert.Equal(0, inherited.GetProperty("result").GetInt32());
            Assert.Equal(Convert.ToInt32(await server.ExecuteScalarAsync($"select TemplateId from DmsPermissionTemplate where OwnerId = {parent}")), inherited.GetProperty("templateId").GetInt32());
            Assert.Equal(1, none.GetProperty("result").GetInt32());
        }

        [Fact]
        public async Task MapNodeIsReadByItsIdAndAMissingOneIsRefused()
        {
            string token = await SignInAsync();
            int node = (await CallAsync(token, "AddMapNode", ("mnName", "details node"), ("mnData", "d"), ("mnParentId", "0"), ("mnType", "1"))).GetProperty("mnId").GetInt32();

            JsonElement map = await CallAsync(token, "GetMapNodeById", ("entryId", node.ToString()));

            Assert.Equal("details node", map.GetProperty("map").GetProperty("name").GetString());
            Assert.Equal(-1, map.GetProperty("map").GetProperty("perm").GetInt32());
            Assert.Equal(1, (await CallAsync(token, "GetMapNodeById", ("entryId", "999999"))).GetProperty("result").GetInt32());
        }

        [Fact]
        public async Task VersionStrategyWithOldVersionCleanupMakesItsPlanAndTask()
        {
            string token = await SignInAsync();
            int folder = await CreateFolderAsync(token, 1);

            JsonElement set = await CallAsync(token, "SetFolderPropertyVerStrategy", ("folderId", folder.ToString()), ("folderProperty_VerStrategyIsAuditing", "0"),
                ("folderProperty_StrategyEnableMetaVer", "0"), ("folderProperty_VerStrategyType", "1"), ("folderProperty_PrimaryVerNum", "3"), ("folderProperty_SecondaryVerNum", "2"),
                ("folderProperty_VerStrategyIsCheckOut", "0"), ("folderProperty_AutoDelVer", "true"), ("folderProperty_StrategyAutoDelOldVers", "true"),
                ("planPerods", "1"), ("day", "2"), ("time", "3"), ("taskInfo", "clean"), ("planId", "0"), ("taskId", "0"));

            Assert.Equal(0, set.GetProperty("result").GetInt32());
            JsonElement plan = set.GetProperty("plan");
            Assert.Equal("AutoDelOldVer_" + folder, plan.GetProperty("planName").GetString());
            Assert.Equal(3, plan.GetProperty("planTime").GetInt32());
            Assert.Equal("clean", plan.GetProperty("taskInfo").GetString());
            Assert.Equal(3L, Convert.ToInt64(await server.ExecuteScalarAsync($"select MainVersionCount from DmsVersionStrategy where FolderId = {folder}")));
        }

        [Fact]
        public async Task SecurityLevelsAreCreatedChangedDeletedAndANameIsTakenOnce()
        {
            string token = await SignInAsync();
            string name = "Level " + Guid.NewGuid().ToString("N").Substring(0, 8);
            int level = (await CallAsync(token, "CreateSecLevel", ("secLevelName", name), ("secLevelDegree", "3"))).GetProperty("secLevelId").GetInt32();
            Assert.Equal(2, (await CallAsync(token, "CreateSecLevel", ("secLevelName", name), ("secLevelDegree", "4"))).GetProperty("result").GetInt32());

            await CallAsync(token, "ChangeSecLevel", ("secLevelId", level.ToString()), ("secLevelName", name + "!"), ("secLevelDegree", "5"));
            JsonElement changed = (await CallAsync(token, "GetSecLevel")).GetProperty("secLevelList").EnumerateArray().Single(l => l.GetProperty("SecLevelId").GetInt32() == level);
            Assert.Equal(5, changed.GetProperty("SecLevelDegree").GetInt32());

            Assert.Equal(0, (await CallAsync(token, "DeleteSecLevel", ("secLevelId", level.ToString()))).GetProperty("result").GetInt32());
            Assert.Equal(2, (await CallAsync(token, "DeleteSecLevel", ("secLevelId", level.ToString()))).GetProperty("result").GetInt32());
        }

        [Fact]
        public async Task TagsAreCountedAndAUsersTagIsDeletedByName()
        {
            string token = await SignInAsync();
            string tag = "t" + Guid.NewGuid().ToString("N").Substring(0, 8);
            int file = await UploadAsync(token, await CreateFolderAsync(token, 1), "tagged.txt");
            await server.ExecuteAsync($"insert into DmsObjTag (ObjId, TagName, Content, CreateTime, Creator) values ({file}, '{tag}', null, now(), 2)");
            await CallAsync(token, "CreateUserTagBatch", ("tagNames", tag + ", other"));

            JsonElement all = (await CallAsync(token, "GetTagsAll", ("PageNum", "1"), ("themeColor", "0"))).GetProperty("Tags");
            Assert.Equal("1", all.EnumerateArray().Single(t => t.GetProperty("tagName").GetString() == tag).GetProperty("count").GetString());
            Assert.Contains("other", (await CallAsync(token, "GetCurrentUserTagList")).GetProperty("tags").EnumerateArray().Select(t => t.GetString()));

            await CallAsync(token, "DeleteFileTagByTagName", ("tagName", tag));
            Assert.DoesNotContain(tag, (await CallAsync(token, "GetCurrentUserTagList")).GetProperty("tags").EnumerateArray().Select(t => t.GetString()));
        }

        [Fact]
        public async Task PdfOfAFileIsAttachedToItAndAMissingFileIsRefused()
        {
            string token = await SignInAsync();
            int file = (await server.UploadAsync(token, await CreateFolderAsync(token, 1), "minutes.rtf", Encoding.ASCII.GetBytes(@"{\rtf1\ansi Minutes of the meeting\par}")))
                .GetProperty("files")[0].GetProperty("fileId").GetInt32();

            Assert.Equal(0, (await CallAsync(token, "GeneratePdfAttachment", ("fileId", file.ToString()))).GetProperty("result").GetInt32());

            JsonElement attached = (await CallAsync(token, "GetAttachFile", ("fileId", file.ToString()), ("currentPage", "1"), ("pageSize", "10"))).GetProperty("attachFile").EnumerateArray().Single();
            Assert.Equal("minutes.pdf", attached.GetProperty("name").GetString());
            Assert.Equal("%PDF", Encoding.ASCII.GetString(await server.DownloadAsync(token, attached.GetProperty("id").GetInt32()), 0, 4));
            Assert.Equal(701, (await CallAsync(token, "GeneratePdfAttachment", ("fileId", "999999"))).GetProperty("result").GetInt32());
        }

        [Fact]
        public async Task ZipPackageOfFilesAndFoldersButNotShortcutsIsPutInTheAgentsFolderAndAMissingFileMakesNone()
        {
            string token = await SignInAsync();
            string agentFolder = Path.Combine(Path.GetTempPath(), "fex-" + Guid.NewGuid().ToString("N"));
            int folder = await CreateFolderAsync(token, 1);
            int inner = await CreateFolderAsync(token, folder);
            await UploadAsync(token, inner, "inner.txt");
            await CallAsync(token, "CreateShortcut", ("parentId", inner.ToString()), ("name", "to company"), ("entryId", "1"), ("entryType", "1"));
            int file = await UploadAsync(token, 1, "outer " + Guid.NewGuid().ToString("N") + ".txt");
            Assert.Equal(0, (await CallAsync(token, "FexAgentFileSave", ("path", agentFolder))).GetProperty("result").GetInt32());

            JsonElement zipped = await CallAsync(token, "ZipFileOrFolder", ("strJson", $"{{\"FileIds\":[{file}],\"FolderIds\":[{folder}],\"ZipName\":\"package.zip\"}}"));
            JsonElement missing = await CallAsync(token, "ZipFileOrFolder", ("strJson", "{\"FileIds\":[999999],\"ZipName\":\"missing.zip\"}"));

            Assert.Equal(0, zipped.GetProperty("result").GetInt32());
            using (ZipArchive zip = ZipFile.OpenRead(Path.Combine(agentFolder, "package.zip")))
            {
                ZipArchiveEntry innerEntry = zip.Entries.Single(e => e.FullName.EndsWith("/inner.txt"));
                Assert.Equal(3, innerEntry.FullName.Split('/').Length);
                Assert.Equal("inner.txt", new StreamReader(innerEntry.Open()).ReadToEnd());
                Assert.Contains(zip.Entries, e => e.FullName.StartsWith("outer "));
                Assert.DoesNotContain(zip.Entries, e => e.FullName.EndsWith(".link"));
            }
            Assert.Equal(701, missing.GetProperty("result").GetInt32());
            Assert.False(File.Exists(Path.Combine(agentFolder, "missing.zip")));
        }

        private async Task<int> AdminRowAsync(string token, string column)
        {
            JsonElement report = await CallAsync(token, "GetAllRptUserOperationCount", ("pageNum", "1"), ("pageSize", "10"), ("sortField", "UserName"), ("sortDesc", "false"),
                ("userIdArray", "2"), ("deptId", ""), ("beginTime", DateTime.Today.ToString("yyyy-MM-dd")), ("endTime", DateTime.Today.ToString("yyyy-MM-dd")));
            return report.GetProperty("rptUserOperationCount").EnumerateArray().Single().GetProperty(column).GetInt32();
        }

        private async Task<string> SignInAsync()
        {
            return await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
        }

        private async Task<int> CreateFolderAsync(string token, int parentFolderId)
        {
            JsonElement created = await CallAsync(token, "CreateFolder", ("parentFolderId", parentFolderId.ToString()), ("name", "Details " + Guid.NewGuid().ToString("N")));
            return created.GetProperty("folder").GetProperty("id").GetInt32();
        }

        private async Task<int> UploadAsync(string token, int folderId, string name)
        {
            return (await server.UploadAsync(token, folderId, name, Encoding.UTF8.GetBytes(name))).GetProperty("files")[0].GetProperty("fileId").GetInt32();
        }

        private Task<JsonElement> CallAsync(string token, string fun, params (string Name, string Value)[] fields)
        {
            return server.WebCoreAsync("WebClient", fun, token, fields);
        }
    }
}
