using System;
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
    /// B1, B2: the organisation administration page /Admin/Org: the tree, the users of a node, moving and deleting
    /// departments, and the department sheet imported and exported.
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
        public async Task UsersOfADepartmentAreListed()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string name = "Listed" + Guid.NewGuid().ToString("N").Substring(0, 6);
            int department = (await server.WebCoreAsync("OrgnizationManager", "InsertDepartment", token, ("ParentDeptId", "1"), ("name", name), ("level", "0")))
                .GetProperty("department").GetProperty("id").GetInt32();
            string account = "l" + Guid.NewGuid().ToString("N").Substring(0, 10);
            await server.ExecuteAsync($"INSERT INTO UserModel (ID, Account, Name, Status, Role, Gender, PasswordWrongCount, EnablePersonFolder, MaxFolderSzie, PasswordLastChangeTime, CreateTime, MainDepartmentId) "
                + $"SELECT '{Guid.NewGuid():N}', '{account}', '{account}', 0, 0, 0, 0, 0, 0, NOW(), NOW(), ID FROM DepartmentModel WHERE IdentityId = {department}");
            string departmentId = (string)await server.ExecuteScalarAsync($"SELECT ID FROM DepartmentModel WHERE IdentityId = {department}");

            JsonElement users = await AdminAsync(token, "GetUsers", ("orgId", departmentId), ("orgType", "2"), ("page", "1"), ("rows", "10"));

            Assert.Equal(account, Assert.Single(users.GetProperty("rows").EnumerateArray()).GetProperty("account").GetString());
        }

        [Fact]
        public async Task DepartmentSheetIsImportedAndExported()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string code = "I" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var workbook = new HSSFWorkbook();
            ISheet sheet = workbook.CreateSheet("Departments");
            string[][] rows =
            {
                new[] { "Department name", "Department code", "Parent department code", "Manager position name", "Manager position code", "Remark" },
                new[] { "Imported", code, "", "Imported manager", code + "M", "" },
                new[] { "Imported child", code + "C", code, "", "", "" },
                new[] { "Orphan", code + "O", "no-such-code", "", "", "" }
            };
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
            var upload = new HttpRequestMessage(HttpMethod.Post, "/Admin/Org/UploadImportFile") { Content = new MultipartFormDataContent { { new ByteArrayContent(stream.ToArray()), "txtUploadFileBox", "departments.xls" } } };
            upload.Headers.Add("Cookie", "token=" + token);
            string location = (await server.Client.SendAsync(upload)).Headers.Location.ToString();
            string file = location.Substring(location.IndexOf("tempFileName=") + 13);

            JsonElement imported = await AdminAsync(token, "ImportDepartment?tempFileName=" + file);
            var export = new HttpRequestMessage(HttpMethod.Get, "/Admin/Org/DownloadDepartmentImportFile?fill=1");
            export.Headers.Add("Cookie", "token=" + token);
            ISheet exported = new HSSFWorkbook(await (await server.Client.SendAsync(export)).Content.ReadAsStreamAsync()).GetSheetAt(0);
            var exportedRows = Enumerable.Range(1, exported.LastRowNum).Select(exported.GetRow).ToList();

            Assert.Equal(new[] { 1, 0, 0 }, imported.GetProperty("data").EnumerateArray().Select(r => r.GetProperty("importResult").GetInt32()));
            IRow child = exportedRows.Single(r => r.GetCell(1).StringCellValue == code + "C");
            Assert.Equal(code, child.GetCell(2).StringCellValue);
            Assert.Equal("Imported manager", exportedRows.Single(r => r.GetCell(1).StringCellValue == code).GetCell(3).StringCellValue);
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
