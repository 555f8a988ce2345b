using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// The system settings that SystemManager saves and reads back.
    /// </summary>
    [Collection("server")]
    public class SystemSettingsTests
    {
        private readonly ServerFixture server;

        public SystemSettingsTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task SmtpSettingsAreSavedAndReadBack()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);

            JsonElement saved = await WebCore.PostAsync(server, token, InstanceSettings("0"));
            JsonElement config = (await WebCore.PostAsync(server, token, "module", "SystemManager", "fun", "GetInstanceConfig")).GetProperty("config");

            Assert.Equal(0, saved.GetProperty("result").GetInt32());
            Assert.Equal("smtp.example.org", config.GetProperty("smtpServer").GetString());
            Assert.Equal(2525, config.GetProperty("smtpPort").GetInt32());
            Assert.Equal("mailer", config.GetProperty("smtpUserName").GetString());
            Assert.Equal("******", config.GetProperty("smtpPassword").GetString());
        }

        [Fact]
        public async Task BatchDownloadLimitThatIsNoNumberIsRefused()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);

            JsonElement saved = await WebCore.PostAsync(server, token, InstanceSettings("many"));

            Assert.Equal(7, saved.GetProperty("result").GetInt32());
        }

        [Fact]
        public async Task ClientSettingsWithTheEscAutoLoginOfTheLoginStrategyAreSavedAndReadBack()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);

            JsonElement saved = await WebCore.PostAsync(server, token, "module", "SystemManager", "fun", "virtualDiskSet", "CacheDefaultPath", "/tmp/cache", "CacheMaxDisk", "false",
                "CachePathChange", "false", "IsHashCheck", "false", "IsIncrement", "false", "IsRevitPlugIn", "false", "IsSynChro", "true", "enableEscAutoLogin", "true",
                "escAutoLoginPwd", "Esc@2026", "fileModifiedFrom", "1", "prohibitCopy", "false:false");
            JsonElement read = await WebCore.PostAsync(server, token, "module", "SystemManager", "fun", "GetVirtualDiskSet");

            Assert.Equal(0, saved.GetProperty("result").GetInt32());
            Assert.True(read.GetProperty("IsSynChro").GetBoolean());
            Assert.True(read.GetProperty("enableEscAutoLogin").GetBoolean());
            Assert.Equal("******", read.GetProperty("escAutoLoginPwd").GetString());
        }

        [Fact]
        public async Task EscAutoLoginPasswordIsShownMaskedAndKeptWhenTheMaskIsSavedBack()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            (string Name, string Value)[] fields = { ("CacheDefaultPath", "/tmp/cache"), ("CacheMaxDisk", "false"), ("CachePathChange", "false"), ("IsHashCheck", "false"), ("IsIncrement", "false"),
                ("IsRevitPlugIn", "false"), ("IsSynChro", "true"), ("enableEscAutoLogin", "true"), ("fileModifiedFrom", "1"), ("prohibitCopy", "false:false") };
            const string stored = "select CfgValue from DmsInstanceCfg where CfgName = 'LoginStrategyInfo'";

            await server.WebCoreAsync("SystemManager", "virtualDiskSet", token, fields.Append(("escAutoLoginPwd", "Esc@2026")).ToArray());
            object saved = await server.ExecuteScalarAsync(stored);
            JsonElement config = (await server.WebCoreAsync("SystemManager", "GetInstanceConfig", token)).GetProperty("config");
            await server.WebCoreAsync("SystemManager", "virtualDiskSet", token, fields.Append(("escAutoLoginPwd", config.GetProperty("escAutoLoginPwd").GetString())).ToArray());

            Assert.Equal("******", config.GetProperty("escAutoLoginPwd").GetString());
            Assert.Equal(saved, await server.ExecuteScalarAsync(stored));
        }

        [Fact]
        public async Task TemplatesAreCreatedChangedAndRefusedTwice()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);

            JsonElement created = await WebCore.PostAsync(server, token, "module", "SystemManager", "fun", "CreateSysTemplate", "category", "CommonTitle", "name", "Greeting", "lang", "en", "content", "Hello");
            JsonElement again = await WebCore.PostAsync(server, token, "module", "SystemManager", "fun", "CreateSysTemplate", "category", "CommonTitle", "name", "Greeting", "lang", "en", "content", "Hi");
            await WebCore.PostAsync(server, token, "module", "SystemManager", "fun", "ChangeSysTemplate", "category", "CommonTitle", "name", "Greeting", "lang", "en", "content", "Good day");
            JsonElement info = await WebCore.PostAsync(server, token, "module", "SystemManager", "fun", "GetSystemManageInfo");

            Assert.Equal(0, created.GetProperty("result").GetInt32());
            Assert.Equal(1, again.GetProperty("result").GetInt32());
            JsonElement title = info.GetProperty("mailTitle").EnumerateArray().Single(t => t.GetProperty("Name").GetString() == "Greeting");
            Assert.Equal("Good day", title.GetProperty("Content").GetString());
        }

        [Fact]
        public async Task MenuEntryPlacedInAModuleIsInTheMenuTreeUntilItIsTakenOut()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            await WebCore.PostAsync(server, token, "module", "SystemManager", "fun", "AddMenuconfig", "menuid", "", "command", "../app/reports", "icon", "chart",
                "textzhcn", "报表", "textzhtw", "報表", "texten", "Reports", "textjp", "R", "type", "'report'", "perm", "read", "moduleType", "report", "parentId", "0", "isSystem", "0");
            JsonElement all = await WebCore.PostAsync(server, token, "module", "SystemManager", "fun", "GetAllMenuconfigInfo", "language", "en");
            string menuId = all.GetProperty("allList").EnumerateArray().Single(m => m.GetProperty("Command").GetString() == "../app/reports").GetProperty("Id").GetInt32().ToString();

            await WebCore.PostAsync(server, token, "module", "SystemManager", "fun", "UpdateMenuConfig", "isshow", "1", "sortnum", "2", "menuid", menuId, "moduleid", "report", "type", "report");
            JsonElement shown = await WebCore.PostAsync(server, token, "module", "SystemManager", "fun", "GetMenuConfigJsonData", "language", "en", "update", "1");
            JsonElement deleted = await WebCore.PostAsync(server, token, "module", "SystemManager", "fun", "DeleteMenu", "moduleid", "report", "typeid", "report", "menuid", menuId);
            JsonElement hidden = await WebCore.PostAsync(server, token, "module", "SystemManager", "fun", "GetMenuConfigJsonData", "language", "en", "update", "1");

            Assert.Contains(shown.GetProperty("menuData").EnumerateArray(), m => m.GetProperty("text").GetString() == "Reports");
            Assert.Equal(0, deleted.GetProperty("result").GetInt32());
            Assert.DoesNotContain(hidden.GetProperty("menuData").EnumerateArray(), m => m.GetProperty("text").GetString() == "Reports");
        }

        [Fact]
        public async Task ArchivePlanIsCreatedAndAnUnknownPlanIsNotFound()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);

            await WebCore.PostAsync(server, token, "module", "SystemManager", "fun", "CreateArchiveTaskPlan", "planName", "LoginLogArchive", "planPeriods", "1", "planDay", "1",
                "planTime", "2", "planConfig", "", "planMonth", "1", "planSpace", "1", "startDate", "", "endDate", "", "taskName", "archive", "taskInfo", "login",
                "taskAssembly", "MelvoZa.Archive", "planExecTime", "");
            JsonElement found = await WebCore.PostAsync(server, token, "module", "SystemManager", "fun", "GetArchiveTaskPlanByName", "planName", "LoginLogArchive");
            JsonElement missing = await WebCore.PostAsync(server, token, "module", "SystemManager", "fun", "GetArchiveTaskPlanByName", "planName", "NoSuchPlan");

            Assert.Equal(2, found.GetProperty("plan").GetProperty("planTime").GetInt32());
            Assert.Equal("archive", found.GetProperty("plan").GetProperty("taskName").GetString());
            Assert.Equal(1, missing.GetProperty("result").GetInt32());
        }

        [Fact]
        public async Task ArchiveDatabaseCheckOnAnotherServerDoesNotTakeTheStoredPassword()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string database = new MySqlConnector.MySqlConnectionStringBuilder(server.ConnectionString).Database;
            await server.WebCoreAsync("SystemManager", "SetInstanceArchiveConfig", token, ("serverName", "localhost"), ("dbName", database), ("dbUser", "melvoza"), ("dbPwd", "melvoza"));

            JsonElement other = await server.WebCoreAsync("SystemManager", "VerifyDbConn", token, ("serverName", "127.0.0.1"), ("dbName", database), ("dbUser", "melvoza"), ("dbPwd", "******"));

            Assert.False(other.GetProperty("isCanConn").GetBoolean());
        }

        [Fact]
        public async Task AppNavigationWithATakenNameIsRefusedAndAHiddenOneIsNotShown()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string name = System.Guid.NewGuid().ToString("N");

            JsonElement added = await WebCore.PostAsync(server, token, "module", "SystemManager", "fun", "AddAppNavigate", "zhcn", name, "en", name, "type", "3", "iconName", "app");
            JsonElement taken = await WebCore.PostAsync(server, token, "module", "SystemManager", "fun", "AddAppNavigate", "zhcn", "other", "en", name, "type", "3", "iconName", "app");
            string id = added.GetProperty("subKey").GetInt32().ToString();
            JsonElement shown = await WebCore.PostAsync(server, token, "module", "SystemManager", "fun", "GetShowSubNav", "navType", "3", "lang", "en");
            await WebCore.PostAsync(server, token, "module", "SystemManager", "fun", "editSubNavShow", "id", id);
            JsonElement hidden = await WebCore.PostAsync(server, token, "module", "SystemManager", "fun", "GetShowSubNav", "navType", "3", "lang", "en");

            Assert.Equal(0, added.GetProperty("result").GetInt32());
            Assert.Equal(2, taken.GetProperty("result").GetInt32());
            Assert.Contains(shown.GetProperty("nav").EnumerateArray(), n => n.GetProperty("title").GetString() == name);
            Assert.DoesNotContain(hidden.GetProperty("nav").EnumerateArray(), n => n.GetProperty("title").GetString() == name);
        }

        [Fact]
        public async Task FileHandedOverIsListedForItsNewCreator()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int fileId = await IsolationTests.UploadAsync(server, token);

            JsonElement assigned = await WebCore.PostAsync(server, token, "module", "SystemManager", "fun", "AssignFileCreatorOrModifyOperator", "fileIds", fileId.ToString(), "newUserId", "1", "oldUserId", "2", "isCreate", "true");
            JsonElement ofNew = await WebCore.PostAsync(server, token, "module", "SystemManager", "fun", "GetCreateOrModifyFileByUserId", "userId", "1", "isCreate", "true", "pageSize", "1000");
            JsonElement ofOld = await WebCore.PostAsync(server, token, "module", "SystemManager", "fun", "GetCreateOrModifyFileByUserId", "userId", "2", "isCreate", "true", "pageSize", "1000");

            Assert.Equal(0, assigned.GetProperty("result").GetInt32());
            Assert.Contains(ofNew.GetProperty("files").EnumerateArray(), f => f.GetProperty("fileId").GetInt32() == fileId);
            Assert.DoesNotContain(ofOld.GetProperty("files").EnumerateArray(), f => f.GetProperty("fileId").GetInt32() == fileId);
        }

        [Fact]
        public async Task FolderMailTemplateIsCreatedOnceAndChanged()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string[] template = { "module", "SystemManager", "fun", "CreateFolderTemplate", "folderId", "6", "category", "ShareMail", "name", "Share", "lang", "en", "content", "Hello", "title", "Shared" };

            JsonElement created = await WebCore.PostAsync(server, token, template);
            JsonElement again = await WebCore.PostAsync(server, token, template);
            await WebCore.PostAsync(server, token, "module", "SystemManager", "fun", "ChangeFolderTemplate", "folderId", "6", "category", "ShareMail", "name", "Share", "lang", "en", "content", "Hi", "title", "Shared");
            JsonElement templates = await WebCore.PostAsync(server, token, "module", "SystemManager", "fun", "GetFolderTemplates", "folderId", "6", "category", "ShareMail");

            Assert.Equal(0, created.GetProperty("result").GetInt32());
            Assert.Equal(1, again.GetProperty("result").GetInt32());
            Assert.Equal("Hi", templates.GetProperty("templates").EnumerateArray().Single().GetProperty("content").GetString());
        }

        [Fact]
        public async Task LoginLogArchiveWithoutItsDatabaseAnswersTheErrorAndOtherLogTypesAreNotCleared()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string tomorrow = System.DateTime.Now.AddDays(1).ToString("yyyy-MM-dd");
            await WebCore.PostAsync(server, token, "module", "SystemManager", "fun", "SetInstanceArchiveConfig", "serverName", "127.0.0.1", "dbName", "no_such_archive", "dbUser", "melvoza", "dbPwd", "melvoza");

            JsonElement archived = await WebCore.PostAsync(server, token, "module", "SystemManager", "fun", "HandArchiveLog", "time", tomorrow, "logType", "1");
            JsonElement otherType = await WebCore.PostAsync(server, token, "module", "SystemManager", "fun", "DeleteLog", "time", tomorrow, "logType", "2");

            Assert.Equal(1, archived.GetProperty("result").GetInt32());
            Assert.Contains("no_such_archive", archived.GetProperty("error").GetString());
            Assert.Equal(1, otherType.GetProperty("result").GetInt32());
        }

        private static string[] InstanceSettings(string batchDownLoadMaxFileSize)
        {
            return new[]
            {
                "module", "SystemManager", "fun", "SetInstanceConfig", "defaultPublishDay", "7", "enableFolderMetaData", "false",
                "publishExternalAddress", "http://127.0.0.1/", "loginPageUrl", "/api/auth/login", "defaultRedirectUrl", "/index.html",
                "messageServerAddress", "", "defaultTab", "", "grayFileCanNotPreview", "false", "isEnableFilePower", "false",
                "ICSApiAddress", "", "chunked", "true", "chunkSize", "5", "downloadChunkSize", "5", "TopPersonalMaxFolderSize", "1",
                "TeamContentLibDefaultSize", "2", "fileTagsLimit", "10", "language", "en", "directoryTreePageSize", "100",
                "ocrType", "0", "sendMailServerType", "0", "smtpEmail", "mailer@example.org", "smtpPassword", "secret",
                "smtpUserName", "mailer", "smtpServer", "smtp.example.org", "smtpPort", "2525", "smtpUseSSL", "false",
                "smtpUseAuthentication", "true", "searchNoPermItem", "false", "searchNoRemarkInfo", "false",
                "openTheThirdPartyProcess", "false", "searchTrsUserPassword", "", "batchDownLoadMaxFileSize", batchDownLoadMaxFileSize,
                "batchDownLoadMaxFileCount", "0", "MemberOptionMode", "0", "secondPass", "false", "isEnablePublicDown", "false", "isEnablePublicEdit", "false",
            };
        }
    }

    /// <summary>
    /// Calls of the WebCore dispatcher with a signed-in user's token.
    /// </summary>
    internal static class WebCore
    {
        public static async Task<JsonElement> PostAsync(ServerFixture server, string token, params string[] namesAndValues)
        {
            var values = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("token", token) };
            for (int i = 0; i < namesAndValues.Length; i += 2)
            {
                values.Add(new KeyValuePair<string, string>(namesAndValues[i], namesAndValues[i + 1]));
            }
            HttpResponseMessage response = await server.Client.PostAsync("/WebCore", new FormUrlEncodedContent(values));
            return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
        }
    }
}
