using System;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// A folder's size and child counts, the personal space report, a folder's name and path, and the checks of
    /// the sign-in, profile, invitation and team edit handlers.
    /// </summary>
    [Collection("server")]
    public class SpaceReportTests
    {
        private readonly ServerFixture server;

        public SpaceReportTests(ServerFixture server)
        {
            this.server = server;
        }

        private Task<JsonElement> WebClientAsync(string token, string fun, params (string, string)[] fields)
        {
            return server.WebCoreAsync("WebClient", fun, token, fields);
        }

        [Fact]
        public async Task FolderSizeAndChildrenAreCountedAndAMissingFolderIsNot()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string name = "Sized " + Guid.NewGuid().ToString("N");
            int folderId = (await WebClientAsync(token, "CreateFolder", ("parentFolderId", "1"), ("name", name))).GetProperty("folder").GetProperty("id").GetInt32();
            await WebClientAsync(token, "CreateFolder", ("parentFolderId", folderId.ToString()), ("name", "inner"));
            await server.UploadAsync(token, folderId, "five.txt", Encoding.UTF8.GetBytes("12345"));

            JsonElement counted = await WebClientAsync(token, "GetFolderSizeChildCount", ("folderId", folderId.ToString()), ("recalculate", "true"));
            JsonElement missing = await WebClientAsync(token, "GetFolderSizeChildCount", ("folderId", "999999"));
            JsonElement named = await WebClientAsync(token, "GetFolderNameById", ("folderId", folderId.ToString()));

            Assert.Equal((5L, 1, 1), (counted.GetProperty("folderSize").GetInt64(), counted.GetProperty("childFolders").GetInt32(), counted.GetProperty("childFiles").GetInt32()));
            Assert.Equal(801, missing.GetProperty("result").GetInt32());
            Assert.Equal(name, named.GetProperty("name").GetString());
        }

        [Fact]
        public async Task PersonalSpaceIsListedForItsUserAndCountedByUsage()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            int adminId = Convert.ToInt32(await server.ExecuteScalarAsync("select IdentityId from UserModel where Account = 'admin'"));

            JsonElement listed = await WebClientAsync(token, "GetUserPersonalSize", ("pageNum", "1"), ("pageSize", "10"), ("userIds", adminId.ToString()), ("sortField", "FolderSize"), ("sortDesc", "false"));
            JsonElement counts = await WebClientAsync(token, "GetAllUserPersonalSizeCount", ("strPercentList", "0,50"));
            int all = Convert.ToInt32(await server.ExecuteScalarAsync("select count(*) from DmsFolder where ParentFolderId = 2 and IsDeleted = 0"));

            Assert.Equal(new[] { "admin" }, listed.GetProperty("rptUserPersonalSizeCount").EnumerateArray().Select(r => r.GetProperty("userLoginName").GetString()));
            Assert.Equal($"{all},{all},0", counts.GetProperty("rptStrUserPersonalSizeCountList").GetString());
        }

        [Fact]
        public async Task SignInIsCheckedByTheToken()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);

            Assert.True((await WebClientAsync(token, "CheckIfLogin")).GetProperty("result").GetBoolean());
            Assert.False((await WebClientAsync("no-such-token", "CheckIfLogin")).GetProperty("result").GetBoolean());
        }

        [Fact]
        public async Task ProfileTakesAMobileNumberNoOtherUserHas()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string mobile = "139" + new Random().Next(10000000, 99999999);
            string taken = "138" + new Random().Next(10000000, 99999999);
            await server.ExecuteAsync($"update UserModel set Mobile = '{taken}' where Account = 'system'");
            string email = Convert.ToString(await server.ExecuteScalarAsync("select Email from UserModel where Account = 'admin'"));

            JsonElement saved = await WebClientAsync(token, "SaveUserInfo", ("ModifyPerDetails_txtMobile", mobile), ("ModifyPerDetails_txtEmail", email), ("ModifyPerDetails_chkGenderMale", "1"));
            JsonElement refused = await WebClientAsync(token, "SaveUserInfo", ("ModifyPerDetails_txtMobile", taken), ("ModifyPerDetails_txtEmail", email), ("ModifyPerDetails_chkGenderMale", "1"));

            Assert.Equal(0, saved.GetProperty("result").GetInt32());
            Assert.Equal(mobile, await server.ExecuteScalarAsync("select Mobile from UserModel where Account = 'admin'"));
            Assert.Equal(225, refused.GetProperty("result").GetInt32());
        }

        [Fact]
        public async Task InvitationAndTeamEditRefuseWhatIsMissingOrInvalid()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);

            Assert.Equal("error_invite_emailisnull", (await WebClientAsync(token, "InviteExternalUser", ("teamId", "1"))).GetProperty("result").GetString());
            Assert.Equal("error_invite_teamidisnull", (await WebClientAsync(token, "InviteExternalUser", ("mails", "a@example.com"), ("teamId", "0"))).GetProperty("result").GetString());
            Assert.Equal("teamName:err_empty", (await WebClientAsync(token, "SaveTeamEdit", ("teamName", " "), ("folderId", "5"), ("teamId", "1"))).GetProperty("errormsg").GetString());
            Assert.Equal("teamName:err_invalid", (await WebClientAsync(token, "SaveTeamEdit", ("teamName", "a#b"), ("folderId", "5"), ("teamId", "1"))).GetProperty("errormsg").GetString());
            Assert.Equal("teamFolderId:err_nodata", (await WebClientAsync(token, "SaveTeamEdit", ("teamName", "team"), ("folderId", "0"), ("teamId", "1"))).GetProperty("errormsg").GetString());
        }
    

        [Fact]
        public async Task FolderBasicSettingsAreSavedButNotADuplicateNameOrAnUnknownUploadType()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string name = "Basic " + Guid.NewGuid().ToString("N");
            int folderId = (await WebClientAsync(token, "CreateFolder", ("parentFolderId", "1"), ("name", name))).GetProperty("folder").GetProperty("id").GetInt32();
            string taken = "Taken " + Guid.NewGuid().ToString("N");
            await WebClientAsync(token, "CreateFolder", ("parentFolderId", "1"), ("name", taken));
            (string, string)[] settings = { ("folderId", folderId.ToString()), ("maxFolderSize", "0"), ("alertSize", "0"), ("maxFileSize", "100"), ("forbiddenFileExtensions", ".exe"), ("securityLevelId", "0"), ("repeatedFileNameForbidden", "true") };

            JsonElement saved = await WebClientAsync(token, "FolderBasicSet", settings.Append(("folderName", name + " renamed")).Append(("uploadType", "0")).ToArray());
            JsonElement duplicate = await WebClientAsync(token, "FolderBasicSet", settings.Append(("folderName", taken)).Append(("uploadType", "0")).ToArray());
            JsonElement unknownType = await WebClientAsync(token, "FolderBasicSet", settings.Append(("folderName", name + " renamed")).Append(("uploadType", "9")).ToArray());

            Assert.Equal(0, saved.GetProperty("result").GetInt32());
            Assert.Equal(name + " renamed|.exe|100", await server.ExecuteScalarAsync($"select concat(FolderName, '|', FolderForbiddenFileExtensions, '|', FolderMaxFileSize) from DmsFolder where FolderId = {folderId}"));
            Assert.Equal("True", await server.ExecuteScalarAsync($"select CfgValue from DmsFolderCfg where FolderId = {folderId} and CfgKind = 4"));
            Assert.Equal(806, duplicate.GetProperty("result").GetInt32());
            Assert.Equal(2, unknownType.GetProperty("result").GetInt32());
        }
    }
}
