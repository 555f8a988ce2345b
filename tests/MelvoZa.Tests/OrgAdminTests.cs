using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// The organisation administration page /Admin/Org: the tree, the users of a node, moving and deleting
    /// departments, the department, user, position and group sheets imported and exported, and the sign-in report.
    /// </summary>
    [Collection("server")]
    public class OrgAdminTests
    {
        private readonly ServerFixture server;

        public OrgAdminTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task DepartmentsAreListedMovedAmongTheirSiblingsAndDeletedOnlyWhenEmpty()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string first = "First" + Guid.NewGuid().ToString("N").Substring(0, 6), second = "Second" + Guid.NewGuid().ToString("N").Substring(0, 6);
            await server.WebCoreAsync("OrgnizationManager", "InsertDepartment", token, ("ParentDeptId", "1"), ("name", first), ("level", "0"));
            int secondId = (await server.WebCoreAsync("OrgnizationManager", "InsertDepartment", token, ("ParentDeptId", "1"), ("name", second), ("level", "0")))
                .GetProperty("department").GetProperty("id").GetInt32();
            await server.WebCoreAsync("OrgnizationManager", "InsertDepartment", token, ("ParentDeptId", secondId.ToString()), ("name", "Child"), ("level", "0"));
            JsonElement top = (await AdminAsync(token, "OrgTree"))[0];
            string Id(JsonElement node, string name) => node.GetProperty("children").EnumerateArray().First(c => c.GetProperty("name").GetString() == name).GetProperty("id").GetString();
            string topId = top.GetProperty("id").GetString(), firstId = Id(top, first), secondGuid = Id(top, second);

            JsonElement up = await AdminAsync(token, "MoveUp", ("json", "{\"orgId\":\"" + secondGuid + "\",\"orgType\":2}"));
            string[] names = (await AdminAsync(token, "Children?json=" + Uri.EscapeDataString("{\"orgId\":\"" + topId + "\",\"orgType\":2}")))
                .EnumerateArray().Select(c => c.GetProperty("name").GetString()).ToArray();
            JsonElement notEmpty = await AdminAsync(token, "Delete", ("json", "{\"orgId\":\"" + secondGuid + "\",\"orgType\":2}"));
            JsonElement deleted = await AdminAsync(token, "Delete", ("json", "{\"orgId\":\"" + firstId + "\",\"orgType\":2}"));
            JsonElement unknown = await AdminAsync(token, "Delete", ("json", "{\"orgId\":\"nothing\",\"orgType\":2}"));
            string firstOfAll = (await AdminAsync(token, "OrgTree"))[0].GetProperty("children")[0].GetProperty("id").GetString();
            JsonElement firstUp = await AdminAsync(token, "MoveUp", ("json", "{\"orgId\":\"" + firstOfAll + "\",\"orgType\":2}"));

            Assert.Equal(0, up.GetProperty("result").GetInt32());
            Assert.True(Array.IndexOf(names, second) < Array.IndexOf(names, first));
            Assert.Equal(1, notEmpty.GetProperty("result").GetInt32());
            Assert.Equal(0, deleted.GetProperty("result").GetInt32());
            Assert.Equal(1, unknown.GetProperty("result").GetInt32());
            Assert.Equal(1, firstUp.GetProperty("result").GetInt32());
        }

        [Fact]
        public async Task UsersOfADepartmentAreListedInTheOrderAsked()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string name = "Listed" + Guid.NewGuid().ToString("N").Substring(0, 6);
            int department = (await server.WebCoreAsync("OrgnizationManager", "InsertDepartment", token, ("ParentDeptId", "1"), ("name", name), ("level", "0")))
                .GetProperty("department").GetProperty("id").GetInt32();
            string account = "l" + Guid.NewGuid().ToString("N").Substring(0, 10);
            foreach (string suffix in new[] { "a", "b" })
            {
                await server.ExecuteAsync($"INSERT INTO UserModel (ID, Account, Name, Status, Role, Gender, PasswordWrongCount, EnablePersonFolder, MaxFolderSzie, PasswordLastChangeTime, CreateTime, MainDepartmentId) "
                    + $"SELECT '{Guid.NewGuid():N}', '{account + suffix}', '{suffix + account}', 0, 0, 0, 0, 0, 0, NOW(), NOW(), ID FROM DepartmentModel WHERE IdentityId = {department}");
            }
            string departmentId = (string)await server.ExecuteScalarAsync($"SELECT ID FROM DepartmentModel WHERE IdentityId = {department}");

            JsonElement users = await AdminAsync(token, "GetUsers", ("orgId", departmentId), ("orgType", "2"), ("page", "1"), ("rows", "10"), ("sort", "account"), ("order", "desc"));

            Assert.Equal(new[] { account + "b", account + "a" }, users.GetProperty("rows").EnumerateArray().Select(u => u.GetProperty("account").GetString()));
        }

        [Fact]
        public async Task DepartmentSheetIsImportedAndExported()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string code = "I" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string file = await UploadSheetAsync(token,
                new[] { "Department name", "Department code", "Parent department code", "Manager position name", "Manager position code", "Remark" },
                new[] { "Imported", code, "", "Imported manager", code + "M", "" },
                new[] { "Imported child", code + "C", code, "", "", "" },
                new[] { "Orphan", code + "O", "no-such-code", "", "", "" });

            JsonElement imported = await AdminAsync(token, "ImportDepartment?tempFileName=" + file);
            ISheet exported = await DownloadSheetAsync(token, "DownloadDepartmentImportFile?fill=1");
            var exportedRows = Enumerable.Range(1, exported.LastRowNum).Select(exported.GetRow).ToList();

            Assert.Equal(new[] { 1, 0, 0 }, imported.GetProperty("data").EnumerateArray().Select(r => r.GetProperty("importResult").GetInt32()));
            IRow child = exportedRows.Single(r => r.GetCell(1).StringCellValue == code + "C");
            Assert.Equal(code, child.GetCell(2).StringCellValue);
            Assert.Equal("Imported manager", exportedRows.Single(r => r.GetCell(1).StringCellValue == code).GetCell(3).StringCellValue);
        }

        [Fact]
        public async Task ImportFileIsKeptAsASheet()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            var upload = new HttpRequestMessage(HttpMethod.Post, "/Admin/Org/UploadImportFile") { Content = new MultipartFormDataContent { { new StringContent("plain notes"), "txtUploadFileBox", "notes.txt" } } };
            upload.Headers.Add("Cookie", "token=" + token);
            string location = (await server.Client.SendAsync(upload)).Headers.Location.ToString();

            HttpResponseMessage stored = await server.Client.GetAsync("/external/temp/" + location.Substring(location.IndexOf("tempFileName=") + 13));

            Assert.Equal("application/vnd.ms-excel", stored.Content.Headers.ContentType.MediaType);
        }

        [Fact]
        public async Task UserSheetIsImportedAndTheUsersOfItsPositionExported()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string code = "U" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var tree = new HttpRequestMessage(HttpMethod.Get, "/Admin/Position/OrgTree");
            tree.Headers.Add("Cookie", "token=" + token);
            string top = JsonDocument.Parse(await (await server.Client.SendAsync(tree)).Content.ReadAsStringAsync()).RootElement[0].GetProperty("id").GetString();
            var create = new HttpRequestMessage(HttpMethod.Post, "/Admin/Position/Create") { Content = new FormUrlEncodedContent(new Dictionary<string, string> { ["json"] = "{\"name\":\"Importer\",\"code\":\"" + code + "\",\"parentId\":\"" + top + "\"}" }) };
            create.Headers.Add("Cookie", "token=" + token);
            await server.Client.SendAsync(create);
            string file = await UploadSheetAsync(token,
                new[] { "dept", "positionName", "positionCode", "name", "account", "code", "gender", "email", "telephone", "mobile", "birthday", "personFolderSize" },
                new[] { "", "", code, "Ann", code + "a", code + "a", "F", "", "", "", "1990-01-02", "" },
                new[] { "", "", code, "Bob", code + "b", code + "b", "M", "", "", "", "", "" },
                new[] { "", "", code, "No account", "", code + "c", "", "", "", "", "", "" });
            JsonElement imported = await AdminAsync(token, "ImportUsers?tempFileName=" + file);
            string position = (string)await server.ExecuteScalarAsync($"SELECT ID FROM PositionModel WHERE Code = '{code}'");

            ISheet exported = await DownloadSheetAsync(token, "ExportUsers?json=" + Uri.EscapeDataString("{\"orgId\":\"" + position + "\",\"orgType\":4}"));

            Assert.Equal(new[] { 1, 0, 0 }, imported.GetProperty("data").EnumerateArray().Select(r => r.GetProperty("importResult").GetInt32()));
            Assert.Equal(new[] { code + "a", code + "b" }, Enumerable.Range(1, exported.LastRowNum).Select(r => exported.GetRow(r).GetCell(4).StringCellValue).OrderBy(a => a));
            Assert.Equal(code, exported.GetRow(1).GetCell(2).StringCellValue);
        }

        [Fact]
        public async Task UsersOfADepartmentWithoutAPositionAreExportedAndNoQueryIsRefused()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            (string name, string departmentId) = await DepartmentWithUsersAsync(token, "Export", "a", "b");
            await server.ExecuteAsync($"UPDATE UserModel SET Fax = '0301' WHERE Account = '{name}a'");

            ISheet exported = await DownloadSheetAsync(token, "ExportUsers?json=" + Uri.EscapeDataString("{\"orgId\":\"" + departmentId + "\",\"orgType\":2}"));
            ISheet exported1 = await DownloadSheetAsync(token, "ExportUsers1?json=" + Uri.EscapeDataString("{\"orgId\":\"" + departmentId + "\",\"orgType\":2}"));

            Assert.Equal(new[] { name + "a", name + "b" }, Enumerable.Range(1, exported.LastRowNum).Select(r => exported.GetRow(r).GetCell(4).StringCellValue).OrderBy(a => a));
            Assert.Equal("", exported.GetRow(1).GetCell(2).StringCellValue);
            foreach (ISheet sheet in new[] { exported, exported1 })
            {
                Assert.Equal("0301", Enumerable.Range(1, sheet.LastRowNum).Select(sheet.GetRow).Single(r => r.GetCell(4).StringCellValue == name + "a").GetCell(11).StringCellValue);
            }
            Assert.Equal("UserQueryModel is null", (await AdminAsync(token, "ExportUsers?json=null")).GetProperty("message").GetString());
        }

        [Fact]
        public async Task PositionAndGroupSheetsAreImportedAndExported()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string code = "Q" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string positions = await UploadSheetAsync(token,
                new[] { "positionName", "positionCode", "parentPositionCode", "remark" },
                new[] { "Planner", code, "", "" },
                new[] { "Junior planner", code + "J", code, "" });
            string groups = await UploadSheetAsync(token,
                new[] { "userGroupName", "userGroupCode", "remark" },
                new[] { "Planners " + code, code, "imported" },
                new[] { "Everyone again", "Everyone", "" });

            JsonElement importedPositions = await AdminAsync(token, "ImportPosition?tempFileName=" + positions);
            JsonElement importedGroups = await AdminAsync(token, "ImportGroup?tempFileName=" + groups);
            string top = (string)await server.ExecuteScalarAsync("SELECT ID FROM PositionModel WHERE IdentityId = 1");
            ISheet exportedPositions = await DownloadSheetAsync(token, "/Admin/Position/ExportPosition?id=" + top);
            ISheet exportedGroups = await DownloadSheetAsync(token, "/Admin/Group/ExprotGroups?name=Planners " + code);

            Assert.Equal(new[] { 0, 0 }, importedPositions.GetProperty("data").EnumerateArray().Select(r => r.GetProperty("importResult").GetInt32()));
            Assert.Equal(code, Enumerable.Range(1, exportedPositions.LastRowNum).Select(exportedPositions.GetRow).Single(r => r.GetCell(1).StringCellValue == code + "J").GetCell(2).StringCellValue);
            Assert.Equal(new[] { 1, 0 }, importedGroups.GetProperty("data").EnumerateArray().Select(r => r.GetProperty("importResult").GetInt32()));
            Assert.Equal(1, exportedGroups.LastRowNum);
            Assert.Equal(code, exportedGroups.GetRow(1).GetCell(1).StringCellValue);
        }

        [Fact]
        public async Task LoginReportOfADepartmentSplitsWhoSignedInThatDayFromWhoDidNot()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            (string name, string departmentId) = await DepartmentWithUsersAsync(token, "Login", "in", "out");
            await server.ExecuteAsync($"UPDATE UserModel SET Password = UPPER(MD5('Other@2026')) WHERE Account = '{name}in'");
            await server.SignInAsync(name + "in", "Other@2026");
            string today = DateTime.Now.ToString("yyyy-MM-dd");
            string Report(int status) => $"ExportLogin?begTime={today}&endTime={today}&type=1&istype={status}&DepartmentIds={departmentId}";

            ISheet signedIn = await DownloadSheetAsync(token, Report(0));
            ISheet notSignedIn = await DownloadSheetAsync(token, Report(1));

            Assert.Equal(1, signedIn.LastRowNum);
            Assert.Equal(name + "in", signedIn.GetRow(1).GetCell(0).StringCellValue);
            Assert.StartsWith(today, signedIn.GetRow(1).GetCell(4).StringCellValue);
            Assert.Equal(1, notSignedIn.LastRowNum);
            Assert.Equal(name + "out", notSignedIn.GetRow(1).GetCell(0).StringCellValue);
        }

        /// <summary>
        /// A new department under the top one, named with the prefix, holding a user made by InsertUser for each suffix (account:
        /// the department's name and the suffix); answers that name and the department's id.
        /// </summary>
        private async Task<(string Name, string Id)> DepartmentWithUsersAsync(string token, string prefix, params string[] suffixes)
        {
            string name = prefix + Guid.NewGuid().ToString("N").Substring(0, 6);
            int department = (await server.WebCoreAsync("OrgnizationManager", "InsertDepartment", token, ("ParentDeptId", "1"), ("name", name), ("level", "0")))
                .GetProperty("department").GetProperty("id").GetInt32();
            foreach (string suffix in suffixes)
            {
                await server.WebCoreAsync("OrgnizationManager", "InsertUser", token, ("departmentId", department.ToString()), ("loginName", name + suffix), ("userRealName", name + suffix), ("folderMaxSize", "0"));
            }
            return (name, (string)await server.ExecuteScalarAsync("SELECT ID FROM DepartmentModel WHERE IdentityId = " + department));
        }

        private async Task<string> UploadSheetAsync(string token, params string[][] rows)
        {
            var workbook = new HSSFWorkbook();
            ISheet sheet = workbook.CreateSheet("Import");
            for (int r = 0; r < rows.Length; r++)
            {
                IRow row = sheet.CreateRow(r);
                for (int c = 0; c < rows[r].Length; c++)
                {
                    row.CreateCell(c).SetCellValue(rows[r][c]);
                }
            }
            var stream = new MemoryStream();
            workbook.Write(stream);
            var upload = new HttpRequestMessage(HttpMethod.Post, "/Admin/Org/UploadImportFile") { Content = new MultipartFormDataContent { { new ByteArrayContent(stream.ToArray()), "txtUploadFileBox", "import.xls" } } };
            upload.Headers.Add("Cookie", "token=" + token);
            string location = (await server.Client.SendAsync(upload)).Headers.Location.ToString();
            return location.Substring(location.IndexOf("tempFileName=") + 13);
        }

        private async Task<ISheet> DownloadSheetAsync(string token, string action)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, action.StartsWith("/") ? action : "/Admin/Org/" + action);
            request.Headers.Add("Cookie", "token=" + token);
            return new HSSFWorkbook(await (await server.Client.SendAsync(request)).Content.ReadAsStreamAsync()).GetSheetAt(0);
        }

        private async Task<JsonElement> AdminAsync(string token, string action, params (string Name, string Value)[] values)
        {
            var request = new HttpRequestMessage(values.Length == 0 ? HttpMethod.Get : HttpMethod.Post, "/Admin/Org/" + action);
            if (values.Length > 0)
            {
                request.Content = new FormUrlEncodedContent(values.ToDictionary(v => v.Name, v => v.Value));
            }
            request.Headers.Add("Cookie", "token=" + token);
            return JsonDocument.Parse(await (await server.Client.SendAsync(request)).Content.ReadAsStringAsync()).RootElement;
        }
    }
}
