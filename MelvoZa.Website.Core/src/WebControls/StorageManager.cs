/*
 * Serves the storage administration and file-storage requests of a rich-client page. Each handler
 * reads fields from Context.Request.Form or PageHelper, calls a manager reached through
 * WebsiteUtility.Instance, and writes its outcome into the caller-supplied result dictionary
 * instead of returning a value. Most handlers put an integer status under "result", and where they
 * test it, 0 gates extra payload keys such as server, area or directory lists. The class declares
 * no fields, so calls share only the request context, the current user token and the AppSettings
 * key written by SaveTargetServerAddress and read by GetServerFolderById. Some handlers turn
 * exceptions into a fixed status; in others, parse errors propagate to the caller.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;

using MelvoZa.Api.Region;
using MelvoZa.Common;
using MelvoZa.Document;
using MelvoZa.FDFS;
using MelvoZa.FDFS.Utils;
using MelvoZa.FileAgent;
using MelvoZa.Package.Log;
using MelvoZa.Region;
using MelvoZa.Service;
using MelvoZa.Storage;

using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Primitives;

using Newtonsoft.Json;

namespace MelvoZa.Website.WebControls
{
	/// <summary>
	/// Every handler takes the response dictionary as its only parameter and fills keys in it.
	/// Handlers using result.Add throw on a key that is already present, so each of their paths
	/// adds "result" exactly once.
	/// </summary>
	public class StorageManager : RichClientControl
	{
		/// <summary>
		/// Returns the areas of one region as string-only dictionaries. The client must match the
		/// keys exactly as written, including "areaAsignModel" and the capitalised "RegionId".
		/// </summary>
		private void GetAreasByRegionId(Dictionary<string, object> result)
		{
			List<IEDoc2StorageArea> storageAreaList;
			var regionId = 0;
			// TryParse rejects an absent or non-numeric regionId, and the method then returns with
			// result untouched, so the caller gets no status key at all.
			if (int.TryParse(Context.Request.Form["regionId"], out regionId) == false) {
				return;
			}
			WebsiteUtility.Instance.StorageManagement.GetStorageAreaList(WebsiteUtility.CurrentUserToken, regionId, out storageAreaList);
			var storageAreas = new List<Dictionary<string, string>>();
			// Every property is turned into a string with ToString, so the client gets text even
			// for numeric ids.
			foreach (var item in storageAreaList) {
				var storageArea = new Dictionary<string, string>();
				storageArea.Add("areaAsignModel", item.AreaAssignMode.ToString());
				storageArea.Add("areaId", item.AreaId.ToString());
				storageArea.Add("areaName", item.AreaName);
				storageArea.Add("areaType", item.AreaType.ToString());
				storageArea.Add("RegionId", item.RegionId.ToString());
				storageAreas.Add(storageArea);
			}
			result["storageAreas"] = storageAreas;
		}

		/// <summary>
		/// An empty or missing regionId leaves result untouched. A non-numeric one throws from
		/// int.Parse, because nothing here catches it.
		/// </summary>
		private void GetServersByRegionId(Dictionary<string, object> result) {
			var regionId = Context.Request.Form["regionId"];
			if (!string.IsNullOrEmpty(regionId)) {
				var categoryId = int.Parse(regionId);
				List<IEDoc2StorageServer> storageServers;
				WebsiteUtility.Instance.StorageManagement.GetStorageServerList(WebsiteUtility.CurrentUserToken, categoryId, out storageServers);
				// Blanks ServerPassword on each server object before the list is put in the
				// response, so no password value goes out in "servers". The null-conditional call
				// skips a null list.
				storageServers?.ForEach(s => s.ServerPassword = string.Empty);
				result["servers"] = storageServers;
			}
		}

		/// <summary>
		/// Loads the directories of one area. A non-numeric areaId gives status 7 and no list. On
		/// success the raw posted areaId string is echoed back as "currAreaId".
		/// </summary>
		protected void LoadDirectoryByAreaId(Dictionary<string, object> result)
		{
			var areaId = Context.Request.Form["areaId"];
			var areaIdInt = 0;
			if (int.TryParse(areaId, out areaIdInt) == false) {
				result["result"] = 7;
				return;
			}
			result["directoryList"] = this.GetStorageDirectories(areaIdInt);
			result["result"] = 0;
			result["currAreaId"] = areaId;
		}

		/// <summary>
		/// Lists every storage server visible to the current user token, with no region filter.
		/// </summary>
		protected List<IEDoc2StorageServer> GetStorageServers()
		{
			List<IEDoc2StorageServer> storageServerList;
			WebsiteUtility.Instance.StorageManagement.GetStorageServerList(WebsiteUtility.CurrentUserToken, out storageServerList);
			return storageServerList;
		}

		/// <summary>
		/// Same lookup as the parameterless overload, limited to one region. DeleteStorageServers
		/// uses it to send back the list after a delete.
		/// </summary>
		protected List<IEDoc2StorageServer> GetStorageServers(int regionId)
		{
			List<IEDoc2StorageServer> storageServerList;
			WebsiteUtility.Instance.StorageManagement.GetStorageServerList(WebsiteUtility.CurrentUserToken, regionId, out storageServerList);
			return storageServerList;
		}

		/// <summary>
		/// Builds the full area list for the current user. Unlike GetAreasByRegionId, it keeps
		/// typed values and leaves out RegionId. Null entries are skipped through
		/// GetStorageAreaDic's null result.
		/// </summary>
		protected List<Dictionary<string, object>> GetStorageAreas()
		{
			List<IEDoc2StorageArea> storageAreaList;
			var resultList = new List<Dictionary<string, object>>();
			WebsiteUtility.Instance.StorageManagement.GetStorageAreaList(WebsiteUtility.CurrentUserToken, out storageAreaList);
			foreach (var storageArea in storageAreaList) {
				var storageAreaDic = GetStorageAreaDic(storageArea);
				if (storageAreaDic != null) {
					resultList.Add(storageAreaDic);
				}
			}
			return resultList;
		}

		/// <summary>
		/// Returns null for a null area so that GetStorageAreas can filter it out. Otherwise it
		/// copies four properties under the same key names the client reads elsewhere.
		/// </summary>
		private Dictionary<string, object> GetStorageAreaDic(IEDoc2StorageArea storageArea)
		{
			Dictionary<string, object> dic = null;
      			if (storageArea != null) {
				dic = new Dictionary<string, object>();
				dic["areaId"] = storageArea.AreaId;
				dic["areaName"] = storageArea.AreaName;
				dic["areaType"] = storageArea.AreaType;
				dic["areaAsignModel"] = storageArea.AreaAssignMode;
			}
			return dic;
		}

		/// <summary>
		/// Returns the directory list that the storage service puts in its out parameter for the
		/// given area, without further checks. LoadDirectoryByAreaId and DeleteStorageDirs both
		/// send this list back.
		/// </summary>
		protected List<IEDoc2StorageDirectory> GetStorageDirectories(int areaId)
		{
			List<IEDoc2StorageDirectory> storageDirList;
			WebsiteUtility.Instance.StorageManagement.GetStorageDirectoryList(WebsiteUtility.CurrentUserToken, areaId, out storageDirList);
			return storageDirList;
		}

		/// <summary>
		/// Reads dirId through PageHelper.GetRequestValue, so a missing or non-numeric value throws
		/// from int.Parse. The service code is copied to "result", and the directory object is
		/// added only when that code is 0.
		/// </summary>
		protected void GetStorageDirectory(Dictionary<string, object> result)
		{
			var dirId = int.Parse(PageHelper.GetRequestValue("dirId"));
			int flag;
			IEDoc2StorageDirectory edoc2StorageDirectory;
			flag = WebsiteUtility.Instance.StorageManagement.GetStorageDirectory(dirId, out edoc2StorageDirectory);
			result["result"] = flag;
			if (flag == 0) {
				result["dic"] = edoc2StorageDirectory;
			}
		}

		/// <summary>
		/// Deletes one or more storage servers named in a comma-separated form field, then sends
		/// back the server list of the region the first loaded server belongs to. Any exception,
		/// such as a non-numeric id, becomes status -1.
		/// </summary>
		protected void DeleteStorageServers(Dictionary<string, object> result)
		{
			try {
				var strgServerIds = Context.Request.Form["strgServerId"];
				// A missing field has Count 0 and yields status 2 before any service call.
				if (strgServerIds.ToString() == null || strgServerIds.Count == 0) {
					result["result"] = 2;
					return;
				}
				// The ids are split on commas: "3,5" gives two iterations. Deletions already made
				// for earlier ids stay in place if a later piece fails int.Parse and the catch
				// reports -1.
				var idstr = strgServerIds.ToString().Split(',');
				var regionId = 0;
				var flag = 0;
				for (var i = 0; i < idstr.Length; i++) {
					IEDoc2StorageServer storageServer = null;
					flag = WebsiteUtility.Instance.StorageManagement.GetStorageServer(WebsiteUtility.CurrentUserToken, int.Parse(idstr[i]), out storageServer);
					// The region is taken from the first server whose lookup returned 0. Later
					// servers in the same request do not change it.
					if (regionId == 0 && flag == 0) {
						regionId = storageServer.RegionId;
					}
					flag += WebsiteUtility.Instance.StorageManagement.DeleteStorageServer(WebsiteUtility.CurrentUserToken, int.Parse(idstr[i]));
				}
				result["result"] = flag;
				if (flag == 0) {
					result["storageServers"] = GetStorageServers(regionId);
				}
			}
			catch (Exception) {
				result["result"] = -1;
			}
		}

		/// <summary>
		/// Deletes every area id in the comma-separated field and adds the codes together. With
		/// codes 0 and 0 the total is 0 and the refreshed area list is sent. With 0 and 2 the total
		/// is 2 and no list is sent.
		/// </summary>
		protected void DeleteStorageAreas(Dictionary<string, object> result)
		{
			try {
				var strgAreaIds = Context.Request.Form["strgAreaIds"];
				// A missing field has Count 0, which gives status 2 without calling the service.
				if (strgAreaIds.ToString() == null || strgAreaIds.Count == 0) {
					result["result"] = 2;
					return;
				}
				var idstr = strgAreaIds.ToString().Split(',');
				var flag = 0;
				for (var i = 0; i < idstr.Length; i++) {
					flag += WebsiteUtility.Instance.StorageManagement.DeleteStorageArea(WebsiteUtility.CurrentUserToken,
						int.Parse(idstr[i]));
				}
				result["result"] = flag;
				if (flag == 0) {
					result["storageAreas"] = GetStorageAreas();

				}
			}
			catch (Exception) {
				result["result"] = -1;
			}
		}

		/// <summary>
		/// Deletes storage directories named in a comma-separated list and sends back the remaining
		/// directories of the posted areaId when the summed codes are 0.
		/// </summary>
		protected void DeleteStorageDirs(Dictionary<string, object> result)
		{
			try {
				var strgDirIds = Context.Request.Form["strgDirIds"];
				// Casting StringValues to string gives null for a missing field, so both missing
				// and empty input give status 2.
				if (string.IsNullOrEmpty((string)strgDirIds)) {
					result["result"] = 2;
					return;
				}
				var idstr = strgDirIds.ToString().Split(',');
				// areaId is parsed before the loop. A missing or non-numeric areaId throws into
				// the catch, giving -1 with no directory deleted.
				var areaId = int.Parse(Context.Request.Form["areaId"].ToString().Trim());
				var flag = 0;
				for (var i = 0; i < idstr.Length; i++) {
					flag += WebsiteUtility.Instance.StorageManagement.DeleteStorageDirectory(WebsiteUtility.CurrentUserToken,
						int.Parse(idstr[i]));
				}
				result["result"] = flag;
				if (flag == 0) {
					result["storageDirs"] = GetStorageDirectories(areaId);
				}
			}
			catch (Exception) {
				result["result"] = -1;
			}
		}

		/// <summary>
		/// Works in two modes. When updateData is posted it updates a batch of existing servers.
		/// Otherwise it creates one server from the individual stSvr* fields. Any exception,
		/// including a malformed field, gives result -1 and no updateResult or createResult.
		/// </summary>
		protected void SaveStorageServer(Dictionary<string, object> result)
		{
			try {
				if (Context.Request.Form["updateData"].Count > 0) {
					var updataStr = Context.Request.Form["updateData"].ToString();
					// Servers are separated by '$', and each server's fields are separated by '|'.
					var arr = updataStr.Split('$');
					int returnFlag = 0;
					foreach (var item in arr) {
						// Fields are positional:
						// id|name|address|storageType|user|password|status|serverType. For example
						// "12|S1|host|0|u|p|1|2" updates server 12 with type 2. An entry with
						// fewer than eight parts throws IndexOutOfRangeException.
						var itemarr = item.Split('|');
						var serverId = int.Parse(itemarr[0]);
						var serverName = itemarr[1];
						var serverAddress = itemarr[2];
						var storageType = int.Parse(itemarr[3]);
						var userName = itemarr[4];
						var userPwd = itemarr[5];
						var status = itemarr[6];
						var serverType = itemarr[7];
						int.Parse(status);
						// Casting through ushort wraps in an unchecked context. 2 maps to enum
						// value 2, but 65537 would also become 1.
						var type = (EDoc2StorageServerType)(ushort)int.Parse(serverType);
						returnFlag += WebsiteUtility.Instance.StorageManagement.UpdateStorageServer(WebsiteUtility.CurrentUserToken, serverId,
							serverName, type, serverAddress, storageType, userName, userPwd);
					}

					// The update codes are summed, so updateResult is 1 if any call returned a
					// positive code and 0 otherwise.
					if (returnFlag > 0) {
						result["updateResult"] = 1;
					}
					else {
						result["updateResult"] = 0;
					}
				}
				else {
					var serverType = Context.Request.Form["stSvrType"];
					var regionId = int.Parse(Context.Request.Form["regionId"]);
					var type = (EDoc2StorageServerType)(ushort)int.Parse(serverType);
					var serverName = Context.Request.Form["stSvrName"].ToString() == null ? "" : Context.Request.Form["stSvrName"].ToString();
					var serverAddress = Context.Request.Form["stSvrAddr"];
					// The literal "undefined" is what arrives when the client posts an unset
					// script value. It is replaced with an empty string here and for the user name
					// and password below.
					if (serverAddress == "undefined") {
						serverAddress = "";
					}

					// stSvrPort is required. A missing or non-numeric port throws, and the catch
					// reports -1.
					var serverPort = int.Parse(Context.Request.Form["stSvrPort"]);
					var userName = Context.Request.Form["stSvrUserName"];
					if (userName == "undefined") {
						userName = "";
					}
					var userPwd = Context.Request.Form["stSvrPwd"];
					if (userPwd == "undefined") {
						userPwd = "";
					}
					IEDoc2StorageServer storageServer = null;
					// The server type goes in twice: once as the enum and once as the raw integer
					// parsed from the same field.
					var flag = WebsiteUtility.Instance.StorageManagement.AddStorageServer(WebsiteUtility.CurrentUserToken, regionId, serverName, type,
						serverAddress, serverPort, userName, userPwd,
						int.Parse(serverType), out storageServer, true);
					// Reads the new id from the out object. If the service leaves it null, this
					// throws and the catch reports -1 instead of a create result.
					result["newStrgServerId"] = storageServer.ServerId;
					// For creation, a positive service code maps to createResult 1.
					// SaveStorageArea maps its codes the other way round.
					if (flag > 0) {
						result["createResult"] = 1;
					}
					else {
						result["createResult"] = 0;
					}
				}
			}
			catch (Exception) {
				result["result"] = -1;
			}
		}

		/// <summary>
		/// Updates or creates a storage area from one of two field families. If stAreaId is posted,
		/// the st* fields drive an update. Otherwise the strg* fields are used, where "undefined"
		/// becomes 0 or an empty name.
		/// </summary>
		protected void SaveStorageArea(Dictionary<string, object> result)
		{
			try {
				if (Context.Request.Form["stAreaId"].Count > 0) {
					// Convert.ToInt32 receives the field as a string. A missing field gives 0, but
					// non-numeric text throws into the catch.
					var areaId = Convert.ToInt32(Context.Request.Form["stAreaId"]);
					var areaName = Context.Request.Form["stAreaName"];
					var areaType = Convert.ToInt32(Context.Request.Form["stAreaType"]);
					var areaAsignModel = Convert.ToInt32(Context.Request.Form["stAreaAsignModel"]);
					var flag = WebsiteUtility.Instance.StorageManagement.UpdateStorageArea(WebsiteUtility.CurrentUserToken, areaId, areaName, areaType, areaAsignModel);
					result["updateResult"] = flag;
				}
				else {
					// The ternaries replace the literal "undefined" with "0" before parsing. An
					// absent field converts to an empty string, and int.Parse rejects that, so the
					// catch reports -1.
					var areaId = int.Parse(Context.Request.Form["strgAreaId"].ToString() == "undefined" ? "0" : Context.Request.Form["strgAreaId"].ToString());
					var areaName = Context.Request.Form["strgAreaName"].ToString() == "undefined" ? "" : Context.Request.Form["strgAreaName"].ToString();
					var areaType = int.Parse(Context.Request.Form["strgAreaType"].ToString() == "undefined" ? "0" : Context.Request.Form["strgAreaType"].ToString());
					var areaAsignModel = int.Parse(Context.Request.Form["strgAreaAsignModel"].ToString() == "undefined" ? "0" : Context.Request.Form["strgAreaAsignModel"].ToString());
					// regionId is needed only for the add path, but it is parsed for both, so an
					// update without a numeric regionId also fails with -1.
					var regionId = int.Parse(Context.Request.Form["regionId"]);
					int flag;
					if (areaId > 0) {//修改存储区
						flag = WebsiteUtility.Instance.StorageManagement.UpdateStorageArea(WebsiteUtility.CurrentUserToken, areaId, areaName, areaType, areaAsignModel);
					}
					else {
						IEDoc2StorageArea storageArea = null;
						flag = WebsiteUtility.Instance.StorageManagement.AddStorageArea(WebsiteUtility.CurrentUserToken, regionId, areaName, areaType, areaAsignModel, out storageArea);
						// Reads the created area's id from the out object. A null object throws,
						// and the catch reports -1.
						result["newAreaId"] = storageArea.AreaId;
					}
					// A service code of 0 maps to createResult 0, and any other code maps to 1.
					if (flag == 0) {
						result["createResult"] = 0;
					}
					else {
						result["createResult"] = 1;
					}
				}

			}
			catch (Exception) {
				result["result"] = -1;
			}
		}

		/// <summary>
		/// Builds the operation-log text for a server deletion from the server's name and id and
		/// its region's name. First throws when serverId is not in the current user's server list.
		/// </summary>
		private string DeleteNewStorageServerAddLog(int serverId, int dirId)
		{
			List<IEDoc2StorageServer> storageServerList;
			WebsiteUtility.Instance.StorageManagement.GetStorageServerList(WebsiteUtility.CurrentUserToken, out storageServerList);
			// Searches the unfiltered server list for the id, so the caller does not need to know
			// the region.
			var storageEntity = storageServerList.Where(x => x.ServerId == serverId).First();
			var regionId = storageEntity.RegionId;
			IEDoc2Region regionEntity;
			WebsiteUtility.Instance.RegionManagement.GetRegionById(regionId, out regionEntity);
			var logContent = "删除分区" + regionEntity.RegionName + "的存储" + storageEntity.ServerName + ",存储id为" + storageEntity.ServerId;
			return logContent;
		}

		/// <summary>
		/// Deletes one new-style storage server together with its directory, then writes a "Delete"
		/// entry to the background operation log.
		/// </summary>
		protected void DeleteNewStorageServer(Dictionary<string, object> result)
		{
			try {
				var request = Context.Request.Form;
				var serverId = int.Parse(request["ServerId"]);
				var dirId = int.Parse(request["DirId"]);
				// Runs before the delete call. If the server cannot be found, First throws, and
				// the catch returns -1 with the exception text before anything is deleted.
				var logContent = this.DeleteNewStorageServerAddLog(serverId, dirId);
				var flag = WebsiteUtility.Instance.StorageManagement.DeleteNewStorageServer(WebsiteUtility.CurrentUserToken, serverId, dirId);
				// The log entry is written whatever code the delete returned. Only an exception
				// skips it.
				WebsiteUtility.Instance.DocumentManagement.BackgroundOperationLogAddorDelete(WebsiteUtility.CurrentUserToken, "DeploymentFramework", logContent, "Delete");
				result["result"] = flag;
			}
			catch (Exception ex) {
				result["result"] = -1;
				// errorMessage carries the full exception text, stack trace included, to the
				// client.
				result["errorMessage"] = ex.ToString();
			}
		}

		/// <summary>
		/// Saves several directories at once from parallel comma-separated fields, where index i of
		/// every field describes one directory. An id greater than 0 updates that directory, and an
		/// empty or 0 id adds a new one.
		/// </summary>
		protected void SaveStorageDirectory(Dictionary<string, object> result)
		{
			// These reads happen outside the try. A missing text field becomes an empty string and
			// splits to one empty entry. A non-numeric strgAreaId throws out of the method.
			var areaId = Convert.ToInt32(Context.Request.Form["strgAreaId"]);
			var dirId = Context.Request.Form["strgDirId"].ToString().Split(',');
			var dirPath = Context.Request.Form["strgDirPath"].ToString().Split(',');
			var dirSortOrder = Context.Request.Form["strgDirSortOrder"].ToString().Split(',');
			var dirmaxSize = Context.Request.Form["strgDirMaxSize"].ToString().Split(',');
			var serverId = Context.Request.Form["strgServerId"].ToString().Split(',');
			var username = Context.Request.Form["strgUserName"].ToString().Split(',');
			var userpwd = Context.Request.Form["strgUserPwd"].ToString().Split(',');
			var status = Context.Request.Form["stSvrdirType"].ToString().Split(',');
			IEDoc2StorageDirectory dir = null;
			try {
				var returnFlag = 0;
				for (var i = 0; i < dirId.Length; i++) {
					// Empty pieces default to 0. For example, strgDirId "4," gives ids 4 and 0:
					// directory 4 is updated, then a new directory is added with the second piece
					// of every other field.
					var id = int.Parse(dirId[i] == "" ? "0" : dirId[i]);
					var path = dirPath[i] == "" ? "" : dirPath[i];
					var sortOrder = int.Parse(dirSortOrder[i] == "" ? "0" : dirSortOrder[i]);
					var maxsize = Int64.Parse(dirmaxSize[i] == "" ? "0" : dirmaxSize[i]);
					var storageServerId = int.Parse((serverId[i] == "" ? "0" : serverId[i]));
					// The user name and password are indexed without defaults. If a field has
					// fewer comma pieces than strgDirId, the index throws and the catch reports
					// -1.
					var sUserName = username[i];
					var sUserPassword = userpwd[i];
					var type = int.Parse(status[i] == "" ? "0" : status[i]);
					if (id > 0) {//修改操作
						returnFlag = WebsiteUtility.Instance.StorageManagement.UpdateStorageDirectory(WebsiteUtility.CurrentUserToken, id,
							areaId, storageServerId, path,
							sortOrder, maxsize, sUserName, sUserPassword, type);
					}


					else {        //增加存储目录操作
						returnFlag = WebsiteUtility.Instance.StorageManagement.AddStorageDirectory(WebsiteUtility.CurrentUserToken, areaId,
							storageServerId, path, sortOrder, maxsize, sUserName, sUserPassword, type, out dir);
						// When several directories are added, only the id of the last one survives
						// under newDirectoryId.
						result["newDirectoryId"] = dir.DirId;
					}

				}
				// returnFlag is assigned, not summed, in each iteration, so this is the code of
				// the final directory processed.
				result["result"] = returnFlag;
			}
			catch (Exception) {
				result["result"] = -1;
			}
		}

		/// <summary>
		/// Returns milliseconds between a time and the Unix epoch. ToLocalTime treats the
		/// unspecified-kind epoch as UTC and shifts it to local time. In a UTC+8 zone the epoch
		/// becomes 08:00 local, so a local time of 08:00:01 that day gives 1000.
		/// </summary>
		private long GetTimeStamp(DateTime time)
		{
			TimeSpan t = time - new DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime();
			return (long)t.TotalMilliseconds;
		}
		/// <summary>
		/// Writes an "Add" entry naming the region and the new server. GetRegionById's return code
		/// is not checked, so a missing region surfaces as an exception when entity is read.
		/// </summary>
		private void SaveNewStorageServerAddLog(int regionId, string serverName)
		{
			IEDoc2Region entity;
			WebsiteUtility.Instance.RegionManagement.GetRegionById(regionId, out entity);
			var logContent = "id=" + entity.RegionId + ",分区：" + entity.RegionName + "添加储存" + serverName;
			WebsiteUtility.Instance.DocumentManagement.BackgroundOperationLogAddorDelete(WebsiteUtility.CurrentUserToken, "DeploymentFramework", logContent, "Add");
		}
		/// <summary>
		/// Adds or updates a new-style storage server according to the Action field. The form
		/// fields are parsed before the try, so non-numeric StorageServerType, StorageType or
		/// ServerStatus throw out of the method instead of returning -1.
		/// </summary>
		protected void SaveNewStorageServer(Dictionary<string, object> result)
		{
			var request = Context.Request.Form;
			var actionStr = request["Action"];
			var ServerName = (request["ServerName"].ToString() ?? string.Empty);
			var ServerAddress = (request["ServerAddress"].ToString() ?? string.Empty);
			var StorageServerType = (EDoc2StorageServerType)(ushort)int.Parse(request["StorageServerType"]);
			var UserName = (request["Username"].ToString() ?? string.Empty);
			var Password = (request["Password"].ToString() ?? string.Empty);
			var StorageType = int.Parse(request["StorageType"]);
			// ServerStatus 1 enables the server, and any other number disables it.
			var ServerStatus = int.Parse(request["ServerStatus"]).Equals(1) ? true : false;
			var RealAddress = request["RealAddress"];
			try {
				// An Action that is neither "add" nor "update" leaves this at -1, and -1 is
				// returned.
				var returnFlag = -1;
				if (actionStr.Equals("add")) {
					var regionId = int.Parse(request["RegionId"]);
					returnFlag = WebsiteUtility.Instance.StorageManagement.AddNewStorageServer(WebsiteUtility.CurrentUserToken, regionId, ServerName, StorageServerType, ServerAddress, UserName,
						Password, RealAddress, StorageType, out var serverEntity);
					// The add is logged only when the service returns 1.
					if (returnFlag == 1) {
						this.SaveNewStorageServerAddLog(regionId, ServerName);
					}
					if (serverEntity != null) {
						result["serverId"] = serverEntity.ServerId;
						// The first directory of the new server supplies lastUpdateTime, as a
						// millisecond timestamp from GetTimeStamp, and dirId for the client.
						var dirList = WebsiteUtility.Instance.EDoc2StorageServerManagement.GetStorageDirectoryList(serverEntity.ServerId);
						if (dirList != null && dirList.Count > 0) {
							var dirEntity = dirList[0];
							result["lastUpdateTime"] = this.GetTimeStamp(dirEntity.DirModifyTime);
							result["dirId"] = dirEntity.DirId;
						}
						// This overwrites the add code, so on the add path the response reports
						// the enable step's code when a server object came back.
						returnFlag = WebsiteUtility.Instance.StorageManagement.UpdateNewStorageServerEnabled(WebsiteUtility.CurrentUserToken, serverEntity.ServerId, ServerStatus);
					}
				}
				else if (actionStr.Equals("update")) {
					var serverId = int.Parse(request["ServerId"]);
					var dirId = int.Parse(request["DirId"]);
					// 修改存储之前的存储信息
					var beforeUpdate = this.GetDmsStorageServerInfo(serverId, dirId);
					// Both the field update and the enable update run. The second assignment
					// replaces the first, so "result" reflects the enable call.
					returnFlag = WebsiteUtility.Instance.StorageManagement.UpdateNewStorageServer(WebsiteUtility.CurrentUserToken, serverId, dirId, ServerName, StorageServerType,
						ServerAddress, UserName, Password, RealAddress, StorageType);
					returnFlag = WebsiteUtility.Instance.StorageManagement.UpdateNewStorageServerEnabled(WebsiteUtility.CurrentUserToken, serverId, ServerStatus);
					// 修改后的存储信息
					var afterUpdate = this.GetDmsStorageServerInfo(serverId, dirId);
					// The region comes from the snapshot taken before the update, and the server
					// name in the log text comes from the snapshot taken after it.
					var regionId = beforeUpdate.RegionId;
					IEDoc2Region regionEntity;
					WebsiteUtility.Instance.RegionManagement.GetRegionById(regionId, out regionEntity);
					var content = "id=" + regionEntity.RegionId + "的分区:" + regionEntity.RegionName + "存储:" + afterUpdate.ServerName;
					// Hands both snapshots to the update logger together with a summary line
					// naming the region and server.
					WebsiteUtility.Instance.DocumentManagement.BackgroundOperationLogUpdate<DmsStorageServerInfo>(WebsiteUtility.CurrentUserToken, "DeploymentFramework", beforeUpdate,
						afterUpdate, content);
				}
				result["result"] = returnFlag;
			}
			catch (Exception ex) {
				result["errorMessage"] = ex.ToString();
				result["result"] = -1;
			}
		}
		/// <summary>
		/// Builds a snapshot of one server and one of its directories for the update log. First
		/// throws if the server id is not in the list or the dirId does not belong to that server.
		/// </summary>
		private DmsStorageServerInfo GetDmsStorageServerInfo(int serverId, int dirId)
		{
			List<IEDoc2StorageServer> storageServerList;
			WebsiteUtility.Instance.StorageManagement.GetStorageServerList(WebsiteUtility.CurrentUserToken, out storageServerList);
			var storageEntity = storageServerList.Where(x => x.ServerId == serverId).First();
			var dirEntityList = WebsiteUtility.Instance.EDoc2StorageServerManagement.GetStorageDirectoryList(storageEntity.ServerId);
			var dirEntity = dirEntityList.Where(x => x.DirId == dirId).First();
			// The snapshot copies ServerPassword and the enabled flag along with the names.
			// storageType comes from the directory, not the server.
			var serverInfo = new DmsStorageServerInfo()
			{
				RegionId = storageEntity.RegionId,
				ServerId = storageEntity.ServerId,
				ServerName = storageEntity.ServerName,
				ServerPassword = storageEntity.ServerPassword,
				serverStatus = storageEntity.IsEnabled,
				ServerType = storageEntity.ServerType,
				ServerUserName = storageEntity.ServerUserName,
				storageType = dirEntity.DirStorageType
			};
			return serverInfo;
		}
		/// <summary>
		/// Enables or disables one server from enabledData formatted "id|flag". "9|1" enables
		/// server 9, and "9|0" or any other number disables it. Without enabledData nothing is
		/// written to result.
		/// </summary>
		protected void EnabledNewStorageServer(Dictionary<string, object> result)
		{
			try {
				if (Context.Request.Form["enabledData"].Count > 0) {
					var enabledStr = Context.Request.Form["enabledData"].ToString();
					var returnFlag = 0;
					var itemarr = enabledStr.Split('|');
					var serverId = int.Parse(itemarr[0]);
					var isEnabled = int.Parse(itemarr[1]) != 1 ? false : true;
					returnFlag = WebsiteUtility.Instance.StorageManagement.UpdateNewStorageServerEnabled(WebsiteUtility.CurrentUserToken, serverId, isEnabled);
					// A positive service code is passed through as enabledResult, and anything
					// else becomes 0.
					if (returnFlag > 0) {
						result["enabledResult"] = returnFlag;
					}
					else {
						result["enabledResult"] = 0;
					}
				}
			}
			catch (Exception ex) {
				result["errorMessage"] = ex.ToString();
				result["result"] = -1;
			}
		}

		/// <summary>
		/// Returns only the servers flagged ServerIsNew for a region, with sizes calculated by the
		/// service call. An empty regionId leaves result untouched.
		/// </summary>
		protected void GetNewServersByRegionId(Dictionary<string, object> result)
		{
			var regionId = Context.Request.Form["regionId"];
			if (!string.IsNullOrEmpty(regionId)) {
				var categoryId = int.Parse(regionId);
				List<IEDoc2StorageServer> storageServers;
				WebsiteUtility.Instance.StorageManagement.GetStorageServerListAndCalcStorageSize(WebsiteUtility.CurrentUserToken, categoryId, out storageServers);
				if (storageServers != null) {
					// The index advances only when an item is kept, because Remove shifts later
					// items left. For [new, old, new], i goes 0→1, the old item is removed with i
					// still 1, then i becomes 2 and the loop ends.
					for (var i = 0; i < storageServers.Count;) {
						var storageServer = storageServers[i];
						if (storageServer.ServerIsNew == true) {
							i += 1;
						}
						else {
							storageServers.Remove(storageServer);
						}
					}
				}

				result["servers"] = storageServers;
			}
		}

		/// <summary>
		/// Impersonates on the server address stored in AppSettings, using the access token from
		/// ImpersonateHelper. It then fetches the folder with the token returned for that server
		/// and passes back the folder call's code.
		/// </summary>
		protected int GetServerFolderById(int folderId, out IEDoc2Folder eDoc2Folder)
		{
			string accessTokenForTargetServer;

			WebsiteUtility.Instance.OrgnizationManagement.Impersonate(2,
			ConfigurationManager.AppSettings["MelvoZa.instanceTargetServer"], ImpersonateHelper.GetAccessToken(), out accessTokenForTargetServer);

			var result = WebsiteUtility.Instance.DocumentManagement.GetFolderById(
				accessTokenForTargetServer, folderId, out eDoc2Folder);
			return result;
		}

		/// <summary>
		/// Stores the posted address under the AppSettings key that GetServerFolderById reads.
		/// Nothing is written to result.
		/// </summary>
		protected void SaveTargetServerAddress(Dictionary<string, object> result)
		{
			if (Context.Request.Form["serverAddress"].ToString() != null) {
				var serverAddress = Context.Request.Form["serverAddress"];
				ConfigurationManager.AppSettings["MelvoZa.instanceTargetServer"] = serverAddress;
			}
		}

		/// <summary>
		/// Returns every region as string dictionaries. RegionType and StoragePlatform are cast to
		/// int first, so they arrive as numbers in text form. A null RegisterCode becomes an empty
		/// string, while IntranetAddress and TSAP are passed as they are.
		/// </summary>
		public void GetAllRegions(Dictionary<string, object> result)
		{
			List<Dictionary<string, string>> regionList = new List<Dictionary<string, string>>();
			List<IEDoc2Region> Regions;
			WebsiteUtility.Instance.RegionManagement.GetAllRegions(WebsiteUtility.CurrentUserToken, out Regions);
			foreach (var region in Regions) {
				Dictionary<string, string> regionItems = new Dictionary<string, string>();
				regionItems.Add("RegionId", region.RegionId.ToString());
				regionItems.Add("RegionName", region.RegionName.ToString());
				regionItems.Add("RegionPort", region.RegionPort.ToString());
				regionItems.Add("RegionServer", region.RegionServer.ToString());
				regionItems.Add("RegionType", ((int)region.RegionType).ToString());
				regionItems.Add("StoragePlatform", ((int)region.StoragePlatform).ToString());
				regionItems.Add("RegisterCode", string.IsNullOrEmpty(region.RegisterCode) ? "" : region.RegisterCode);
				regionItems.Add("IntranetAddress", region.IntranetAddress);
				regionItems.Add("TSAP", region.TSAP);
				regionList.Add(regionItems);
			}
			result["regions"] = regionList;
		}

		/// <summary>
		/// Looks up where one file version is stored in a region. A missing or zero fileVerId or
		/// regionId gives 7. The storage fields, including Finished, are copied only when the
		/// lookup returns 0.
		/// </summary>
		public void GetFileStorageInfo(Dictionary<string, object> result)
		{
			var fileVerId = PageHelper.GetFormValue("fileVerId", 0);
			var regionId = PageHelper.GetFormValue("regionId", 0);
			if (fileVerId == 0 || regionId == 0) {
				result.Add("result", 7);
				return;
			}
			var res = WebsiteUtility.Instance.FDFSManagement.GetFileStorageInfo(fileVerId, regionId, out var model);
			if (res == 0) {
				var dic = new Dictionary<string, object>();
				dic.Add("RegionId", model.RegionId);
				dic.Add("FileEntityId", model.FileEntityId);
				dic.Add("FileMd5", model.FileMd5);
				dic.Add("FileName", model.FileName);
				dic.Add("FileSize", model.FileSize);
				dic.Add("FileStorageType", model.FileStorageType);
				dic.Add("FileVerId", model.FileVerId);
				dic.Add("HeadMD5", model.HeadMD5);
				dic.Add("StoragePath", model.StoragePath);
				dic.Add("StoragePlatform", model.StoragePlatform);
				dic.Add("StorageId", model.StorageId);
				dic.Add("Finished", model.Finished);
				result.Add("fileStorageInfo", dic);
			}
			result.Add("result", res);
		}

		/// <summary>
		/// Same as GetFileStorageInfo but for a converted file named by fileName, and without the
		/// Finished field. fileVerId is checked only for emptiness, so non-numeric text throws from
		/// int.Parse.
		/// </summary>
		public void GetConversionFileStorageInfo(Dictionary<string, object> result)
		{
			var fileVerId = (string)Context.Request.Form["fileVerId"];
			var fileName = (string)Context.Request.Form["fileName"];
			var regionId = PageHelper.GetFormValue("regionId", 0);

			if (string.IsNullOrEmpty(fileVerId) || string.IsNullOrEmpty(fileName) || regionId == 0) {
				result.Add("result", 7);
				return;
			}
			var res = WebsiteUtility.Instance.FDFSManagement.GetConversionFileStorageInfo(int.Parse(fileVerId), regionId, fileName, out var model);
			if (res == 0) {
				var dic = new Dictionary<string, object>();
				dic.Add("RegionId", model.RegionId);
				dic.Add("FileEntityId", model.FileEntityId);
				dic.Add("FileMd5", model.FileMd5);
				dic.Add("FileName", model.FileName);
				dic.Add("FileSize", model.FileSize);
				dic.Add("FileStorageType", model.FileStorageType);
				dic.Add("FileVerId", model.FileVerId);
				dic.Add("HeadMD5", model.HeadMD5);
				dic.Add("StoragePath", model.StoragePath);
				dic.Add("StoragePlatform", model.StoragePlatform);
				dic.Add("StorageId", model.StorageId);
				result.Add("fileStorageInfo", dic);
			}
			result.Add("result", res);
		}

		/// <summary>
		/// Creates one storage record from a JSON body. Malformed JSON or a service exception gives
		/// result 7.
		/// </summary>
		public void CreateFileStorageInfo(Dictionary<string, object> result)
		{
			var jsonFileStorageInfo = Context.Request.Form["jsonFileStorageInfo"];
			var dic = new Dictionary<string, object>();
			try {
				var fileStorageInfo = JsonConvert.DeserializeObject<EDoc2FileStorageInfo>(jsonFileStorageInfo.ToString());
				var res = WebsiteUtility.Instance.FDFSManagement.CreateFileStorageInfo(fileStorageInfo);
				result.Add("result", res);
			}
			catch (Exception ex) {
				result.Add("result", 7);
			}
		}

		/// <summary>
		/// Fetches conversion storage data for a file digest. Each payload is serialised to a JSON
		/// string before being stored, so the client receives strings that must be parsed again. A
		/// non-numeric regionId or a service exception gives 7.
		/// </summary>
		public void GetConversionFileStorageInfoByVerId(Dictionary<string, object> result)
		{
			var regionId = (string)Context.Request.Form["regionId"];
			var fileMd5 = (string)Context.Request.Form["fileMd5"];
			var convType = (string)Context.Request.Form["convType"];
			var browserPlatform = 1;
			int.TryParse((string)Context.Request.Form["browserPlatform"], out browserPlatform);
			var dic = new Dictionary<string, object>();
			try {
				var res = WebsiteUtility.Instance.ConversionManagement.GetConversionFileStorageInfoByVerId(int.Parse(regionId), fileMd5, convType,
					browserPlatform, out var fileStorageInfos, out var EDoc2FileConversion, out var fileVerConversionGuidInfos);

				result.Add("fileStorageInfos", JsonConvert.SerializeObject(fileStorageInfos));
				result.Add("edoc2FileConversion", JsonConvert.SerializeObject(EDoc2FileConversion));
				result.Add("fileVerConversionGuidInfos", JsonConvert.SerializeObject(fileVerConversionGuidInfos));
				result.Add("result", res);
			}
			catch (Exception ex) {
				result.Add("result", 7);
			}
		}

		/// <summary>
		/// Same pattern for thumbnail conversions: three JSON-string payloads plus the service
		/// code, or 7 on any exception.
		/// </summary>
		public void GetThumConversionFileStorageInfo(Dictionary<string, object> result)
		{
			var regionId = (string)Context.Request.Form["regionId"];
			var fileMd5 = (string)Context.Request.Form["fileMd5"];
			var convType = (string)Context.Request.Form["convType"];
			var dic = new Dictionary<string, object>();
			try {
				var res = WebsiteUtility.Instance.ConversionManagement.GetThumConversionFileStorageInfo(int.Parse(regionId), fileMd5, convType,
					out var fileStorageInfos, out var thumbnailTask, out var fileVerConversionGuidInfos);

				result.Add("fileStorageInfos", JsonConvert.SerializeObject(fileStorageInfos));
				result.Add("thumbnailTask", JsonConvert.SerializeObject(thumbnailTask));
				result.Add("fileVerConversionGuidInfos", JsonConvert.SerializeObject(fileVerConversionGuidInfos));
				result.Add("result", res);
			}
			catch (Exception ex) {
				result.Add("result", 7);
			}
		}

		/// <summary>
		/// Returns the conversions recorded for a digest as one JSON string. A missing or
		/// non-numeric regionId throws into the catch and gives 7.
		/// </summary>
		public void GetFileConversionByMD5(Dictionary<string, object> result)
		{
			var regionId = (string)Context.Request.Form["regionId"];
			var fileMd5 = (string)Context.Request.Form["fileMd5"];
			var convType = (string)Context.Request.Form["convType"];

			var dic = new Dictionary<string, object>();
			try {
				var res = WebsiteUtility.Instance.ConversionManagement.GetFileConversionByMD5(int.Parse(regionId), fileMd5, convType,
					out var edoc2FileConversions);

				result.Add("edoc2FileConversions", JsonConvert.SerializeObject(edoc2FileConversions));
				result.Add("result", res);
			}
			catch (Exception ex) {
				result.Add("result", 7);
			}
		}

		/// <summary>
		/// Returns the thumbnail tasks for a digest as a JSON string. Parse or service failures
		/// give 7.
		/// </summary>
		public void GetThumbnailTaskByMD5(Dictionary<string, object> result)
		{
			var regionId = (string)Context.Request.Form["regionId"];
			var fileMd5 = (string)Context.Request.Form["fileMd5"];
			var convType = (string)Context.Request.Form["convType"];

			var dic = new Dictionary<string, object>();
			try {
				var res = WebsiteUtility.Instance.ConversionManagement.GetThumbnailTaskByMD5(int.Parse(regionId), fileMd5, convType,
					out var edoc2ThumbnailTasks);

				result.Add("edoc2ThumbnailTasks", JsonConvert.SerializeObject(edoc2ThumbnailTasks));
				result.Add("result", res);
			}
			catch (Exception ex) {
				result.Add("result", 7);
			}
		}

		/// <summary>
		/// Creates many storage records from a JSON array. An empty field gives 7. Deserialisation
		/// sits outside the try, so malformed JSON propagates instead of producing 7.
		/// </summary>
		public void CreateFileStorageInfos(Dictionary<string, object> result)
		{
			var fileStorageInfosJson = (string)Context.Request.Form["fileStorageInfosJson"];
			var dic = new Dictionary<string, object>();
			if (!string.IsNullOrEmpty(fileStorageInfosJson)) {
				IList<EDoc2FileStorageInfo> fileStorageInfos = JsonConvert.DeserializeObject<IList<EDoc2FileStorageInfo>>(fileStorageInfosJson);

				try {
					var res = WebsiteUtility.Instance.FDFSManagement.CreateFileStorageInfo(fileStorageInfos);
					result.Add("result", res);
				}
				catch (Exception ex) {
					result.Add("result", 7);
				}
			}
			else {
				result.Add("result", 7);
			}
		}

		/// <summary>
		/// Creates both the storage record and its file entity. Because the object is passed by
		/// ref, FileEntityId and StoragePath are read from whatever it holds after the call.
		/// </summary>
		public void CreateFileStorageAndEntityInfo(Dictionary<string, object> result)
		{
			var jsonFileStorageInfo = Context.Request.Form["jsonFileStorageInfo"];
			var dic = new Dictionary<string, object>();
			try {
				var fileStorageInfo = JsonConvert.DeserializeObject<EDoc2FileStorageInfo>(jsonFileStorageInfo.ToString());
				var res = WebsiteUtility.Instance.FDFSManagement.CreateFileStorageAndEntityInfo(ref fileStorageInfo);
				result.Add("fileEntityId", fileStorageInfo.FileEntityId);
                result.Add("storagePath", fileStorageInfo.StoragePath);
                result.Add("result", res);
			}
			catch (Exception ex) {
				result.Add("result", 7);
			}
		}

		/// <summary>
		/// Points an existing file entity at a new storage path. Both values must be non-empty,
		/// otherwise the status is 7. A service exception also gives 7.
		/// </summary>
		public void UpdateFileEntityInfoPath(Dictionary<string, object> result)
		{
			var fileEntityId = PageHelper.GetFormValue("fileEntityId", "");
			var storagePath = PageHelper.GetFormValue("storagePath", "");
			if (!string.IsNullOrEmpty(fileEntityId) && !string.IsNullOrEmpty(storagePath)) {
				try {
					var res = WebsiteUtility.Instance.FDFSManagement.UpdateFileEntityStoragePath(fileEntityId, storagePath);
					result.Add("result", res);
				}
				catch (Exception ex) {
					result.Add("result", 7);
				}
			}
			else {
				result.Add("result", 7);
			}
		}

		/// <summary>
		/// Reports only whether an entity record came back. The lookup's return code is ignored,
		/// and an empty id answers false without calling the service.
		/// </summary>
		public void CheckFileEntityExists(Dictionary<string, object> result)
		{
			var fileEntityId = PageHelper.GetFormValue("fileEntityId", "");
			var token = WebsiteUtility.CurrentUserToken;
			if (string.IsNullOrEmpty(fileEntityId)) {
				result["exists"] = false;
				return;
			}
			WebsiteUtility.Instance.FDFSManagement.GetFileEntityInfo(fileEntityId, out var fileEntityInfo);

			result["exists"] = fileEntityInfo != null;
		}

		/// <summary>
		/// Asks the rule service where an upload should go. The typed result is serialised and
		/// deserialised to a string-keyed dictionary, so the client gets its public properties as
		/// plain keys.
		/// </summary>
		public void GetUploadRuleResult(Dictionary<string, object> result)
		{
			var token = WebsiteUtility.CurrentUserToken;
			var folderId = PageHelper.GetFormValue("folderId", 0);
			var fileId = PageHelper.GetFormValue("fileId", 0);
			var isUpdate = PageHelper.GetFormValue("isUpdate", false);
			var masterFileId = PageHelper.GetFormValue("masterFileId", 0);
			var fileSize = PageHelper.GetFormValue("fileSize", 0);
			WebsiteUtility.Instance.RuleStorageManagement.GetUploadRuleResult(token, folderId, fileId, fileSize, isUpdate, masterFileId, out var ruleStorageResult);
			var ruleStorageResultDic = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(ruleStorageResult));
			result.Add("RuleStorageResult", ruleStorageResultDic);
		}

		/// <summary>
		/// Uses the token posted in the form, not the current user token. A missing fileVerId
		/// converts to 0.
		/// </summary>
		public void GetDownloadRuleResult(Dictionary<string, object> result)
		{
			var token = (string)Context.Request.Form["token"];
			var fileVerId = Convert.ToInt32((string)Context.Request.Form["fileVerId"]);
			WebsiteUtility.Instance.RuleStorageManagement.GetDownloadRuleResult(token, fileVerId, out var ruleStorageResult);
			var ruleStorageResultDic = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.SerializeObject(ruleStorageResult));
			result.Add("RuleStorageResult", ruleStorageResultDic);
		}

		/// <summary>
		/// Returns the storage rule for a region and file type. A missing fileStorageType,
		/// defaulting to -1, gives 7 and is checked before the region. A missing regionId then
		/// gives 3001.
		/// </summary>
		public void GegRegionStorageRule(Dictionary<string, object> result)
		{
			var regionId = PageHelper.GetFormValue("regionId", 0);
			var fileSize = PageHelper.GetFormValue("fileSize", 0);
			var fileStorageType = PageHelper.GetFormValue("fileStorageType", (long)-1);
			if (fileStorageType == -1){
				result["result"] = 7;
				return;
            }
			if (regionId == 0){
				result["result"] = 3001;
				return;
            }
			// The long type value is cast through ushort into FileStorageType, so out-of-range
			// values wrap in an unchecked context.
			WebsiteUtility.Instance.RuleStorageManagement.GetRegionStorageRuleResult(regionId, fileSize, (MelvoZa.FDFS.FileStorageType)(ushort)fileStorageType, out var RegionStorageRuleResult);
			result["storageRule"] = RegionStorageRuleResult;
			result["result"] = 0;
		}

		/// <summary>
		/// Returns one page of multiply referenced file entities for an area. Any of areaId,
		/// pageNumber or pageSize failing to parse gives 7. Exceptions give result 1 plus the
		/// exception text.
		/// </summary>
		public void MultipleReferencedFileEntityList(Dictionary<string, object> result)
		{
			var token = WebsiteUtility.CurrentUserToken;
			var areaStr = Context.Request.Form["areaId"];
			var pageNumberStr = Context.Request.Form["pageNumber"];
			var pageSizeStr = Context.Request.Form["pageSize"];
			var sortOrder = Context.Request.Form["sortOrder"];
			var areaId = 0;
			if (!int.TryParse(areaStr, out areaId))
			{
				result.Add("result", 7);
				return;
			}
			var pagenumber = 0;
			if (!int.TryParse(pageNumberStr, out pagenumber))
			{
				result.Add("result", 7);
				return;
			}
			var pagesize = 0;
			if (!int.TryParse(pageSizeStr, out pagesize))
			{
				result.Add("result", 7);
				return;
			}
			var parameter = new MelvoZa.FileStatistics.FileStatisticsParameter()
			{
				AreaId = areaId,
				PageNumber = pagenumber,
				PageSize = pagesize,
				SortOrder = sortOrder
			};
			try
			{
				var flag = WebsiteUtility.Instance.SingleInstanceFileStatisticsManagement.MultipleReferencedFileEntityList(token, parameter, out var dataList);
				if (flag == 0)
				{
					// The data list is added only when the service code is 0. The code itself is
					// always returned.
					result.Add("multipleReferencedResult", dataList);
				}
				result.Add("result", flag);
			}
			catch (Exception ex)
			{
				result.Add("errorMsg", ex.ToString());
				result.Add("result", 1);
			}
		}

		/// <summary>
		/// Deletes file entities and their records by id. Ids are passed on as comma-split strings
		/// without parsing. An empty field gives 7, and an exception gives 1 with the exception
		/// text.
		/// </summary>
		public void DeleteFileEntityByEntityIds(Dictionary<string, object> result)
		{
			var token = WebsiteUtility.CurrentUserToken;
			var entityIdsStr = (string)Context.Request.Form["entityIds"];
			if (string.IsNullOrEmpty(entityIdsStr))
			{
				result.Add("errorMsg", "参数entityIds不能为空");
				result.Add("result", 7);
				return;
			}
			try
			{
				var entityIdsList = new List<string>(entityIdsStr.Split(','));
				var flag = WebsiteUtility.Instance.FDFSManagement.DeleteFileEntityInfoAndEntity(token, entityIdsList);
				result.Add("result", flag);
			}
			catch (Exception ex)
			{
				result.Add("errorMsg", ex.ToString());
				result.Add("result", 1);
			}
		}

		/// <summary>
		/// Reports how much space a region saves. A missing region gives 3001, and a token that
		/// resolves to no signed-in user (id 0 or less) gives 4. The byte count is returned both
		/// raw and formatted by DisposeFileSize.
		/// </summary>
		public void GetSaveSpaceByRegionId(Dictionary<string, object> result)
		{
			var token = WebsiteUtility.CurrentUserToken;
			var regionId = PageHelper.GetFormValue("regionId", 0);

			if (regionId == 0)
			{
				result["result"] = 3001;
				return;
			}
			var userId = WebsiteUtility.Instance.EDoc2Managers.SignedInUserManager.GetSignedInUserId(token);
			if (userId <= 0)
			{
				result["result"] = 4;
				return;
			}
			long saveSpace;
			var res = WebsiteUtility.Instance.EDoc2Managers.EDoc2FileEntityInfoManager.GetSaveSpaceByRegionId(regionId, out saveSpace);
			result["result"] = res;
			result["saveSpace"] = saveSpace;
			result["displaySaveSpace"] = CommonFunctions.DisposeFileSize(saveSpace);
		}

		/// <summary>
		/// Resolves a file version's storage path. The storage record's path is preferred. If there
		/// is none, the path is rebuilt from the version's physical storage name and file
		/// extension, and the status then comes from the version lookup.
		/// </summary>
		public void GetFileVerPath(Dictionary<string, object> result)
		{
			var fileVerId = Convert.ToInt32((string)Context.Request.Form["fileVerId"]);
			var regionId = PageHelper.GetFormValue("regionId", 0);
			if (regionId == 0)
			{
				result.Add("result", 3001);
				return;
			}
			var path = string.Empty;
			var flag = WebsiteUtility.Instance.FDFSManagement.GetFileStorageInfo(fileVerId, regionId, out var storageInfo);
			if (storageInfo != null)
			{
				path = storageInfo.StoragePath;
			}
			else
			{
				flag = WebsiteUtility.Instance.DocumentManagement.GetFileVerById(fileVerId, out var fileVer);
				// GetExtension keeps the dot, so "report.pdf" yields ".pdf". The path is built
				// only when a physical storage name is present, and stays empty otherwise.
				var ext = Path.GetExtension(fileVer.File_VerName);
				if (!string.IsNullOrEmpty(fileVer.FilePhyStorageName))
				{
					path = WebsiteUtility.Instance.StorageManagement.GetAbsolutePathInternal(ext, regionId, fileVer.FilePhyStorageName);
				}
			}
			result.Add("path", path);
			result.Add("result", flag);
		}

		/// <summary>
		/// Builds an absolute path from a storage name supplied by the client, using only the
		/// version's file name for the extension. No path key is added when the version is not
		/// found.
		/// </summary>
		public void GetFileVerAbsolutePath(Dictionary<string, object> result)
		{
			var tmpFileVerId = (string)Context.Request.Form["fileVerId"];
			var storageName = (string)Context.Request.Form["filePhyStorageName"];

			var fileVerId = Convert.ToInt32(tmpFileVerId);
			var regionId = PageHelper.GetFormValue("regionId", 0);

			if (regionId == 0)
			{
				result.Add("result", 3001);
				return;
			}
			var flag = WebsiteUtility.Instance.DocumentManagement.GetFileVerById(fileVerId, out var fileVer);
			if (fileVer != null)
			{
				var ext = Path.GetExtension(fileVer.File_VerName);
				var path = WebsiteUtility.Instance.StorageManagement.GetAbsolutePathInternal(ext, regionId, storageName);
				result.Add("path", path);
			}
			result.Add("result", flag);
		}

		/// <summary>
		/// Gives the absolute path of a converted file according to the storage rule type. A
		/// missing region gives 3001, and an empty guidKey or rule type gives 7 with a message.
		/// </summary>
		public void GetConversionFileAbsolutePath(Dictionary<string, object> result)
		{
			var guidKey = (string)Context.Request.Form["guidKey"];
			var storageRuleType = (string)Context.Request.Form["storageRuleType"];
			var fileVerId = (string)Context.Request.Form["fileVerId"];
			var conversionFileExtName = (string)Context.Request.Form["conversionFileExtName"];
			var regionId = PageHelper.GetFormValue("regionId", 0);
			if (regionId == 0)
			{
				result.Add("result", 3001);
				return;
			}
			if (string.IsNullOrEmpty(guidKey))
			{
				result.Add("result", 7);
				result.Add("errorMsg", "guidKey不能为空");
				return;
			}
			if (string.IsNullOrEmpty(storageRuleType))
			{
				result.Add("result", 7);
				result.Add("errorMsg", "storageRuleType不能为空");
				return;
			}

			// Enum.Parse is case-sensitive here and accepts member names or numeric text. An
			// unknown name throws, and nothing in this method catches it.
			var ruleType = (StorageRuleType)Enum.Parse(typeof(StorageRuleType), storageRuleType, false);

			var path = string.Empty;
			var flag = 0;
			var dirId = 0;
			switch (ruleType)
			{
				// For conversion rules the path is derived from guidKey alone, so flag and dirId
				// stay 0.
				case StorageRuleType.Conversion:
					path = WebsiteUtility.Instance.StorageManagement.GetConversionFileAbsolutePath(guidKey);
					break;
				case StorageRuleType.HistoryData:
					var fileVerIdInt = Convert.ToInt32(fileVerId);
					flag = WebsiteUtility.Instance.DocumentManagement.GetFileVerById(fileVerIdInt, out var fileVer);

					// For history data a new conversion file location is created. guidKey is
					// overwritten through the out parameter, and dirId is taken from the directory
					// the service chose.
					path = WebsiteUtility.Instance.StorageManagement.SaveConversionFile(regionId, fileVerIdInt, conversionFileExtName, out guidKey,out IEDoc2StorageDirectory dir);
					var storageDir = dir;
					dirId = storageDir.DirId;
					break;
				default:
					flag = 7;
					result.Add("errorMsg", "存储规则类型不匹配，只能转档的存储规则");
					break;
			}
			result.Add("path", path);
			result.Add("dirId", dirId);
			result.Add("result", flag);
		}

		/// <summary>
		/// Returns file-agent authorisation data for an operation described by JSON. NAS storage
		/// uses the _FA variant. Success adds only "data", with no status. Bad JSON or a service
		/// exception adds result 7.
		/// </summary>
		public void GetFileAgentOperateData(Dictionary<string, object> result)
		{
			var jsonStr = Context.Request.Form["data"];
			var dic = new Dictionary<string, object>();
			try
			{
				var model = JsonConvert.DeserializeObject<FileAgentOperateParameter>(jsonStr.ToString());
				FileAgentAuthData data = null;
				if (model.StoragePlatform == StoragePlatform.NAS)
				{
					data = WebsiteUtility.Instance.FDFSManagement.GetFileAgentOperateData_FA(model);
				}
				else
				{
					data = WebsiteUtility.Instance.FDFSManagement.GetFileAgentOperateData(model);
				}
				result.Add("data", data);
			}
			catch (Exception ex)
			{
				result.Add("result", 7);
			}
		}

		/// <summary>
		/// Returns the region's object-storage configuration as one string: serialised to JSON,
		/// then AES-encrypted with RegionConfig.Key. No status key is written.
		/// </summary>
		public void GetCephConfig(Dictionary<string, object> result)
		{
			var cephStrject = MelvoZa.Common.Cryptography.AESEncrypt(JsonConvert.SerializeObject( RegionConfig.GetCephConfig()), RegionConfig.Key);
			result.Add("cephConfig", cephStrject);
		}
		/// <summary>
		/// Returns one storage's object-storage configuration, encrypted the same way as
		/// GetCephConfig. A missing storageId gives 902. Result 0 is set only when the parser
		/// yields a configuration.
		/// </summary>
		public void GetObjectStorageConfig(Dictionary<string, object> result)
		{
			var storageId = PageHelper.GetFormValue("storageId", 0);
			if (storageId == 0)
			{
				result["result"] = 902;
				return;
			}
			var flag = WebsiteUtility.Instance.RegionStorageManagement.GetRegionStorageById(storageId, out var regionStorage);
			if (flag != 0)
			{
				result["result"] = flag;
			}
			var cephConfig = StorageProviderFactory.ParserConfig(regionStorage).Item1;
			if (cephConfig != null)
			{
				var cephStrject = MelvoZa.Common.Cryptography.AESEncrypt(JsonConvert.SerializeObject(cephConfig), RegionConfig.Key);
				result.Add("cephConfig", cephStrject);
				result["result"] = 0;
			}
		}
		/// <summary>
		/// Like GetFileVerAbsolutePath, but the path is built for a specific storage id instead of
		/// a region. A missing storageId gives 902.
		/// </summary>
		public void BuildAbsolutePath(Dictionary<string, object> result)
		{
			var tmpFileVerId = (string)Context.Request.Form["fileVerId"];
			var storageName = (string)Context.Request.Form["filePhyStorageName"];

			var fileVerId = Convert.ToInt32(tmpFileVerId);
			var storageId = PageHelper.GetFormValue("storageId", 0);

			if (storageId == 0)
			{
				result.Add("result", 902);
				return;
			}
			var flag = WebsiteUtility.Instance.DocumentManagement.GetFileVerById(fileVerId, out var fileVer);
			if (fileVer != null)
			{
				var ext = Path.GetExtension(fileVer.File_VerName);
				var path = WebsiteUtility.Instance.RegionStorageManagement.BuildAbsolutePath(ext, storageId, storageName);
				result.Add("path", path);
			}
			result.Add("result", flag);
		}
		/// <summary>
		/// Returns the shared storage of a region. A missing region gives 3001, and the storage
		/// object is included only when the lookup returns 0.
		/// </summary>
		public void GetShareRegionStorage(Dictionary<string, object> result)
		{
			var regionId = PageHelper.GetFormValue("regionId", 0);
			if (regionId == 0)
			{
				result.Add("result", 3001);
				return;
			}
			var flag = WebsiteUtility.Instance.RegionStorageManagement.GetShareRegionStorage(regionId, out var regionStorage);
			result.Add("result", flag);
			if (flag == 0)
            {
				result.Add("regionStorage", regionStorage);
            }
		}

		/// <summary>
		/// Queries storage details for several storage ids through a file agent.
		/// </summary>
		public void GetRegionStorageInfo(Dictionary<string, object> result){
			// The token is checked only when the current region is a document store server. Other
			// region types skip the check.
			if (RegionConfig.CurrentRegion.RegionType == RegionTypes.DocumentStoreServer) {
				var token = WebsiteUtility.CurrentUserToken;
				//验证token合法性
				if (!RegionApi.CheckToken(token)) {
					result["result"] = 4;
					return;
				}
			}
			var storageIds = PageHelper.GetFormValue("storageIds","");
			if (string.IsNullOrEmpty(storageIds)) {
				result["result"] = 902;
				return;
			}
			var fileAgent = RegionApi.CreateFileAgent();
			// Non-numeric pieces are skipped silently, so "3,x,5" queries 3 and 5 only.
			var idStrs = storageIds.Split(",");
			var regionStorageInfos = new List<RegionStorageInfo>();
            foreach (var item in idStrs) {
				int id;
				if (int.TryParse(item, out id))
                {
                    try
                    {
						// .Result blocks until the agent answers and wraps any failure in an
						// exception. The failure is logged and that id is left out, so the overall
						// result is still 0.
						var storageInfo = fileAgent.GetStorageInfo(id).Result;
						regionStorageInfos.Add(storageInfo);
                    }
                    catch (Exception ex)
                    {
						LogManager.Error("StorageManager.GetRegionStorageInfo",ex.Message,ex.ToString());
                    }
                }
            }
			result["RegionStorageInfos"] = regionStorageInfos;
			result["result"] = 0;
		}
		/// <summary>
		/// Finishes a migration for one file version. Status 0 moves the record held under region
		/// -1 onto regionId after deleting regionId's own record. Any other status drops the region
		/// -1 record. A missing regionId defaults to 1.
		/// </summary>
		public void MigrateToObjectStorageComplete(Dictionary<string, object> result)
		{
			var status = PageHelper.GetFormValue("status", 0);
			var fileVerId = PageHelper.GetFormValue("fileVerId", 0);
			var regionId = PageHelper.GetFormValue("regionId", 1);
			var newRegionId = -1;
			var flag = 0;
            // Each call overwrites flag, so on status 0 the response carries the code of the final
            // update. Both lookups must return records, otherwise reading FileEntityId throws.
            if (status == 0) {
				flag = WebsiteUtility.Instance.FDFSManagement.GetFileStorageInfo(fileVerId, regionId, out var fileStorage);
				flag = WebsiteUtility.Instance.FDFSManagement.GetFileStorageInfo(fileVerId, newRegionId, out var newRegionFileStorage);
				var fileEntityId = fileStorage.FileEntityId;
				var fileEntityId2 = newRegionFileStorage.FileEntityId;
				flag = WebsiteUtility.Instance.FDFSManagement.DeleteFileStorageInfo(fileVerId, regionId);
				flag = WebsiteUtility.Instance.FDFSManagement.UpdateFileStorageRegionId(fileVerId, -1, regionId);
            }
			else
			{
				// On failure only the region -1 record is removed, and flag stays 0.
				WebsiteUtility.Instance.FDFSManagement.DeleteFileStorageInfo(fileVerId, newRegionId);
			}			
			result["result"] = flag;
		}
		/// <summary>
		/// Returns the storage root path in use for a region. A missing region gives 3001 with an
		/// empty path.
		/// </summary>
		public void GetUsedStorageRootPath(Dictionary<string, object> result) {
			var regionId = PageHelper.GetFormValue("regionId", 0);
			if (regionId == 0) {
				result["storageRootPath"] = "";
				result["result"] = 3001;
				return;
			}
			var flag = WebsiteUtility.Instance.StorageManagement.GetUsedStorageRootPath(regionId, out var storageRootPath);
			result["storageRootPath"] = storageRootPath;
			result["result"] = flag;
		}
		/// <summary>
		/// Registers two local storage servers under a new root, one for documents and one for
		/// conversions. It stops at the first failure and returns a message on success. The
		/// regionId default is 1, so only an explicit 0 gives 3001. An empty root path gives 908.
		/// </summary>
		public void CreateNewStorageAndDisableOldStorage(Dictionary<string, object> result) {
			var regionId = PageHelper.GetFormValue("regionId", 1);
			if (regionId == 0) {
				result["result"] = 3001;
				return;
			}
			var storageRootPath = PageHelper.GetFormValue("storageRootPath", "");
			if (string.IsNullOrEmpty(storageRootPath)) {
				result["result"] = 908;
				return;
			} 
			var token = WebsiteUtility.CurrentUserToken;
			var flag = WebsiteUtility.Instance.RegionManagement.GetRegionById(regionId,out var region);
			if (flag != 0) {
				result["result"] = flag;
				return;
			}
			// Path.Combine appends the subfolder with the platform separator. On Linux, "/data"
			// becomes "/data/Document" here and "/data/Conversion" for the second server.
			var serverPath = Path.Combine(storageRootPath, "Document");
			// The names get a 12-digit minute-resolution suffix, so two calls within the same
			// minute produce the same names.
			var nowTimeStr = DateTime.Now.ToString("yyyyMMddHHmm");
			// AddNewStorageServer returning 1 means success and maps to flag 0. Any other code
			// becomes 1 and stops before the conversion server is added.
			flag = WebsiteUtility.Instance.StorageManagement.AddNewStorageServer(token, regionId, "NewServer"+ nowTimeStr, EDoc2StorageServerType.Local, "loaclhost", "",
				"", serverPath, 0, out _) == 1 ? 0 : 1;
			result["result"] = flag;
			if (flag != 0) {
				return;
			}
			var conversionServerPath = Path.Combine(storageRootPath, "Conversion");
			flag = WebsiteUtility.Instance.StorageManagement.AddNewStorageServer(token, regionId, "NewConversion" + nowTimeStr, EDoc2StorageServerType.Local, "loaclhost", "",
				"", conversionServerPath, 1, out _) == 1 ? 0 : 1;
			result["result"] = flag;
			if (flag != 0) {
				return;
			}
			result["msg"] = string.Format("新存储设置完成！请调整docker-compose文件中相关容器的Data volume，格式为:【物理机存储路径:{0}】,并重启系统。", storageRootPath);
		}

		/// <summary>
		/// Lists the history-import servers in use, each paired with its directory id. The list is
		/// attached only when the service code is 0.
		/// </summary>
		public void GetUsedHistoryImportServer(Dictionary<string, object> result) { 
			var flag = WebsiteUtility.Instance.StorageManagement.GetUsedHistoryImportServer(out var storageServerList);
			var storageServerDicList = new List<Dictionary<string, object>>();
            foreach (var item in storageServerList) {
				// The directory lookup's code is not checked, and DirId is read straight from the
				// out object.
				WebsiteUtility.Instance.StorageManagement.GetStorageDirectoryByServerId(WebsiteUtility.CurrentUserToken, item.ServerId, out var serverDir);
				var dic = new Dictionary<string, object>();
				dic.Add("DirId", serverDir.DirId);
				dic.Add("ServerName", item.ServerName);
				storageServerDicList.Add(dic);
			}
			result["result"] = flag;
			if (flag == 0) {
				result["storageServerList"] = storageServerDicList;
            }
		}

		/// <summary>
		/// Same shape as GetUsedHistoryImportServer, but for the new storage servers in use.
		/// </summary>
		public void GetUsedNewStorageServer(Dictionary<string, object> result) {
			var flag = WebsiteUtility.Instance.StorageManagement.GetUsedNewStorageServer(out var storageServerList);
			var storageServerDicList = new List<Dictionary<string, object>>();
			foreach (var item in storageServerList) {
				WebsiteUtility.Instance.StorageManagement.GetStorageDirectoryByServerId(WebsiteUtility.CurrentUserToken, item.ServerId, out var serverDir);
				var dic = new Dictionary<string, object>();
				dic.Add("DirId", serverDir.DirId);
				dic.Add("ServerName", item.ServerName);
				storageServerDicList.Add(dic);
			}
			result["result"] = flag;
			if (flag == 0) {
				result["storageServerList"] = storageServerDicList;
			}
		}

		/// <summary>
		/// Completes a decryption move for one file version. The status field selects the success
		/// or failure handling, and the source storage at address is notified afterwards.
		/// </summary>
		public void DecryptionToObjectStorageComplete(Dictionary<string, object> result) {
			var status = PageHelper.GetFormValue("status", 0);
			var fileVerId = PageHelper.GetFormValue("fileVerId", 0);
			var sourceRegionId = PageHelper.GetFormValue("sourceRegionId", 0);
			// bool.Parse is strict: it needs "True" or "False" in any letter case and throws on
			// anything else, including a missing value. The same holds for isHistoryStorage and
			// isCipher.
			var fileciphertext = bool.Parse(PageHelper.GetFormValue("fileciphertext"));
			var isHistoryStorage= bool.Parse(PageHelper.GetFormValue("isHistoryStorage"));
			var fileSize = PageHelper.GetFormValue("filesize", (long)0);
			var isCipher = bool.Parse(PageHelper.GetFormValue("isCipher"));
			var address = PageHelper.GetFormValue("address", "");
			var newRegionId = -1;
			var flag = 0;
			if (status == 0) {
				// For cipher or history storage, the record under region -1 replaces the source
				// region's record, as in MigrateToObjectStorageComplete. The version entity is
				// then updated with the posted size and the entity id of the record that was under
				// region -1.
				if (fileciphertext || isHistoryStorage) {
					//删除来源存储FileStorageInfo
					flag = WebsiteUtility.Instance.FDFSManagement.GetFileStorageInfo(fileVerId, sourceRegionId, out var sourceFileStorageInfo);
					flag = WebsiteUtility.Instance.FDFSManagement.GetFileStorageInfo(fileVerId, newRegionId, out var newFileStorageInfo);
					var fileEntityId = sourceFileStorageInfo.FileEntityId;
					var fileEntityId2 = newFileStorageInfo.FileEntityId;
					flag = WebsiteUtility.Instance.FDFSManagement.DeleteFileStorageInfo(fileVerId, sourceRegionId);
					//将目标存储，区域赋值给来源区域
					flag = WebsiteUtility.Instance.FDFSManagement.UpdateFileStorageRegionId(fileVerId, -1, sourceRegionId);
					flag = WebsiteUtility.Instance.EDoc2FileVerManagement.EncryptUpdateEntity(fileVerId, fileciphertext, fileSize, fileEntityId2);
                }
				else
				{
					// Otherwise the posted isCipher is replaced by the file's own cipher flag when
					// the file exists, and the entity is updated with size 0 and an empty entity
					// id.
					MelvoZa.Document.IEDoc2File fileEntity = null;
					WebsiteUtility.Instance.DocumentManagement.GetFileByFileVerId(fileVerId, out fileEntity);
					if (fileEntity != null && fileEntity.FileId > 0)
					{
						isCipher = fileEntity.FileCipherText;
					}
					flag = WebsiteUtility.Instance.EDoc2FileVerManagement.EncryptUpdateEntity(fileVerId, isCipher, 0, "");
				}
				//通知源存储解密完成
				WebsiteUtility.Instance.EDoc2FileVerManagement.EncryptedComplete(WebsiteUtility.CurrentUserToken, fileVerId, status, sourceRegionId, address);
			}
			else
			{				
				// On a failure status, cleanup and notification happen only when the file lookup
				// succeeds and the file has a current version.
				flag = WebsiteUtility.Instance.DocumentManagement.GetFileByFileVerId(WebsiteUtility.CurrentUserToken, fileVerId, out var fileEntity);
				if (flag == 0 && fileEntity != null && fileEntity.FileCurVerId > 0)
				{
					flag = WebsiteUtility.Instance.FDFSManagement.DeleteFileStorageInfo(fileVerId, newRegionId);
					//通知源存储修改切片状态失败
					WebsiteUtility.Instance.EDoc2FileVerManagement.EncryptedComplete(WebsiteUtility.CurrentUserToken, fileVerId, 256, sourceRegionId, address);
				}
			}
            result["result"] = flag;
		}

		/// <summary>
		/// 查询文件实际大小
		/// </summary>
		/// <param name="result"></param>
		public void GetFileRealSize(Dictionary<string, object> result) {
			// Checks the ids, loads the region and the version's storage record, then asks a file
			// agent for the real size. Missing ids give 7, and a failed lookup returns its own
			// code.
			var fileVerId = PageHelper.GetFormValue("fileVerId", 0);
			var regionId = PageHelper.GetFormValue("regionId", 0);
			if (fileVerId == 0 || regionId==0) {
				result["result"] = 7;
				LogManager.Info("StorageManager.GetFileRealSize", string.Format("参数不正确,fileVerId:{0},regionId:{1}", fileVerId, regionId));
				return;
			}
			var flag = WebsiteUtility.Instance.RegionManagement.GetRegionById(regionId, out var region);
			if (flag != 0) {
				result["result"] = flag;
				return;
			}
			flag = WebsiteUtility.Instance.FDFSManagement.GetFileStorageInfo(fileVerId, regionId, out var fileStorageInfo);
			if (flag != 0) {
				result["result"] = flag;
				return;
			}
			long fileRealSize = 0;
			FileAgent.IFileAgent fa = FileAgent.FileAgentBase.Create(FileAgent.FA.FAInstance, WebsiteUtility.Instance);
			// flag starts at 1 and becomes 0 only when the agent returns RealFileInfo, so an empty
			// answer or an exception yields result 1 with fileRealSize 0.
			flag = 1;
			// The rule result is built directly from the region record and the stored record's
			// platform and storage id, marked Ok, so the agent is pointed at the place where the
			// version is stored.
			FAInput _in = new FAInput(fileVerId, MelvoZa.FDFS.FileStorageType.Document, new MelvoZa.RuleStorageService.RuleStorageResult()
			{
				RegionId = regionId,
				RegionUrl = region.TSAP,
				RegionType = region.RegionType,
				StoragePlatform = fileStorageInfo.StoragePlatform,
				StorageId = fileStorageInfo.StorageId,
				RuleStorageCode = MelvoZa.RuleStorageService.RuleStorageCode.Ok
			}, fileStorageInfo.FileName, false, false);
			try
            {
				//获取文件具体信息
				FileAgentResult fileResult = fa.GetRealFileInfoAsync(_in).Result;
				if (fileResult.RealFileInfo != null)
				{
					flag = 0;
					fileRealSize = fileResult.RealFileInfo.FileSize;
				}
            }
			catch(Exception ex)
            {
				LogManager.Error("StorageManager.GetFileRealSize", string.Format("fileVerId:{0},regionId:{1}---{2}", fileVerId, regionId, ex.Message), ex.ToString());
			}
			result["fileRealSize"] = fileRealSize;
			result["result"] = flag;
		}
		/// <summary>
		/// 获取导入与归档区域的同步区域的存储目录
		/// </summary>
		/// <param name="result"></param>
		public void GetImportSyncRegionStorage(Dictionary<string, object> result)
        {
			// A missing region gives 3001. After that the lookup's return code is ignored: result
			// is always 0, and regionStorage is whatever the call left in its out parameter.
			var regionId = PageHelper.GetFormValue("regionId", 0);
			if (regionId == 0)
			{
				result["result"] = 3001;
				return;
			}
			WebsiteUtility.Instance.RegionStorageManagement.GetImportSyncRegionStorage(regionId, out EDoc2RegionStorage regionStorage);
			result["regionStorage"] = regionStorage;
			result["result"] = 0;

		}
	}
}
