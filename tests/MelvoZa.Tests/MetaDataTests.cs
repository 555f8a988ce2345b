using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace MelvoZa.Tests
{
    /// <summary>
    /// Metadata types and attributes, the values a file holds, the metadata read API and the report.
    /// </summary>
    [Collection("server")]
    public class MetaDataTests
    {
        private const string TextAttr = "C0613A11-E963-4543-8F6B-F48B4454DA81";
        private const string NumberAttr = "C0613A11-E963-4543-8F6B-F48B4454DA82";
        private const int CompanyFolderId = 1;

        private readonly ServerFixture server;

        public MetaDataTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public async Task FileKeepsTheValuesOfATypeWithTwoAttributes()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            (string typeId, int partyId, int amountId) = await CreateContractTypeAsync(token);
            int fileId = await UploadAsync(token);

            JsonElement saved = await SetValuesAsync(token, fileId, typeId, "{\"" + partyId + "\":\"ACME\",\"" + amountId + "\":\"12.5\"}");
            Assert.Equal(0, saved.GetProperty("result").GetInt32());

            Dictionary<string, string> values = await ValuesAsync(token, fileId, typeId);
            Assert.Equal("ACME", values["Party"]);
            Assert.Equal("12.5", values["Amount"]);
        }

        [Fact]
        public async Task ValuesThatDoNotFitTheirAttributesAreRefused()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            (string typeId, int partyId, int amountId) = await CreateContractTypeAsync(token);
            int fileId = await UploadAsync(token);

            foreach (string dataset in new[] { "{\"" + partyId + "\":\"ACME\",\"" + amountId + "\":\"abc\"}", "{\"" + amountId + "\":\"3\"}", "{\"999999\":\"x\"}" })
            {
                Assert.Equal(-2, (await SetValuesAsync(token, fileId, typeId, dataset)).GetProperty("result").GetInt32());
            }
            Assert.Empty(await ValuesAsync(token, fileId, typeId));
        }

        [Fact]
        public async Task TypeAndAttributeNamesMustBeGivenAndUnique()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            (string typeId, _, _) = await CreateContractTypeAsync(token);
            JsonElement type = await CallAsync(token, "GetMetaTypeById", ("typeId", typeId));
            string name = type.GetProperty("metaType").GetProperty("typeName").GetString();

            Assert.Equal(1, (await CreateTypeAsync(token, name)).GetProperty("result").GetInt32());
            Assert.Equal(1, (await CreateTypeAsync(token, "")).GetProperty("result").GetInt32());
            Assert.Equal(1, (await CreateAttrAsync(token, typeId, "Party", TextAttr)).GetProperty("result").GetInt32());
            Assert.Equal(1, (await CreateAttrAsync(token, typeId, "Kind", "not-a-kind")).GetProperty("result").GetInt32());
            JsonElement attrs = await CallAsync(token, "LoadAttrListOfType", ("metaTypeId", typeId));
            Assert.Equal(2, attrs.GetProperty("metaAttrs").GetArrayLength());
        }

        [Fact]
        public async Task DerivedTypeShowsItsBaseAttributesAndKeepsItsBaseFromDeletion()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            (string baseId, _, _) = await CreateContractTypeAsync(token);
            string derivedId = (await CallAsync(token, "CreateMetaType", ("typeBaseId", baseId), ("typeName", "Sales " + Guid.NewGuid().ToString("N")), ("typeRemark", ""), ("metaRange", "128"), ("typeCode", ""))).GetProperty("typeId").GetString();
            await CreateAttrAsync(token, derivedId, "Region", TextAttr);

            JsonElement attrs = await CallAsync(token, "LoadAllAttrConfigByType", ("metaTypeId", derivedId));
            Assert.Equal(new[] { "Region", "Party", "Amount" }, attrs.GetProperty("metaAttrs").EnumerateArray().Select(a => a.GetProperty("name").GetString()));
            Assert.Equal(1, (await CallAsync(token, "DeleteMetaType", ("typeId", baseId))).GetProperty("result").GetInt32());
            Assert.Equal(0, (await CallAsync(token, "DeleteMetaType", ("typeId", derivedId))).GetProperty("result").GetInt32());
            Assert.Equal(0, (await CallAsync(token, "DeleteMetaType", ("typeId", baseId))).GetProperty("result").GetInt32());
            Assert.False((await CallAsync(token, "IsExistsMetaType", ("typeId", baseId))).GetProperty("isExist").GetBoolean());
        }

        [Fact]
        public async Task ReadApiReturnsTheTypesAndValuesOfAFileAndAFolder()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            (string typeId, int partyId, int amountId) = await CreateContractTypeAsync(token);
            int fileId = await UploadAsync(token);
            await SetValuesAsync(token, fileId, typeId, "{\"" + partyId + "\":\"ACME\",\"" + amountId + "\":\"12.5\"}");

            JsonElement file = await GetAsync("/MetaRead/GetEDocMetaObjTypeInfo?token=" + token + "&objId=" + fileId + "&objType=2&metaRange=128");
            JsonElement fileType = file.GetProperty("MetaObjTypes").EnumerateArray().Single();
            Assert.Equal(typeId, fileType.GetProperty("TypeId").GetString());
            Assert.Equal(new[] { "ACME", "12.5" }, fileType.GetProperty("EDocMetaValueList").EnumerateArray().Select(v => v.GetProperty("AttrValue").GetString()));
            Assert.Equal(1, (await GetAsync("/MetaRead/GetMetadataCount?token=" + token + "&objId=" + fileId + "&objType=2")).GetInt32());

            JsonElement added = await GetAsync("/MetaRead/AddMetaData?token=" + token + "&objId=" + CompanyFolderId + "&objType=1&metaRange=128&typeIds=" + typeId);
            Assert.Equal("0", added.GetProperty("result").GetString());
            JsonElement folder = await GetAsync("/MetaRead/GetEDocMetaObjTypeInfo?token=" + token + "&objId=" + CompanyFolderId + "&objType=1&metaRange=128");
            Assert.Contains(folder.GetProperty("MetaObjTypes").EnumerateArray(), t => t.GetProperty("TypeId").GetString() == typeId && t.GetProperty("ObjName").GetString().StartsWith("Contract"));
            Assert.Equal(-1, (await GetAsync("/MetaRead/GetMetadataCount?token=" + token + "&objId=999999&objType=1")).GetInt32());
        }

        [Fact]
        public async Task ApiAddsTypesToAFileAndUpdateReplacesThem()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            (string first, _, _) = await CreateContractTypeAsync(token);
            (string second, _, _) = await CreateContractTypeAsync(token);
            int fileId = await UploadAsync(token);
            string query = "?token=" + token + "&objId=" + fileId + "&objType=2&metaRange=128&typeIds=";

            Assert.Equal("0", (await GetAsync("/MetaRead/AddMetaData" + query + first)).GetProperty("result").GetString());
            Assert.Equal("0", (await GetAsync("/MetaRead/AddMetaData" + query + second)).GetProperty("result").GetString());
            Assert.Equal(new[] { first, second }, await FileTypesAsync(token, fileId));
            Assert.Equal("0", (await GetAsync("/MetaRead/UpdateMetaData" + query + second)).GetProperty("result").GetString());
            Assert.Equal(new[] { second }, await FileTypesAsync(token, fileId));
            Assert.NotEqual("0", (await GetAsync("/MetaRead/UpdateMetaData" + query + "nosuchtype")).GetProperty("result").GetString());
            Assert.NotEqual("0", (await GetAsync("/MetaRead/AddMetaData?token=" + token + "&objId=999999&objType=2&metaRange=128&typeIds=" + first)).GetProperty("result").GetString());
        }

        [Fact]
        public async Task ReportCountsTheFilesOfEachTypeAndShowsAFilesValues()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            (string typeId, int partyId, int amountId) = await CreateContractTypeAsync(token);
            int fileId = await UploadAsync(token);
            await SetValuesAsync(token, fileId, typeId, "{\"" + partyId + "\":\"ACME\",\"" + amountId + "\":\"12.5\"}");

            JsonElement report = await CallAsync(token, "GetFldMetaTypesAndValues", "RptMetaData");
            JsonElement count = report.GetProperty("MataDataTimeFplder").EnumerateArray().Single(t => t.GetProperty("MetaType").GetString() == typeId);
            Assert.Equal(1, count.GetProperty("FileNum").GetInt32());
            Assert.Equal(0, count.GetProperty("FolderNum").GetInt32());
            JsonElement row = report.GetProperty("Matadataallinfo").EnumerateArray().Single(r => r.GetProperty("metaType").GetString() == typeId);
            Assert.Equal(fileId, row.GetProperty("folderId").GetInt32());
            Assert.False(row.GetProperty("IsFolder").GetBoolean());

            for (int call = 0; call < 2; call++)
            {
                JsonElement detail = await CallAsync(token, "GetSingleFileFolderMetaData", "RptMetaData", ("folderId", fileId.ToString()), ("IsFolder", "false"));
                JsonElement type = Assert.Single(detail.GetProperty("resultModel").EnumerateArray());
                Assert.StartsWith("Contract", type.GetProperty("TypeName").GetString());
                Dictionary<string, string> values = type.GetProperty("AttrList").EnumerateArray().ToDictionary(a => a.GetProperty("AttrName").GetString(), a => a.GetProperty("AttrValue").GetString());
                Assert.Equal(new Dictionary<string, string> { { "Party", "ACME" }, { "Amount", "12.5" } }, values);
            }
            Assert.Equal(0, (await CallAsync(token, "GetSingleFileFolderMetaData", "RptMetaData", ("folderId", "999999"), ("IsFolder", "false"))).GetProperty("totalCount").GetInt32());
        }

        [Fact]
        public async Task WarnForcastIsAddedDisabledAndDeletedButNeedsAName()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            string name = "Downloads " + Guid.NewGuid().ToString("N");

            Assert.Equal(1, (await CallAsync(token, "AddWarnForcast", "WarnForcastManager", ("entity", "{\"Name\":\"\"}"))).GetProperty("result").GetProperty("result").GetInt32());
            string id = (await CallAsync(token, "AddWarnForcast", "WarnForcastManager", ("entity", "{\"Name\":\"" + name + "\"}"))).GetProperty("result").GetProperty("message").GetString();
            await CallAsync(token, "WarnDisable", "WarnForcastManager", ("Id", id), ("Enable", "false"));
            JsonElement rows = (await CallAsync(token, "GetList", "WarnForcastManager", ("page", "1"), ("rows", "1000"))).GetProperty("result").GetProperty("rows");
            Assert.False(rows.EnumerateArray().Single(r => r.GetProperty("Id").GetString() == id).GetProperty("Enable").GetBoolean());

            await CallAsync(token, "DeleteWarnForcast", "WarnForcastManager", ("Id", id));
            rows = (await CallAsync(token, "GetList", "WarnForcastManager", ("page", "1"), ("rows", "1000"))).GetProperty("result").GetProperty("rows");
            Assert.DoesNotContain(rows.EnumerateArray(), r => r.GetProperty("Id").GetString() == id);
        }

        private async Task<(string, int, int)> CreateContractTypeAsync(string token)
        {
            JsonElement type = await CreateTypeAsync(token, "Contract " + Guid.NewGuid().ToString("N"));
            string typeId = type.GetProperty("typeId").GetString();
            JsonElement party = await CreateAttrAsync(token, typeId, "Party", TextAttr, true);
            JsonElement amount = await CreateAttrAsync(token, typeId, "Amount", NumberAttr);
            Assert.Equal(0, amount.GetProperty("result").GetInt32());
            return (typeId, party.GetProperty("attrId").GetInt32(), amount.GetProperty("attrId").GetInt32());
        }

        private Task<JsonElement> CreateTypeAsync(string token, string name)
        {
            return CallAsync(token, "CreateMetaType", ("typeBaseId", "0"), ("typeName", name), ("typeRemark", ""), ("metaRange", "128"), ("typeCode", ""));
        }

        private Task<JsonElement> CreateAttrAsync(string token, string typeId, string name, string kind, bool mandatory = false)
        {
            return CallAsync(token, "CreateAttrConfig", ("typeId", typeId), ("attrName", name), ("attrType", kind), ("attrMandatory", mandatory.ToString()),
                ("attrDefaultValue", ""), ("attrConfig", ""), ("attrRemark", ""), ("attrAccess", "0"), ("parentAttr", "0"), ("attrCode", ""));
        }

        private async Task<string[]> FileTypesAsync(string token, int fileId)
        {
            JsonElement info = await GetAsync("/MetaRead/GetEDocMetaObjTypeInfo?token=" + token + "&objId=" + fileId + "&objType=2&metaRange=128");
            return info.GetProperty("MetaObjTypes").EnumerateArray().Select(t => t.GetProperty("TypeId").GetString()).ToArray();
        }

        private Task<JsonElement> SetValuesAsync(string token, int fileId, string typeId, string dataset)
        {
            return CallAsync(token, "UpdateEntityMetaMapEx", ("entityId", fileId.ToString()), ("entityType", "2"), ("metaStrategy", "0"), ("formId", typeId), ("dataset", dataset));
        }

        /// <summary>
        /// The file's values of the type, by attribute name (none when the file holds no record of it).
        /// </summary>
        private async Task<Dictionary<string, string>> ValuesAsync(string token, int fileId, string typeId)
        {
            JsonElement list = await CallAsync(token, "GetFileMetaDataList", ("fileId", fileId.ToString()), ("fileType", "2"));
            return list.GetProperty("metaData").EnumerateArray().Where(t => t.GetProperty("TypeId").GetString() == typeId)
                .SelectMany(t => t.GetProperty("MetaAttrList").EnumerateArray())
                .ToDictionary(a => a.GetProperty("AttrName").GetString(), a => a.GetProperty("AttrValue").GetString());
        }

        private Task<JsonElement> CallAsync(string token, string fun, params (string, string)[] values)
        {
            return CallAsync(token, fun, "MetaDataManager", values);
        }

        private async Task<JsonElement> CallAsync(string token, string fun, string module, params (string, string)[] values)
        {
            var form = new Dictionary<string, string> { { "module", module }, { "fun", fun }, { "token", token } };
            foreach (var (key, value) in values)
            {
                form[key] = value;
            }
            HttpResponseMessage response = await server.Client.PostAsync("/WebCore", new FormUrlEncodedContent(form));
            return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
        }

        /// <summary>
        /// Uploads a new text file to the company folder and returns its id.
        /// </summary>
        private async Task<int> UploadAsync(string token)
        {
            JsonElement upload = await server.UploadAsync(token, CompanyFolderId, Guid.NewGuid().ToString("N") + ".txt", System.Text.Encoding.UTF8.GetBytes("contract"));
            return upload.GetProperty("files")[0].GetProperty("fileId").GetInt32();
        }

        private async Task<JsonElement> GetAsync(string path)
        {
            return JsonDocument.Parse(await server.Client.GetStringAsync(path)).RootElement;
        }
    }
}
