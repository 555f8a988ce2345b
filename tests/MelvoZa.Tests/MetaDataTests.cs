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
    /// G1 and G2: metadata types and attributes, values set on a folder, and the metadata read API.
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
        public async Task TypeWithTwoAttributesKeepsTheValuesSetOnAFolder()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            (string typeId, int partyId, int amountId) = await CreateContractTypeAsync(token);

            JsonElement saved = await CallAsync(token, "UpdateEntityMetaMapEx", ("entityId", CompanyFolderId.ToString()), ("entityType", "1"), ("metaStrategy", "0"), ("formId", typeId),
                ("dataset", "{\"" + partyId + "\":\"ACME\",\"" + amountId + "\":\"12.5\"}"));
            Assert.Equal(0, saved.GetProperty("result").GetInt32());

            Dictionary<string, string> values = await ValuesAsync(token, typeId);
            Assert.Equal("ACME", values["Party"]);
            Assert.Equal("12.5", values["Amount"]);
        }

        [Fact]
        public async Task ValuesThatDoNotFitTheirAttributesAreRefused()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            (string typeId, int partyId, int amountId) = await CreateContractTypeAsync(token);

            foreach (string dataset in new[] { "{\"" + partyId + "\":\"ACME\",\"" + amountId + "\":\"abc\"}", "{\"" + amountId + "\":\"3\"}", "{\"999999\":\"x\"}" })
            {
                JsonElement refused = await CallAsync(token, "UpdateEntityMetaMapEx", ("entityId", CompanyFolderId.ToString()), ("entityType", "1"), ("metaStrategy", "0"), ("formId", typeId), ("dataset", dataset));
                Assert.Equal(-2, refused.GetProperty("result").GetInt32());
            }
            Assert.Empty(await ValuesAsync(token, typeId));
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
        public async Task ReadApiReturnsTheTypesBoundToAFolder()
        {
            string token = await server.SignInAsync(ServerFixture.AdminAccount, ServerFixture.AdminPassword);
            (string typeId, _, _) = await CreateContractTypeAsync(token);
            JsonElement added = await GetAsync("/MetaRead/AddMetaData?token=" + token + "&objId=" + CompanyFolderId + "&objType=1&metaRange=128&typeIds=" + typeId);
            Assert.Equal("0", added.GetProperty("result").GetString());

            JsonElement info = await GetAsync("/MetaRead/GetEDocMetaObjTypeInfo?token=" + token + "&objId=" + CompanyFolderId + "&objType=1&metaRange=128");
            JsonElement bound = info.GetProperty("MetaObjTypes").EnumerateArray().Single(t => t.GetProperty("TypeId").GetString() == typeId);
            Assert.StartsWith("Contract", bound.GetProperty("ObjName").GetString());
            Assert.Contains(info.GetProperty("MetaValues").EnumerateArray(), t => t.GetProperty("TypeId").GetString() == typeId);
            Assert.True((await GetAsync("/MetaRead/GetMetadataCount?token=" + token + "&objId=" + CompanyFolderId + "&objType=1")).GetInt32() >= 1);
            Assert.Equal(-1, (await GetAsync("/MetaRead/GetMetadataCount?token=" + token + "&objId=999999&objType=1")).GetInt32());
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

        /// <summary>
        /// The folder's values of the type, by attribute name (none when the folder holds no record of it).
        /// </summary>
        private async Task<Dictionary<string, string>> ValuesAsync(string token, string typeId)
        {
            JsonElement list = await CallAsync(token, "GetFileMetaDataList", ("fileId", CompanyFolderId.ToString()), ("fileType", "1"), ("token", token));
            return list.GetProperty("metaData").EnumerateArray().Where(t => t.GetProperty("TypeId").GetString() == typeId)
                .SelectMany(t => t.GetProperty("MetaAttrList").EnumerateArray())
                .ToDictionary(a => a.GetProperty("AttrName").GetString(), a => a.GetProperty("AttrValue").GetString());
        }

        private async Task<JsonElement> CallAsync(string token, string fun, params (string, string)[] values)
        {
            var form = new Dictionary<string, string> { { "module", "MetaDataManager" }, { "fun", fun }, { "token", token } };
            foreach (var (key, value) in values)
            {
                form[key] = value;
            }
            HttpResponseMessage response = await server.Client.PostAsync("/WebCore", new FormUrlEncodedContent(form));
            return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
        }

        private async Task<JsonElement> GetAsync(string path)
        {
            return JsonDocument.Parse(await server.Client.GetStringAsync(path)).RootElement;
        }
    }
}
