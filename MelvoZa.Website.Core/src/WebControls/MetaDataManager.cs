/*
 * Handles metadata administration and entity-metadata requests. Each protected handler receives a
 * result dictionary, reads posted form fields, and calls the metadata, document, folder,
 * organisation or form services with the current user's token. It writes a status under "result"
 * and any payload under other keys. Meta types form chains through TypeBaseId, and several
 * handlers walk those chains to collect attributes, using private helpers that turn attributes,
 * configs and permissions into dictionaries. Attribute configs are stored as XML that
 * ChangeMetaRemark builds and ResolveXmlString parses back. The entity handlers save a form record
 * first and then link it to a file or folder through a meta map, deleting the new record again
 * when the link is refused or fails.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using MelvoZa;
using MelvoZa.Document;
using static MelvoZa.Document.DocView;
using MelvoZa.Dto.Org;
using MelvoZa.Form.Core.Api;
using MelvoZa.Form.Core.Api.Model;
using MelvoZa.MetaData;
using MelvoZa.MetaOptionValue;
using Newtonsoft.Json;

namespace MelvoZa.Website.WebControls
{
	/// <summary>
	/// Handlers return nothing; the caller reads the outcome from the dictionary it passed in.
	/// "result" holds the service status, which these handlers treat as success when it is 0.
	/// Handlers that catch exceptions may instead put the exception text there, so "result" is not
	/// always a number.
	/// </summary>
	public class MetaDataManager : RichClientControl
	{
		/// <summary>
		/// typeId is passed through unchanged. The service status goes under "result" and its
		/// existence flag under "isExist", so a failed call still reports a flag value.
		/// </summary>
		protected void IsExistsMetaType(Dictionary<string, object> result)
		{
			bool flag;
			string formValue = base.Context.Request.Form["typeId"];
			int num = WebsiteUtility.Instance.MetaDataManagement.IsExistsMetaType(WebsiteUtility.CurrentUserToken, formValue, out flag);
			result["result"] = num;
			result["isExist"] = flag;
		}

		/// <summary>
		/// Reports whether a meta type or attribute is used by any document view, and lists those
		/// views' names. The lookup key is "meta:" followed by the type id, or for an attribute by
		/// its owning type id, a backslash and the attribute id.
		/// </summary>
		protected void IsMetaDocView(Dictionary<string, object> result)
		{
			bool isMetaDocView;
			int num = Convert.ToInt32(base.Context.Request.Form["typeId"]);
			string strA = Convert.ToString(base.Context.Request.Form["operType"]);
			string riValue = "";
			// Any operType other than "metaType" treats typeId as an attribute id. For example,
			// attribute 15 owned by type abc gives the key "meta:abc\15".
			if (strA == "metaType")
			{
				riValue = "meta:" + num.ToString();
			}
			else
			{
				IEDoc2MetaAttr attr;
				// Precondition: the attribute must exist, because its fields are read straight
				// after this call to build the key.
				WebsiteUtility.Instance.MetaDataManagement.GetMetaAttrById(WebsiteUtility.CurrentUserToken, num, out attr);
				riValue = "meta:" + attr.TypeId + "\\" + attr.AttrId;
			}
			int num2 = WebsiteUtility.Instance.DocumentManagement.IsMetaDocView(riValue, out isMetaDocView, out List<DocViewInfo> list);
			string value = "";
			bool flag = true;
			// Joins names with the "、" separator. Entries with EntryType 0 add the localized
			// default-view label only once, however many there are. Every other entry adds the
			// name of the folder it points to. For example, two default entries plus folders A and
			// B give "label、A、B、" before the trim below.
			foreach (DocViewInfo docViewInfo in list)
			{
				if (docViewInfo.EntryType == 0)
				{
					if (flag)
					{
						value += SR.GetString("adminBasic_defaultView");
						value += "、";
						flag = false;
					}
				}
				else
				{
					IEDoc2Folder edoc2Folder;
					WebsiteUtility.Instance.DocumentManagement.GetFolderById(docViewInfo.EntryId, out edoc2Folder);
					value += edoc2Folder.FolderName;
					value += "、";
				}
			}
			// Drops the trailing separator the loop leaves, so "A、B、" becomes "A、B". An empty view
			// list leaves the empty string.
			if (value.LastIndexOf("、") > 0)
			{
				value = value.Substring(0, value.LastIndexOf("、"));
			}
			result["result"] = num2;
			result["isExist"] = isMetaDocView;
			result["docViewNames"] = value;
		}

		protected void DeleteMetaDataByTypeId(Dictionary<string, object> result)
		{
			string formValue = base.Context.Request.Form["typeId"];
			int num = WebsiteUtility.Instance.MetaDataManagement.DeleteMetaDataByTypeId(WebsiteUtility.CurrentUserToken, formValue);
			result["result"] = num;
		}

		/// <summary>
		/// metaRange falls back to 128 when it is absent or not an integer. Types are listed under
		/// "metaTypes" only when the service returns 0, each one shaped by GetMetaTypeDict.
		/// </summary>
		protected void LoadMetaTypeList(Dictionary<string, object> result)
		{
			List<IEDoc2MetaType> list;
			int num;
			if (!int.TryParse(base.Context.Request.Form["metaRange"], out num))
			{
				num = 128;
			}
			int allMetaType = WebsiteUtility.Instance.MetaDataManagement.GetAllMetaType(WebsiteUtility.CurrentUserToken, out list, num);
			if (allMetaType == 0)
			{
				List<Dictionary<string, object>> value = (from metaType in list
				select MetaDataManager.GetMetaTypeDict(metaType)).ToList<Dictionary<string, object>>();
				result["metaTypes"] = value;
			}
			result["result"] = allMetaType;
		}

		/// <summary>
		/// Runs the option query with the posted connection string and SQL text, and returns only
		/// the message text under "error". The value the query produces is not sent back, so the
		/// call works as a connection-and-query check.
		/// </summary>
		protected void CheckDatabaseConnect(Dictionary<string, object> result)
		{
			string formValue = base.Context.Request.Form["dbConStr"];
			string formValue2 = base.Context.Request.Form["dbSqlStr"];
			string value;
			string msg;
			MetaOption.GetOptionValue(formValue, formValue2, 0, out value, out msg);
			result["error"] = msg;
		}

		/// <summary>
		/// Passes the posted fields to the service in its own parameter order: type code before
		/// metaRange, and the remark last. ChangeMetaRemark calls the same service method to store
		/// a form layout as the remark.
		/// </summary>
		protected void ChangeMetaType(Dictionary<string, object> result)
		{
			string token = WebsiteUtility.CurrentUserToken;
			string formValue = base.Context.Request.Form["typeId"];
			string formValue2 = base.Context.Request.Form["typeBaseId"];
			string formValue3 = base.Context.Request.Form["typeName"];
			string formValue4 = base.Context.Request.Form["typeRemark"];
			int metaRange = Convert.ToInt32(base.Context.Request.Form["metaRange"]);
			string formValue5 = base.Context.Request.Form["typeCode"];
			int num = WebsiteUtility.Instance.MetaDataManagement.ChangeMetaType(token, formValue, formValue2, formValue3, formValue5, metaRange, formValue4);
			result["result"] = num;
		}

		/// <summary>
		/// The new type's id comes back as an out value. It is written under "typeId" whatever the
		/// status, so the client should check "result" first.
		/// </summary>
		protected void CreateMetaType(Dictionary<string, object> result)
		{
			string token = WebsiteUtility.CurrentUserToken;
			string text;
			string formValue = base.Context.Request.Form["typeBaseId"];
			string formValue2 = base.Context.Request.Form["typeName"];
			string formValue3 = base.Context.Request.Form["typeRemark"];
			int metaRange = Convert.ToInt32(base.Context.Request.Form["metaRange"]);
			string formValue4 = base.Context.Request.Form["typeCode"];
			int num = WebsiteUtility.Instance.MetaDataManagement.CreateMetaType(token, formValue, formValue2, formValue4, metaRange, formValue3, out text);
			result["typeId"] = text;
			result["result"] = num;
		}

		protected void DeleteMetaType(Dictionary<string, object> result)
		{
			string token = WebsiteUtility.CurrentUserToken;
			string formValue = base.Context.Request.Form["typeId"];
			int num = WebsiteUtility.Instance.MetaDataManagement.DeleteMetaType(token, formValue);
			result["result"] = num;
		}

		/// <summary>
		/// Exposes only the name and id; the fuller shape used for type lists comes from
		/// GetMetaTypeDict.
		/// </summary>
		protected void GetMetaTypeById(Dictionary<string, object> result)
		{
			string token = WebsiteUtility.CurrentUserToken;
			string formValue = base.Context.Request.Form["typeId"];
			IEDoc2MetaType edoc2MetaType;
			int metaTypeById = WebsiteUtility.Instance.MetaDataManagement.GetMetaTypeById(token, formValue, out edoc2MetaType);
			if (metaTypeById == 0)
			{
				Dictionary<string, object> dictionary = new Dictionary<string, object>();
				dictionary["typeName"] = edoc2MetaType.TypeName;
				dictionary["typeId"] = edoc2MetaType.TypeId;
				result["metaType"] = dictionary;
			}
			result["result"] = metaTypeById;
		}

		/// <summary>
		/// "metaAttrType" is always written, as an empty list when the service fails, so the client
		/// can iterate it without first testing "result".
		/// </summary>
		protected void GetAttrType(Dictionary<string, object> result)
		{
			List<IEDoc2MetaAttrType> list;
			int metaAttrType = WebsiteUtility.Instance.MetaDataManagement.GetMetaAttrType(out list);
			List<Dictionary<string, object>> list2 = new List<Dictionary<string, object>>();
			if (metaAttrType == 0)
			{
				foreach (IEDoc2MetaAttrType iEDoc2MetaAttrType in list)
				{
					Dictionary<string, object> dictionary = new Dictionary<string, object>();
					dictionary["attrTypeId"] = iEDoc2MetaAttrType.AttrTypeId;
					dictionary["attrTypeName"] = iEDoc2MetaAttrType.AttrTypeName;
					dictionary["attrTypeAssembly"] = iEDoc2MetaAttrType.AttrTypeAssembly;
					dictionary["attrTypeSortOrder"] = iEDoc2MetaAttrType.AttrTypeSortOrder;
					list2.Add(dictionary);
				}
			}
			result["metaAttrType"] = list2;
			result["result"] = metaAttrType;
		}

		protected void DelMetaAttr(Dictionary<string, object> result)
		{
			string token = WebsiteUtility.CurrentUserToken;
			int attrId = Convert.ToInt32(base.Context.Request.Form["attrId"]);
			int num = WebsiteUtility.Instance.MetaDataManagement.DeleteMetaAttr(token, attrId);
			result["result"] = num;
		}

		/// <summary>
		/// Returns status 7 without calling the service when metaTypeId is missing. Only one type
		/// is queried, with no walk up TypeBaseId, unlike LoadAllAttrConfigByType.
		/// </summary>
		protected void LoadAttrListOfType(Dictionary<string, object> result)
		{
			string formValue = base.Context.Request.Form["metaTypeId"];
			if (string.IsNullOrEmpty(formValue))
			{
				result["result"] = 7;
				return;
			}
			List<IEDoc2MetaAttr> list;
			int metaAttrByTypeId = WebsiteUtility.Instance.MetaDataManagement.GetMetaAttrByTypeId(WebsiteUtility.CurrentUserToken, formValue, out list);
			if (metaAttrByTypeId == 0)
			{
				result["metaAttrs"] = (from metaAttr in list
				select MetaDataManager.GetMetaAttrDict(metaAttr)).ToList<Dictionary<string, object>>();
			}
			result["result"] = metaAttrByTypeId;
		}

		/// <summary>
		/// Swaps the sort orders of two attributes: attrId takes targetId's order and targetId
		/// takes attrId's old one. For example, orders 2 and 5 become 5 and 2. Each save goes
		/// through ChangeMetaAttr. If the first save fails the method stops with that status; if
		/// the second fails, the first attribute keeps its new order.
		/// </summary>
		protected void ChangeAttrSortOrder(Dictionary<string, object> result)
		{
			string token = WebsiteUtility.CurrentUserToken;
			int orginAttrId = Convert.ToInt32(base.Context.Request.Form["attrId"]);
			int formId = Convert.ToInt32(base.Context.Request.Form["targetId"]);
			IEDoc2MetaAttr orginMetaAttr;
			int metaAttrById = WebsiteUtility.Instance.MetaDataManagement.GetMetaAttrById(token, orginAttrId, out orginMetaAttr);
			if (metaAttrById != 0)
			{
				result["result"] = metaAttrById;
				return;
			}
			IEDoc2MetaAttr edoc2MetaAttr;
			metaAttrById = WebsiteUtility.Instance.MetaDataManagement.GetMetaAttrById(token, formId, out edoc2MetaAttr);
			if (metaAttrById != 0)
			{
				result["result"] = metaAttrById;
				return;
			}
			if (orginMetaAttr != null && edoc2MetaAttr != null)
			{
				// The old order must be kept before the next line overwrites it, because it is the
				// value the target attribute receives.
				int attrSortOrder = orginMetaAttr.AttrSortOrder;
				orginMetaAttr.AttrSortOrder = edoc2MetaAttr.AttrSortOrder;
				metaAttrById = this.ChangeMetaAttr(token, orginMetaAttr);
				if (metaAttrById != 0)
				{
					result["result"] = metaAttrById;
					return;
				}
				edoc2MetaAttr.AttrSortOrder = attrSortOrder;
				metaAttrById = this.ChangeMetaAttr(token, edoc2MetaAttr);
				result["result"] = metaAttrById;
				return;
			}
			else
			{
				result["result"] = metaAttrById;
			}
		}

		/// <summary>
		/// Moves an attribute under targetId, or to the top level when targetId is 0 or missing.
		/// Top level is stored as parent -1, the same value UpdateAttrConfig and CreateAttrConfig
		/// store for a posted parent of 0.
		/// </summary>
		protected void ChangeAttrIndent(Dictionary<string, object> result)
		{
			string token = WebsiteUtility.CurrentUserToken;
			int formValue = PageHelper.GetFormValue("attrId", 0);
			int formValue2 = PageHelper.GetFormValue("targetId", 0);
			IEDoc2MetaAttr edoc2MetaAttr;
			int metaAttrById = WebsiteUtility.Instance.MetaDataManagement.GetMetaAttrById(token, formValue, out edoc2MetaAttr);
			if (metaAttrById != 0 || edoc2MetaAttr == null)
			{
				result["result"] = metaAttrById;
				return;
			}
			int parentAttr = -1;
			// The target is loaded only to prove it exists. A failed or null lookup returns that
			// status and leaves the attribute unchanged.
			if (formValue2 > 0)
			{
				IEDoc2MetaAttr edoc2MetaAttr2;
				metaAttrById = WebsiteUtility.Instance.MetaDataManagement.GetMetaAttrById(token, formValue2, out edoc2MetaAttr2);
				if (metaAttrById != 0 || edoc2MetaAttr2 == null)
				{
					result["result"] = metaAttrById;
					return;
				}
				parentAttr = formValue2;
			}
			edoc2MetaAttr.ParentAttr = parentAttr;
			metaAttrById = this.ChangeMetaAttr(token, edoc2MetaAttr);
			// After a successful move under a parent, the attribute's own permission entries
			// (IsExtend false) are sent again to SetMetaAttrPerms. They go in the third list, the
			// slot SetMetaAttrPerm uses for entries whose operation field is 2, and the other two
			// lists are empty. Entries with IsExtend true are left out. The status of these calls
			// does not affect "result", which reports only the move.
			if (formValue2 > 0 && metaAttrById == 0)
			{
				List<IEDoc2MetaAttrPerm> list;
				List<IEDoc2MetaAttrPerm> list2 = new List<IEDoc2MetaAttrPerm>();
				WebsiteUtility.Instance.MetaDataManagement.GetMetaAttrAllPerms(WebsiteUtility.CurrentUserToken, formValue.ToString(), out list);
				if (list != null)
				{
					foreach (IEDoc2MetaAttrPerm item in list)
					{
						if (!item.IsExtend)
						{
							list2.Add(item);
						}
					}
				}
				if (list2.Count > 0)
				{
					WebsiteUtility.Instance.MetaDataManagement.SetMetaAttrPerms(WebsiteUtility.CurrentUserToken, new List<IEDoc2MetaAttrPerm>(), new List<IEDoc2MetaAttrPerm>(), list2);
				}
			}
			result["result"] = metaAttrById;
		}

		/// <summary>
		/// Saves an attribute's structural fields while keeping its stored mandatory flag, default
		/// value and config XML: it rereads the config and passes those values back unchanged. Its
		/// callers change only sort order or parent, so they never rebuild the config.
		/// Precondition: the config object must exist, since its fields are read without a null
		/// test.
		/// </summary>
		private int ChangeMetaAttr(string token, IEDoc2MetaAttr edoc2MetaAttr)
		{
			IEDoc2MetaAttrConfig edoc2MetaAttrConfig;
			WebsiteUtility.Instance.EDoc2MetaAttrManagement.GetEDoc2MetaAttrConfig(edoc2MetaAttr.AttrId, out edoc2MetaAttrConfig);
			return WebsiteUtility.Instance.MetaDataManagement.ChangeMetaAttr(token, edoc2MetaAttr.AttrId, edoc2MetaAttr.TypeId, edoc2MetaAttr.AttrName, edoc2MetaAttr.AttrType, edoc2MetaAttr.AttrCode, edoc2MetaAttr.ParentAttr, edoc2MetaAttr.AttrSortOrder, edoc2MetaAttrConfig.AttrMandatory, edoc2MetaAttrConfig.AttrDefaultValue, edoc2MetaAttrConfig.AttrConfig, edoc2MetaAttr.AttrRemark, edoc2MetaAttr.AttrAccess);
		}

		/// <summary>
		/// Looks up a list of dependent values in MetaDatabase.xml under the application's base
		/// directory. It finds the root child whose TableName equals tableName, searches that
		/// child's Data tree for an entry whose text equals value, and returns that entry's
		/// ChildData texts under "items". Missing form fields, a missing file, or any exception
		/// while loading or searching all give an empty list.
		/// </summary>
		protected void GetMetaDatabase(Dictionary<string, object> result)
		{
			List<string> value = new List<string>();
			string formValue = PageHelper.GetFormValue("tableName", string.Empty);
			string formValue2 = PageHelper.GetFormValue("value", string.Empty);
			if (string.IsNullOrEmpty(formValue) || string.IsNullOrEmpty(formValue2))
			{
				result["items"] = value;
				return;
			}
			XmlDocument xmlDocument = new XmlDocument();
			try
			{
				xmlDocument.Load(Path.Combine(AppContext.BaseDirectory, "MetaDatabase.xml"));
				// LastChild is taken as the root element, which also skips an XML declaration if
				// there is one at the front.
				XmlNode lastChild = xmlDocument.LastChild;
				if (!lastChild.HasChildNodes)
				{
					result["items"] = value;
				}
				else
				{
					for (int i = 0; i < lastChild.ChildNodes.Count; i++)
					{
						XmlNode xmlNode = lastChild.ChildNodes[i];
						// Only the first table with a matching name is searched. The break stops
						// the loop there even when that table held no match.
						if (xmlNode != null && !(xmlNode.SelectSingleNode("TableName").InnerText != formValue))
						{
							XmlNode node = xmlNode.SelectSingleNode("Data");
							List<string> list;
							this.GetChildNodeData(node, formValue2, out list);
							value = list;
							break;
						}
					}
				}
			}
			catch
			{
			}
			result["items"] = value;
		}

		/// <summary>
		/// Depth-first search through nested ChildData levels. At each item it compares the item's
		/// text with value. On a match it returns the texts of that item's direct ChildData
		/// children; otherwise it descends into the item's ChildData and stops as soon as the
		/// recursion finds something. For example, searching "B" in A{B{x,y}} returns [x, y]. Each
		/// item is expected to have text and ChildData children; if one is missing, an exception
		/// reaches GetMetaDatabase's catch.
		/// </summary>
		private void GetChildNodeData(XmlNode node, string value, out List<string> itemList)
		{
			itemList = new List<string>();
			if (!node.HasChildNodes)
			{
				return;
			}
			for (int i = 0; i < node.ChildNodes.Count; i++)
			{
				XmlNode xmlNode = node.ChildNodes[i];
				string innerText = xmlNode.SelectSingleNode("text").InnerText;
				XmlNode xmlNode2 = xmlNode.SelectSingleNode("ChildData");
				if (innerText == value)
				{
					for (int j = 0; j < xmlNode2.ChildNodes.Count; j++)
					{
						itemList.Add(xmlNode2.ChildNodes[j].SelectSingleNode("text").InnerText);
					}
					return;
				}
				// The out argument replaces itemList with the recursion's new list. A descent that
				// finds nothing therefore leaves an empty list, and the loop moves on to the next
				// sibling.
				this.GetChildNodeData(xmlNode2, value, out itemList);
				if (itemList.Count > 0)
				{
					return;
				}
			}
		}

		/// <summary>
		/// Rewrites every field of an attribute from the form, including its config XML, mandatory
		/// flag and access value. The posted sort order is echoed back under "attrSortOrder".
		/// </summary>
		protected void UpdateAttrConfig(Dictionary<string, object> result)
		{
			string token = WebsiteUtility.CurrentUserToken;
			string formValue = base.Context.Request.Form["attrName"];
			string formValue2 = base.Context.Request.Form["attrType"];
			int num = Convert.ToInt32(base.Context.Request.Form["attrSortOrder"]);
			int num2 = Convert.ToInt32(base.Context.Request.Form["parentAttr"]);
			// A posted parent of 0 is stored as -1, the top-level value ChangeAttrIndent also
			// uses.
			num2 = ((num2 == 0) ? -1 : num2);
			string formValue3 = base.Context.Request.Form["attrCode"];
			bool flag = Convert.ToBoolean(base.Context.Request.Form["attrMandatory"]);
			string formValue4 = base.Context.Request.Form["attrDefaultValue"];
			string formValue5 = base.Context.Request.Form["attrConfig"];
			string formValue6 = base.Context.Request.Form["attrRemark"];
			string formValue7 = base.Context.Request.Form["typeId"];
			int num3 = Convert.ToInt32(base.Context.Request.Form["attrAccess"]);
			int attrId = Convert.ToInt32(base.Context.Request.Form["attrId"]);
			int num4 = WebsiteUtility.Instance.MetaDataManagement.ChangeMetaAttr(token, attrId, formValue7, formValue, formValue2, formValue3, num2, num, flag, formValue4, formValue5, formValue6, num3);
			result["attrSortOrder"] = num;
			result["result"] = num4;
		}

		/// <summary>
		/// Creates an attribute at the end of its type's sort order. The type's current attributes
		/// are read first to find that order; a failed read returns its status and creates nothing.
		/// </summary>
		protected void CreateAttrConfig(Dictionary<string, object> result)
		{
			string token = WebsiteUtility.CurrentUserToken;
			string formValue = base.Context.Request.Form["attrName"];
			string formValue2 = base.Context.Request.Form["attrType"];
			bool mandatory = Convert.ToBoolean(base.Context.Request.Form["attrMandatory"]);
			string formValue3 = base.Context.Request.Form["attrDefaultValue"];
			string formValue4 = base.Context.Request.Form["attrConfig"];
			string formValue5 = base.Context.Request.Form["attrRemark"];
			string formValue6 = base.Context.Request.Form["typeId"];
			int num = Convert.ToInt32(base.Context.Request.Form["attrAccess"]);
			int num2 = Convert.ToInt32(base.Context.Request.Form["parentAttr"]);
			num2 = ((num2 == 0) ? -1 : num2);
			string formValue7 = base.Context.Request.Form["attrCode"];
			List<IEDoc2MetaAttr> list;
			int metaAttrByTypeId = WebsiteUtility.Instance.MetaDataManagement.GetMetaAttrByTypeId(token, formValue6, out list);
			if (metaAttrByTypeId != 0)
			{
				result["result"] = metaAttrByTypeId;
				return;
			}
			// The next sort order is the highest existing order plus 1, or 0 for a type without
			// attributes. For example, orders 0, 3 and 1 give 3 + 1 = 4. Gaps in the sequence are
			// kept, not filled.
			int num3 = (list.Count > 0) ? (from c in list
			orderby c.AttrSortOrder descending
			select c).First<IEDoc2MetaAttr>().AttrSortOrder + 1 : 0;
			int num4;
			metaAttrByTypeId = WebsiteUtility.Instance.MetaDataManagement.CreateMetaAttr(token, formValue6, formValue, formValue2, formValue7, num2, num3, mandatory, formValue3, formValue4, formValue5, num, out num4);
			if (metaAttrByTypeId == 0)
			{
				result["attrId"] = num4;
				result["attrSortOrder"] = num3;
			}
			result["result"] = metaAttrByTypeId;
		}

		/// <summary>
		/// Parses a nested XML string into a list of dictionaries. Each child of the document's
		/// second top-level node becomes one dictionary. Each of that child's children supplies one
		/// entry: the key is its first child's text and the value is its second child's text. Any
		/// parse error or unexpected shape gives an empty list instead of an exception.
		/// </summary>
		private List<Dictionary<string, object>> ResolveMultiXmlString(string strXml)
		{
			List<Dictionary<string, object>> result;
			try
			{
				List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
				XmlDocument xmlDocument = new XmlDocument();
				xmlDocument.LoadXml(strXml);
				// Index 1 expects one node, such as an XML declaration, before the root element.
				XmlNode xmlNode = xmlDocument.ChildNodes[1];
				for (int i = 0; i < xmlNode.ChildNodes.Count; i++)
				{
					XmlNode xmlNode2 = xmlNode.ChildNodes[i];
					Dictionary<string, object> dictionary = new Dictionary<string, object>();
					for (int j = 0; j < xmlNode2.ChildNodes.Count; j++)
					{
						dictionary[xmlNode2.ChildNodes[j].ChildNodes[0].InnerText] = xmlNode2.ChildNodes[j].ChildNodes[1].InnerText;
					}
					list.Add(dictionary);
				}
				result = list;
			}
			catch
			{
				result = new List<Dictionary<string, object>>();
			}
			return result;
		}

		/// <summary>
		/// Returns the service status under "result" and whether the attribute is referenced under
		/// "isReference".
		/// </summary>
		private void IsReferenceMetaAttr(Dictionary<string, object> result)
		{
			bool flag;
			int attrId = Convert.ToInt32(base.Context.Request.Form["attrId"]);
			int num = WebsiteUtility.Instance.MetaDataManagement.IsReferenceMetaAttr(WebsiteUtility.CurrentUserToken, attrId, out flag);
			result["result"] = num;
			result["isReference"] = flag;
		}

		/// <summary>
		/// Returns one attribute with its config, owning type and position fields. Precondition:
		/// both the config and the owning type must exist, since their fields are read without null
		/// tests.
		/// </summary>
		protected void GetAttrInfoByAttrId(Dictionary<string, object> result)
		{
			string token = WebsiteUtility.CurrentUserToken;
			int attrId = Convert.ToInt32(base.Context.Request.Form["attrId"]);
			IEDoc2MetaAttr edoc2MetaAttr;
			int metaAttrById = WebsiteUtility.Instance.MetaDataManagement.GetMetaAttrById(token, attrId, out edoc2MetaAttr);
			if (metaAttrById == 0 && edoc2MetaAttr != null)
			{
				IEDoc2MetaAttrConfig edoc2MetaAttrConfig;
				WebsiteUtility.Instance.EDoc2MetaAttrManagement.GetEDoc2MetaAttrConfig(edoc2MetaAttr.AttrId, out edoc2MetaAttrConfig);
				// The "typeId" key carries the config's default value. For attributes whose
				// default value holds another meta type id, such as the composite ones
				// LoadAllAttrConfigByType expands, that is the nested type. The attribute's own
				// type goes under "metaTypeId".
				result["typeId"] = edoc2MetaAttrConfig.AttrDefaultValue;
				result["metaAttr"] = this.GetMetaAttrDictAndConfig(edoc2MetaAttr);
				result["metaTypeId"] = edoc2MetaAttr.TypeId;
				IEDoc2MetaType edoc2MetaType;
				WebsiteUtility.Instance.MetaDataManagement.GetMetaTypeById(token, edoc2MetaAttr.TypeId, out edoc2MetaType);
				result["metaTypeName"] = edoc2MetaType.TypeName;
				result["sortOrder"] = edoc2MetaAttr.AttrSortOrder;
				result["attrCode"] = edoc2MetaAttr.AttrCode;
				result["parentAttr"] = edoc2MetaAttr.ParentAttr;
			}
			result["result"] = metaAttrById;
		}

		/// <summary>
		/// Collects the attribute configs of a meta type and every base type above it. The
		/// requested type contributes all of its attributes; base types skip attributes whose
		/// AttrAccess is 1. For example, type C with base B, whose own base is "0", yields all of
		/// C's attributes, then B's except those with access 1.
		/// </summary>
		protected void LoadAllAttrConfigByType(Dictionary<string, object> result)
		{
			string text = base.Context.Request.Form["metaTypeId"];
			if (string.IsNullOrEmpty(text))
			{
				result["result"] = 7;
				return;
			}
			List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
			// "-1" counts as no type and returns an empty list with status 0.
			if (text == "-1")
			{
				result["result"] = 0;
				result["metaAttrs"] = list;
				return;
			}
			bool isInherit = false;
			// The walk ends at a base id of "0", the value used as the end of the chain.
			while (text != "0")
			{
				IEDoc2MetaType edoc2MetaType;
				WebsiteUtility.Instance.MetaDataManagement.GetMetaTypeById(WebsiteUtility.CurrentUserToken, text, out edoc2MetaType);
				// A missing type ends the walk with whatever has been collected so far and still
				// reports status 0.
				if (edoc2MetaType == null)
				{
					result["result"] = 0;
					result["metaAttrs"] = list;
					return;
				}
				List<IEDoc2MetaAttr> list2;
				WebsiteUtility.Instance.MetaDataManagement.GetMetaAttrByTypeId(WebsiteUtility.CurrentUserToken, text, out list2);
				foreach (IEDoc2MetaAttr iEDoc2MetaAttr in list2)
				{
					// At the first level isInherit is false, so every attribute passes. At base
					// levels, attributes with AttrAccess 1 are dropped. For example, a base type
					// with attributes of access 0 and 1 contributes only the first.
					if (!isInherit || iEDoc2MetaAttr.AttrAccess != 1)
					{
						// Attributes with this type identifier are composite. Their config's
						// default value is read as another meta type id, and GetMetaAttrsDict
						// expands that type's attributes, with its own base chain, into
						// "complexType". Precondition: such attributes have a config, because its
						// default value is read before the null test below.
						if (iEDoc2MetaAttr.AttrType == "C0613A11-E963-4543-8F6B-F48B4454DA80")
						{
							IEDoc2MetaAttrConfig edoc2MetaAttrConfig;
							WebsiteUtility.Instance.EDoc2MetaAttrManagement.GetEDoc2MetaAttrConfig(iEDoc2MetaAttr.AttrId, out edoc2MetaAttrConfig);
							string attrDefaultValue = edoc2MetaAttrConfig.AttrDefaultValue;
							Dictionary<string, object> metaAttrDict = MetaDataManager.GetMetaAttrDict(iEDoc2MetaAttr);
							Dictionary<string, object> metaAttrConfigDict = MetaDataManager.GetMetaAttrConfigDict(iEDoc2MetaAttr);
							if (edoc2MetaAttrConfig != null)
							{
								metaAttrConfigDict["attrDefaultValue"] = ((edoc2MetaAttrConfig.AttrDefaultValue == null) ? "" : edoc2MetaAttrConfig.AttrDefaultValue);
								metaAttrConfigDict["attrMandatory"] = (edoc2MetaAttrConfig.AttrMandatory ? edoc2MetaAttrConfig.AttrMandatory : false);
								// Only this composite path adds "attrPremData" to the config
								// dictionary; other attributes get their config from
								// GetMetaAttrDictAndConfig.
								metaAttrConfigDict["attrPremData"] = iEDoc2MetaAttr.PermData;
							}
							metaAttrDict["attrConfig"] = metaAttrConfigDict;
							metaAttrDict["complexType"] = this.GetMetaAttrsDict(attrDefaultValue);
							list.Add(metaAttrDict);
						}
						else
						{
							list.Add(this.GetMetaAttrDictAndConfig(iEDoc2MetaAttr));
						}
					}
				}
				// Moves on to the base type. Any base other than "0" marks the following levels as
				// inherited, so their access-1 attributes are dropped.
				text = edoc2MetaType.TypeBaseId;
				if (text != "0")
				{
					isInherit = true;
				}
			}
			result["metaAttrs"] = list;
			result["result"] = 0;
		}

		/// <summary>
		/// Same chain walk and composite expansion as LoadAllAttrConfigByType, but it returns the
		/// list; it is used to fill "complexType". Precondition: every id in the chain must resolve
		/// to a type, since TypeBaseId is read without a null test.
		/// </summary>
		protected List<Dictionary<string, object>> GetMetaAttrsDict(string nMetaTypeId)
		{
			List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
			bool isInherit = false;
			while (nMetaTypeId != "0")
			{
				IEDoc2MetaType edoc2MetaType;
				WebsiteUtility.Instance.MetaDataManagement.GetMetaTypeById(WebsiteUtility.CurrentUserToken, nMetaTypeId, out edoc2MetaType);
				List<IEDoc2MetaAttr> list2;
				WebsiteUtility.Instance.MetaDataManagement.GetMetaAttrByTypeId(WebsiteUtility.CurrentUserToken, nMetaTypeId, out list2);
				foreach (IEDoc2MetaAttr iEDoc2MetaAttr in list2)
				{
					if (!isInherit || iEDoc2MetaAttr.AttrAccess != 1)
					{
						if (iEDoc2MetaAttr.AttrType == "C0613A11-E963-4543-8F6B-F48B4454DA80")
						{
							IEDoc2MetaAttrConfig edoc2MetaAttrConfig;
							WebsiteUtility.Instance.EDoc2MetaAttrManagement.GetEDoc2MetaAttrConfig(iEDoc2MetaAttr.AttrId, out edoc2MetaAttrConfig);
							string attrDefaultValue = edoc2MetaAttrConfig.AttrDefaultValue;
							Dictionary<string, object> dictionary = new Dictionary<string, object>();
							dictionary = MetaDataManager.GetMetaAttrDict(iEDoc2MetaAttr);
							Dictionary<string, object> metaAttrConfigDict = MetaDataManager.GetMetaAttrConfigDict(iEDoc2MetaAttr);
							if (edoc2MetaAttrConfig != null)
							{
								metaAttrConfigDict["attrDefaultValue"] = ((edoc2MetaAttrConfig.AttrDefaultValue == null) ? "" : edoc2MetaAttrConfig.AttrDefaultValue);
								metaAttrConfigDict["attrMandatory"] = (edoc2MetaAttrConfig.AttrMandatory ? edoc2MetaAttrConfig.AttrMandatory : false);
							}
							dictionary["attrConfig"] = metaAttrConfigDict;
							dictionary["complexType"] = this.GetMetaAttrsDict(attrDefaultValue);
							list.Add(dictionary);
						}
						else
						{
							list.Add(this.GetMetaAttrDictAndConfig(iEDoc2MetaAttr));
						}
					}
				}
				// A base id other than "0" makes all later levels inherited, as in
				// LoadAllAttrConfigByType.
				nMetaTypeId = edoc2MetaType.TypeBaseId;
				if (nMetaTypeId != "0")
				{
					isInherit = true;
				}
			}
			return list;
		}

		/// <summary>
		/// Returns one attribute's config dictionary, with the parsed config XML entries merged
		/// over it, and echoes the posted attrType unchanged. A failed attribute lookup returns an
		/// empty "attrConfig" together with that status.
		/// </summary>
		protected void LoadAttrConfig(Dictionary<string, object> result)
		{
			string token = WebsiteUtility.CurrentUserToken;
			int attrId = Convert.ToInt32(base.Context.Request.Form["attrId"]);
			string formValue = base.Context.Request.Form["attrType"];
			IEDoc2MetaAttr edoc2MetaAttr;
			int metaAttrById = WebsiteUtility.Instance.MetaDataManagement.GetMetaAttrById(token, attrId, out edoc2MetaAttr);
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			if (metaAttrById == 0)
			{
				dictionary = MetaDataManager.GetMetaAttrConfigDict(edoc2MetaAttr);
				IEDoc2MetaAttrConfig edoc2MetaAttrConfig;
				WebsiteUtility.Instance.EDoc2MetaAttrManagement.GetEDoc2MetaAttrConfig(edoc2MetaAttr.AttrId, out edoc2MetaAttrConfig);
				if (edoc2MetaAttrConfig != null)
				{
					dictionary["attrDefaultValue"] = ((edoc2MetaAttrConfig.AttrDefaultValue == null) ? "" : edoc2MetaAttrConfig.AttrDefaultValue);
					dictionary["attrMandatory"] = (edoc2MetaAttrConfig.AttrMandatory ? edoc2MetaAttrConfig.AttrMandatory : false);
					Dictionary<string, object> dictionary2;
					// If the config XML cannot be parsed, the status becomes 1. The dictionary
					// still keeps the base fields, default value and mandatory flag gathered
					// before.
					metaAttrById = this.ResolveXmlString(edoc2MetaAttrConfig.AttrConfig, edoc2MetaAttr.AttrType, out dictionary2);
					if (metaAttrById == 0)
					{
						foreach (string key in dictionary2.Keys)
						{
							dictionary[key] = dictionary2[key];
						}
					}
				}
			}
			result["attrConfig"] = dictionary;
			result["result"] = metaAttrById;
			result["attrType"] = formValue;
		}

		/// <summary>
		/// Walks the type chain like LoadAllAttrConfigByType but does not expand composite
		/// attributes. Each entry is built by GetMetaAttrDictAndConfig. "-1" or a missing type ends
		/// with status 0 and the list collected so far.
		/// </summary>
		protected void LoadAllAttrListOfTypeAndConfig(Dictionary<string, object> result)
		{
			string text = base.Context.Request.Form["metaTypeId"];
			if (string.IsNullOrEmpty(text))
			{
				result["result"] = 7;
				return;
			}
			List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
			if (text == "-1")
			{
				result["result"] = 0;
				result["metaAttrs"] = list;
				return;
			}
			bool isInherit = false;
			while (text != "0")
			{
				IEDoc2MetaType edoc2MetaType;
				WebsiteUtility.Instance.MetaDataManagement.GetMetaTypeById(WebsiteUtility.CurrentUserToken, text, out edoc2MetaType);
				if (edoc2MetaType == null)
				{
					result["result"] = 0;
					result["metaAttrs"] = list;
					return;
				}
				List<IEDoc2MetaAttr> edoc2MetaAttrList;
				WebsiteUtility.Instance.MetaDataManagement.GetMetaAttrByTypeId(WebsiteUtility.CurrentUserToken, text, out edoc2MetaAttrList);
				// Attributes with access 1 are filtered out at every level here, the requested
				// type included.
				IEnumerable<IEDoc2MetaAttr> source = from c in edoc2MetaAttrList
				where c.AttrAccess != 1
				select c;
				list.AddRange((from eachMetaAttr in source
				where !isInherit || eachMetaAttr.AttrAccess != 1
				select eachMetaAttr).Select(new Func<IEDoc2MetaAttr, Dictionary<string, object>>(this.GetMetaAttrDictAndConfig)));
				text = edoc2MetaType.TypeBaseId;
				if (text != "0")
				{
					isInherit = true;
				}
			}
			result["metaAttrs"] = list;
			result["result"] = 0;
		}

		/// <summary>
		/// Lists the direct children of metaAttrId within one meta type, leaving out attributes
		/// with access 1; base types are not searched. A non-integer attribute id or a missing type
		/// id gives status 7. A parent of -1, or a type that cannot be found, gives an empty list
		/// with status 0.
		/// </summary>
		protected void GetChildAttrs(Dictionary<string, object> result)
		{
			int parentAttr;
			string formValue = base.Context.Request.Form["metaAttrId"];
			string formValue2 = base.Context.Request.Form["metaTypeId"];
			if (!int.TryParse(formValue, out parentAttr))
			{
				result["result"] = 7;
				return;
			}
			if (string.IsNullOrEmpty(formValue2))
			{
				result["result"] = 7;
				return;
			}
			List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
			if (parentAttr == -1)
			{
				result["result"] = 0;
				result["metaAttrs"] = list;
				return;
			}
			IEDoc2MetaType edoc2MetaType;
			WebsiteUtility.Instance.MetaDataManagement.GetMetaTypeById(WebsiteUtility.CurrentUserToken, formValue2, out edoc2MetaType);
			if (edoc2MetaType == null)
			{
				result["result"] = 0;
				result["metaAttrs"] = list;
				return;
			}
			List<IEDoc2MetaAttr> edoc2MetaAttrList;
			WebsiteUtility.Instance.MetaDataManagement.GetMetaAttrByTypeId(WebsiteUtility.CurrentUserToken, formValue2, out edoc2MetaAttrList);
			IEnumerable<IEDoc2MetaAttr> source = from c in edoc2MetaAttrList
			where c.AttrAccess != 1
			select c;
			// Only attributes whose ParentAttr equals the requested id are kept, so grandchildren
			// need a further call with a child's id.
			list.AddRange((from eachMetaAttr in source
			where eachMetaAttr.ParentAttr == parentAttr
			select eachMetaAttr).Select(new Func<IEDoc2MetaAttr, Dictionary<string, object>>(this.GetMetaAttrDictAndConfig)));
			result["metaAttrs"] = list;
			result["result"] = 0;
		}

		/// <summary>
		/// Builds the summary dictionary from the given attribute and nests a config dictionary
		/// under "attrConfig". For example, a config item labelled regExp with text ^\d+$ ends up
		/// as attrConfig["regExp"]. If the reread by id fails, "attrConfig" is an empty dictionary.
		/// </summary>
		protected Dictionary<string, object> GetMetaAttrDictAndConfig(IEDoc2MetaAttr metaAttr)
		{
			Dictionary<string, object> metaAttrDict = MetaDataManager.GetMetaAttrDict(metaAttr);
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			string token = WebsiteUtility.CurrentUserToken;
			IEDoc2MetaAttr edoc2MetaAttr;
			if (WebsiteUtility.Instance.MetaDataManagement.GetMetaAttrById(token, metaAttr.AttrId, out edoc2MetaAttr) == 0)
			{
				// The attribute is read again by id, so the config fields come from the stored
				// record even when metaAttr came from a list.
				dictionary = MetaDataManager.GetMetaAttrConfigDict(edoc2MetaAttr);
				IEDoc2MetaAttrConfig edoc2MetaAttrConfig;
				WebsiteUtility.Instance.EDoc2MetaAttrManagement.GetEDoc2MetaAttrConfig(edoc2MetaAttr.AttrId, out edoc2MetaAttrConfig);
				if (edoc2MetaAttrConfig != null)
				{
					dictionary["attrDefaultValue"] = ((edoc2MetaAttrConfig.AttrDefaultValue == null) ? "" : edoc2MetaAttrConfig.AttrDefaultValue);
					dictionary["attrMandatory"] = (edoc2MetaAttrConfig.AttrMandatory ? edoc2MetaAttrConfig.AttrMandatory : false);
					Dictionary<string, object> dictionary2;
					if (this.ResolveXmlString(edoc2MetaAttrConfig.AttrConfig, metaAttr.AttrType, out dictionary2) == 0)
					{
						// Keys from the parsed XML are added last and overwrite any same-named key
						// set above.
						foreach (string key in dictionary2.Keys)
						{
							dictionary[key] = dictionary2[key];
						}
					}
				}
			}
			metaAttrDict["attrConfig"] = dictionary;
			return metaAttrDict;
		}

		/// <summary>
		/// Turns an attribute's config XML, in the metaAttrConfig shape ChangeMetaRemark writes,
		/// into a dictionary. Each item's label becomes a key and its text the value. Index 1 skips
		/// the XML declaration that ChangeMetaRemark writes first. Returns 0 on success.
		/// </summary>
		private int ResolveXmlString(string strXml, string attrType, out Dictionary<string, object> dic)
		{
			int result;
			try
			{
				dic = new Dictionary<string, object>();
				XmlDocument xmlDocument = new XmlDocument();
				xmlDocument.LoadXml(strXml);
				XmlNode xmlNode = xmlDocument.ChildNodes[1];
				for (int i = 0; i < xmlNode.ChildNodes.Count; i++)
				{
					// A genCodeXml item holds XML of its own, which is parsed into a list of
					// dictionaries instead of being kept as text.
					if (xmlNode.ChildNodes[i].ChildNodes[0].InnerText == "genCodeXml")
					{
						dic[xmlNode.ChildNodes[i].ChildNodes[0].InnerText] = this.ResolveMultiXmlString(xmlNode.ChildNodes[i].ChildNodes[1].InnerText);
					}
					else
					{
						dic[xmlNode.ChildNodes[i].ChildNodes[0].InnerText] = xmlNode.ChildNodes[i].ChildNodes[1].InnerText;
					}
				}
				// Applies to the identifier ChangeMetaRemark assigns to the "option" control. When
				// inputMode is "2", the stored connection string and SQL text are run and the
				// resulting value is added as "optValue"; a missing key passes an empty string.
				if (attrType == "C0613A11-E963-4543-8F6B-F48B4454DA85" && dic.ContainsKey("inputMode") && dic["inputMode"].ToString() == "2")
				{
					string msg = string.Empty;
					string textFirstOnly = string.Empty;
					if (dic.ContainsKey("dbConStr"))
					{
						msg = dic["dbConStr"].ToString();
					}
					if (dic.ContainsKey("dbSqlStr"))
					{
						textFirstOnly = dic["dbSqlStr"].ToString();
					}
					string value;
					string msg2;
					MetaOption.GetOptionValue(msg, textFirstOnly, 0, out value, out msg2);
					dic["optValue"] = value;
				}
				result = 0;
			}
			catch
			{
				// Any exception gives a null dictionary and status 1. Every caller merges entries
				// only when the status is 0.
				dic = null;
				result = 1;
			}
			return result;
		}

		/// <summary>
		/// Lists a type's permission entries as view/modify flags. Missing or "-1" ids, and a null
		/// list from the service, give an empty list with status 0.
		/// </summary>
		protected void LoadAllPermByType(Dictionary<string, object> result)
		{
			string formValue = base.Context.Request.Form["metaTypeId"];
			List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
			if (string.IsNullOrEmpty(formValue) || formValue == "-1")
			{
				result["result"] = 0;
				result["metaTypePerms"] = list;
				return;
			}
			List<IEDoc2MetaTypePerm> list2;
			WebsiteUtility.Instance.MetaDataManagement.GetMetaTypeAllPerms(WebsiteUtility.CurrentUserToken, formValue, out list2);
			if (list2 != null)
			{
				// The filter drops only entries with MemberType 1 and MemberId 2. For example,
				// entries (1, 2), (1, 7) and (2, 2) keep the last two.
				list = new List<Dictionary<string, object>>((from x in list2
				where x.MemberType != 1 || (x.MemberId != 2 && x.MemberType == 1)
				select x).Select(new Func<IEDoc2MetaTypePerm, Dictionary<string, object>>(MetaDataManager.GetMetaTypePermDict)));
			}
			result["metaTypePerms"] = list;
			result["result"] = 0;
		}

		/// <summary>
		/// With no type id, "-1", or an unknown type, both permission values default to 1. That is
		/// the type value for which GetMetaRemark returns an empty layout.
		/// </summary>
		protected void GetUserMetaTypePerm(Dictionary<string, object> result)
		{
			string formValue = base.Context.Request.Form["metaTypeId"];
			if (string.IsNullOrEmpty(formValue) || formValue == "-1")
			{
				result["result"] = 0;
				result["attrPermData"] = 1;
				result["permData"] = 1;
				return;
			}
			IEDoc2MetaType edoc2MetaType;
			WebsiteUtility.Instance.MetaDataManagement.GetMetaTypeById(WebsiteUtility.CurrentUserToken, formValue, out edoc2MetaType);
			if (edoc2MetaType == null)
			{
				result["result"] = 0;
				result["attrPermData"] = 1;
				result["permData"] = 1;
				return;
			}
			int num;
			// Two separate calls read the user's permission on the type itself and on its
			// attributes.
			WebsiteUtility.Instance.MetaDataManagement.GetCurrentUserMetaTypePerm(WebsiteUtility.CurrentUserToken, formValue, out num);
			result["permData"] = num;
			int num2;
			WebsiteUtility.Instance.MetaDataManagement.GetCurrentUserMetaTypeAttrPerm(WebsiteUtility.CurrentUserToken, formValue, out num2);
			result["attrPermData"] = num2;
			result["result"] = 0;
		}

		/// <summary>
		/// Parses newline-separated lines, each with six comma-separated fields: permission id,
		/// member type, member id, an operation number, and two booleans. Entries are sorted into
		/// three lists by operation number and saved in one call.
		/// </summary>
		protected void SetMetaTypePerm(Dictionary<string, object> result)
		{
			string formValue = base.Context.Request.Form["metaTypeId"];
			string formValue2 = base.Context.Request.Form["permission"];
			if (string.IsNullOrEmpty(formValue) || formValue == "-1" || string.IsNullOrEmpty(formValue2))
			{
				result["result"] = 0;
				return;
			}
			// The loop stops one short of the split array, so the text after the last newline is
			// never read. Every line must therefore end with a newline. Blank lines are skipped.
			string[] array = formValue2.Split('\n', StringSplitOptions.None);
			List<IEDoc2MetaTypePerm> list = new List<IEDoc2MetaTypePerm>();
			List<IEDoc2MetaTypePerm> list2 = new List<IEDoc2MetaTypePerm>();
			List<IEDoc2MetaTypePerm> list3 = new List<IEDoc2MetaTypePerm>();
			for (int i = 0; i < array.Length - 1; i++)
			{
				if (!string.IsNullOrWhiteSpace(array[i]))
				{
					string[] array2 = array[i].Split(',', StringSplitOptions.None);
					// A malformed line ends the handler at once, saving nothing and writing no
					// result key, even if earlier lines parsed. A line needs all six fields; fewer
					// makes the indexing throw.
					if (string.IsNullOrWhiteSpace(array2[0]))
					{
						return;
					}
					string permId = array2[0];
					int memberType;
					if (!int.TryParse(array2[1], out memberType))
					{
						return;
					}
					int memberId;
					if (!int.TryParse(array2[2], out memberId))
					{
						return;
					}
					int num;
					if (!int.TryParse(array2[3], out num))
					{
						return;
					}
					bool flag;
					if (!bool.TryParse(array2[4], out flag))
					{
						return;
					}
					bool flag2;
					if (!bool.TryParse(array2[5], out flag2))
					{
						return;
					}
					EDoc2MetaTypePerm edoc2MetaTypePerm = new EDoc2MetaTypePerm
					{
						PermId = permId,
						MemberId = memberId,
						MemberType = memberType,
						TypeId = formValue
					};
					// The two booleans become PermData 4 when the second is true, else 2 when the
					// first is true, else 1; this is the reverse of GetMetaTypePermDict. For
					// example, "p1,2,10,1,true,false" gives PermData 2 in the operation-1 list.
					if (flag2)
					{
						edoc2MetaTypePerm.PermData = 4;
					}
					else if (flag)
					{
						edoc2MetaTypePerm.PermData = 2;
					}
					else
					{
						edoc2MetaTypePerm.PermData = 1;
					}
					// Operation numbers other than 1, 2 and 3 parse without error, but the entry
					// is dropped.
					int num2 = num;
					if (num2 != 1)
					{
						if (num2 != 2)
						{
							if (num2 == 3)
							{
								list3.Add(edoc2MetaTypePerm);
							}
						}
						else
						{
							list2.Add(edoc2MetaTypePerm);
						}
					}
					else
					{
						list.Add(edoc2MetaTypePerm);
					}
				}
			}
			// The lists are passed in operation order 1, 3, 2.
			int metaTypePerms = WebsiteUtility.Instance.MetaDataManagement.SetMetaTypePerms(WebsiteUtility.CurrentUserToken, formValue, list, list3, list2);
			result["result"] = metaTypePerms;
		}

		/// <summary>
		/// Same filter and view/modify mapping as LoadAllPermByType, plus isExtend. No id check is
		/// made before the service call, and the status is always 0.
		/// </summary>
		protected void LoadAllPermByAttr(Dictionary<string, object> result)
		{
			string formValue = base.Context.Request.Form["metaAttrId"];
			List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
			List<IEDoc2MetaAttrPerm> list2;
			WebsiteUtility.Instance.MetaDataManagement.GetMetaAttrAllPerms(WebsiteUtility.CurrentUserToken, formValue, out list2);
			if (list2 != null)
			{
				list = new List<Dictionary<string, object>>((from x in list2
				where x.MemberType != 1 || (x.MemberId != 2 && x.MemberType == 1)
				select x).Select(new Func<IEDoc2MetaAttrPerm, Dictionary<string, object>>(MetaDataManager.GetMetaAttrPermDict)));
			}
			result["metaAttrPerms"] = list;
			result["result"] = 0;
		}

		/// <summary>
		/// A non-integer, "-1" or unknown attribute id defaults permData to 1.
		/// </summary>
		protected void GetUserMetaAttrPerm(Dictionary<string, object> result)
		{
			int attrId;
			if (!int.TryParse(base.Context.Request.Form["metaAttrId"], out attrId) || attrId == -1)
			{
				result["result"] = 0;
				result["permData"] = 1;
				return;
			}
			IEDoc2MetaAttr edoc2MetaAttr;
			WebsiteUtility.Instance.MetaDataManagement.GetMetaAttrById(WebsiteUtility.CurrentUserToken, attrId, out edoc2MetaAttr);
			if (edoc2MetaAttr == null)
			{
				result["result"] = 0;
				result["permData"] = 1;
				return;
			}
			int num;
			WebsiteUtility.Instance.MetaDataManagement.GetCurrentUserMetaAttrPerm(WebsiteUtility.CurrentUserToken, attrId, out num);
			result["permData"] = num;
			result["result"] = 0;
		}

		/// <summary>
		/// Same line format, PermData rule and operation lists as SetMetaTypePerm, and a malformed
		/// line likewise ends the handler without saving.
		/// </summary>
		protected void SetMetaAttrPerm(Dictionary<string, object> result)
		{
			string metaAttrId = base.Context.Request.Form["metaAttrId"];
			string text = base.Context.Request.Form["permission"];
			// Precondition: permission must be posted, since it is split without a null test.
			string[] array = text.Split('\n', StringSplitOptions.None);
			List<IEDoc2MetaAttrPerm> list = new List<IEDoc2MetaAttrPerm>();
			List<IEDoc2MetaAttrPerm> list2 = new List<IEDoc2MetaAttrPerm>();
			List<IEDoc2MetaAttrPerm> list3 = new List<IEDoc2MetaAttrPerm>();
			for (int i = 0; i < array.Length - 1; i++)
			{
				if (!string.IsNullOrWhiteSpace(array[i]))
				{
					string[] array2 = array[i].Split(',', StringSplitOptions.None);
					if (string.IsNullOrWhiteSpace(array2[0]))
					{
						return;
					}
					string permId = array2[0];
					int memberType;
					if (!int.TryParse(array2[1], out memberType))
					{
						return;
					}
					int memberId;
					if (!int.TryParse(array2[2], out memberId))
					{
						return;
					}
					int num;
					if (!int.TryParse(array2[3], out num))
					{
						return;
					}
					bool flag;
					if (!bool.TryParse(array2[4], out flag))
					{
						return;
					}
					bool flag2;
					if (!bool.TryParse(array2[5], out flag2))
					{
						return;
					}
					IEDoc2MetaAttrPerm edoc2MetaAttrPerm = new IEDoc2MetaAttrPerm
					{
						PermId = permId,
						MemberId = memberId,
						MemberType = memberType,
						AttrId = metaAttrId
					};
					if (flag2)
					{
						edoc2MetaAttrPerm.PermData = 4;
					}
					else if (flag)
					{
						edoc2MetaAttrPerm.PermData = 2;
					}
					else
					{
						edoc2MetaAttrPerm.PermData = 1;
					}
					int num2 = num;
					if (num2 != 1)
					{
						if (num2 != 2)
						{
							if (num2 == 3)
							{
								list3.Add(edoc2MetaAttrPerm);
							}
						}
						else
						{
							list2.Add(edoc2MetaAttrPerm);
						}
					}
					else
					{
						list.Add(edoc2MetaAttrPerm);
					}
				}
			}
			// No attribute id is passed separately; each entry carries its own AttrId, copied from
			// the posted metaAttrId.
			int metaAttrPerms = WebsiteUtility.Instance.MetaDataManagement.SetMetaAttrPerms(WebsiteUtility.CurrentUserToken, list, list3, list2);
			result["result"] = metaAttrPerms;
		}

		/// <summary>
		/// Stores the keyword against the caller's identity id, which is resolved from the token.
		/// No result keys are written.
		/// </summary>
		protected void SaveSearchData(Dictionary<string, object> result)
		{
			string formValue = base.Context.Request.Form["keyWord"];
			int currentUserIdentityId = OrgServiceFactory.UserService.GetCurrentUserIdentityId(WebsiteUtility.CurrentUserToken);
			WebsiteUtility.Instance.MetaDataManagement.SaveSearchData(currentUserIdentityId, formValue);
		}

		/// <summary>
		/// Shape used for type lists. "baseId" carries TypeBaseId, the link the chain walks follow,
		/// and the two permission fields are passed as stored.
		/// </summary>
		private static Dictionary<string, object> GetMetaTypeDict(IEDoc2MetaType metaType)
		{
			return new Dictionary<string, object>
			{
				{
					"id",
					metaType.TypeId
				},
				{
					"name",
					metaType.TypeName
				},
				{
					"metaRange",
					metaType.MetaRange
				},
				{
					"typeCode",
					metaType.TypeCode
				},
				{
					"remark",
					metaType.TypeRemark
				},
				{
					"baseId",
					metaType.TypeBaseId
				},
				{
					"permData",
					metaType.PermData
				},
				{
					"attrPermData",
					metaType.AttrPermData
				}
			};
		}

		/// <summary>
		/// Summary shape of an attribute. Unlike GetMetaAttrConfigDict, it has no sort order.
		/// </summary>
		private static Dictionary<string, object> GetMetaAttrDict(IEDoc2MetaAttr metaAttr)
		{
			return new Dictionary<string, object>
			{
				{
					"id",
					metaAttr.AttrId
				},
				{
					"name",
					metaAttr.AttrName
				},
				{
					"remark",
					metaAttr.AttrRemark
				},
				{
					"parentAttr",
					metaAttr.ParentAttr
				},
				{
					"attrCode",
					metaAttr.AttrCode
				},
				{
					"attrType",
					metaAttr.AttrType
				},
				{
					"attrAccess",
					metaAttr.AttrAccess
				},
				{
					"permData",
					metaAttr.PermData
				}
			};
		}

		/// <summary>
		/// Base of every config dictionary. Callers add attrDefaultValue, attrMandatory and parsed
		/// XML keys on top. Keys carry an "attr" prefix, for example attrParentAttr and
		/// attrAttrCode.
		/// </summary>
		private static Dictionary<string, object> GetMetaAttrConfigDict(IEDoc2MetaAttr edoc2MetaAttr)
		{
			return new Dictionary<string, object>
			{
				{
					"attrId",
					edoc2MetaAttr.AttrId
				},
				{
					"attrName",
					edoc2MetaAttr.AttrName
				},
				{
					"attrRemark",
					edoc2MetaAttr.AttrRemark
				},
				{
					"attrSortOrder",
					edoc2MetaAttr.AttrSortOrder
				},
				{
					"attrParentAttr",
					edoc2MetaAttr.ParentAttr
				},
				{
					"attrAttrCode",
					edoc2MetaAttr.AttrCode
				},
				{
					"attrType",
					edoc2MetaAttr.AttrType
				},
				{
					"attrAccess",
					edoc2MetaAttr.AttrAccess
				},
				{
					"attrPermData",
					edoc2MetaAttr.PermData
				}
			};
		}

		/// <summary>
		/// Turns PermData into two flags: 2 gives view only, 4 gives view and modify, and any other
		/// value, 1 included, gives neither. For example, PermData 4 maps to view true and modify
		/// true.
		/// </summary>
		private static Dictionary<string, object> GetMetaTypePermDict(IEDoc2MetaTypePerm metaTypePerm)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			int num = metaTypePerm.PermData;
			if (num != 2)
			{
				if (num != 4)
				{
					dictionary["view"] = false;
					dictionary["modify"] = false;
				}
				else
				{
					dictionary["view"] = true;
					dictionary["modify"] = true;
				}
			}
			else
			{
				dictionary["view"] = true;
				dictionary["modify"] = false;
			}
			dictionary["id"] = metaTypePerm.PermId;
			dictionary["memberId"] = metaTypePerm.MemberId;
			dictionary["memberName"] = metaTypePerm.MemberName;
			dictionary["memberType"] = metaTypePerm.MemberType;
			return dictionary;
		}

		/// <summary>
		/// Same PermData mapping as GetMetaTypePermDict, plus isExtend, the flag ChangeAttrIndent
		/// uses to pick which entries to send again.
		/// </summary>
		private static Dictionary<string, object> GetMetaAttrPermDict(IEDoc2MetaAttrPerm metaAttrPerm)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			int permData = metaAttrPerm.PermData;
			if (permData != 2)
			{
				if (permData != 4)
				{
					dictionary["view"] = false;
					dictionary["modify"] = false;
				}
				else
				{
					dictionary["view"] = true;
					dictionary["modify"] = true;
				}
			}
			else
			{
				dictionary["view"] = true;
				dictionary["modify"] = false;
			}
			dictionary["id"] = metaAttrPerm.PermId;
			dictionary["isExtend"] = metaAttrPerm.IsExtend;
			dictionary["memberId"] = metaAttrPerm.MemberId;
			dictionary["memberName"] = metaAttrPerm.MemberName;
			dictionary["memberType"] = metaAttrPerm.MemberType;
			return dictionary;
		}

		/// <summary>
		/// Pages through the objects linked to a meta type. Defaults are page 0, page size 99999,
		/// sorting on obj_id ascending, and no object-type filter. Each row gets the object's id
		/// and display name plus the type's id and name. "totalCount" and "objType" are returned
		/// even when the query fails.
		/// </summary>
		public void GetMetaObjListByTypeId(Dictionary<string, object> result)
		{
			string text = PageHelper.GetFormValue("typeId", default(string));
			int num = Convert.ToInt32(PageHelper.GetFormValue("pageNum", 0));
			int num2 = Convert.ToInt32(PageHelper.GetFormValue("pageSize", 99999));
			string text2 = PageHelper.GetFormValue("sortField", "obj_id");
			string text3 = PageHelper.GetFormValue("objType", "");
			bool desc = Convert.ToBoolean(PageHelper.GetFormValue("sortDesc", false));
			List<IEDoc2MetaObjType> list;
			int totalCount;
			int num3 = WebsiteUtility.Instance.MetaDataManagement.GetMetaFolderListByTypeId(text, text3, num, num2, text2, desc, out totalCount, out list);
			List<Dictionary<string, object>> list2 = new List<Dictionary<string, object>>();
			IEDoc2FileVer edoc2fileVer = default(IEDoc2FileVer);
			if (num3 == 0)
			{
				foreach (IEDoc2MetaObjType iedoc2MetaObjType in list)
				{
					Dictionary<string, object> dictionary = new Dictionary<string, object>();
					dictionary["id"] = iedoc2MetaObjType.TypeId;
					// Rows with ObjType 3 are read as file versions: itemId is the file id and
					// itemName the version name. Every other row is read as a folder.
					// Precondition: each object and its meta type must still exist, since the
					// lookups' statuses are not checked.
					if (iedoc2MetaObjType.ObjType == 3)
					{
						WebsiteUtility.Instance.DocumentManagement.GetFileVerById(WebsiteUtility.CurrentUserToken, iedoc2MetaObjType.ObjId, out edoc2fileVer);
						dictionary["itemId"] = edoc2fileVer.File_Id;
						dictionary["itemName"] = edoc2fileVer.File_VerName;
					}
					else
					{
						IEDoc2Folder edoc2Folder;
						WebsiteUtility.Instance.DocumentManagement.GetFolderById(WebsiteUtility.CurrentUserToken, iedoc2MetaObjType.ObjId, out edoc2Folder);
						dictionary["itemId"] = edoc2Folder.FolderId;
						string value;
						// The folder's path of ids is turned into a path of names first;
						// Processingpath then replaces the root name.
						WebsiteUtility.Instance.EDoc2FolderManagement.GetFolderNamePath(edoc2Folder.FolderPath, out value);
						dictionary["itemName"] = this.Processingpath(value, edoc2Folder.FolderCreateOperator);
					}
					IEDoc2MetaType edoc2MetaType;
					WebsiteUtility.Instance.MetaDataManagement.GetMetaTypeById(WebsiteUtility.CurrentUserToken, iedoc2MetaObjType.TypeId, out edoc2MetaType);
					dictionary["typeId"] = edoc2MetaType.TypeId;
					dictionary["typeName"] = edoc2MetaType.TypeName;
					list2.Add(dictionary);
				}
				result["metaObjTypeList"] = list2;
			}
			result["result"] = num3;
			result["objType"] = text3;
			result["totalCount"] = totalCount;
		}

		/// <summary>
		/// Replaces the leading root name of a backslash path with a display name. PublicRoot
		/// becomes the company name; team, in any case, becomes a fixed label; other roots pass
		/// unchanged. string.Replace acts on every occurrence of the segment's text, not only the
		/// segment itself.
		/// </summary>
		private string Processingpath(string path, int userId)
		{
			string[] array = path.Split('\\', StringSplitOptions.None);
			if (array[0] == "PublicRoot")
			{
				path = path.Replace(array[0], WebsiteUtility.GetCompanyName());
			}
			else if (array[0] == "PersonalRoot")
			{
				// For example, "PersonalRoot\12\Docs" becomes "space name\creator name\Docs": the
				// personal space name replaces the root, and the folder creator's name replaces
				// the second segment when the creator can be found.
				path = path.Replace(array[0], WebsiteUtility.GetPersonalSpaceName());
				BasicInfo basicInfo = OrgServiceFactory.UserService.GetBasicInfo(userId);
				if (basicInfo != null)
				{
					path = path.Replace(array[1], basicInfo.Name);
				}
			}
			else if (array[0].ToLower() == "team")
			{
				path = path.Replace(array[0], "团队内容库");
			}
			return path;
		}

		/// <summary>
		/// Lists meta types as LoadMetaTypeList does, with the same metaRange default of 128. When
		/// the status is 0, each type gets a "children" list of its own attributes whose AttrAccess
		/// is not 1, each built by GetMetaAttrDictAndConfig. Base-type attributes are not included.
		/// </summary>
		protected void LoadMetaTypeListAndAttrList(Dictionary<string, object> result)
		{
			List<IEDoc2MetaType> list;
			int num;
			if (!int.TryParse(base.Context.Request.Form["metaRange"], out num))
			{
				num = 128;
			}
			int allMetaType = WebsiteUtility.Instance.MetaDataManagement.GetAllMetaType(WebsiteUtility.CurrentUserToken, out list, num);
			List<Dictionary<string, object>> list2 = (from metaType in list
			select MetaDataManager.GetMetaTypeDict(metaType)).ToList<Dictionary<string, object>>();
			if (allMetaType == 0)
			{
				using (List<Dictionary<string, object>>.Enumerator enumerator = list2.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						Dictionary<string, object> dictionary = enumerator.Current;
						object obj = dictionary["id"];
						List<Dictionary<string, object>> list3 = new List<Dictionary<string, object>>();
						string metaTypeId = obj.ToString();
						IEDoc2MetaType edoc2MetaType;
						WebsiteUtility.Instance.MetaDataManagement.GetMetaTypeById(WebsiteUtility.CurrentUserToken, metaTypeId, out edoc2MetaType);
						// A type whose lookup by id returns null still gets an empty children
						// list.
						if (edoc2MetaType != null)
						{
							bool isInherit = false;
							List<IEDoc2MetaAttr> edoc2MetaAttrList;
							WebsiteUtility.Instance.MetaDataManagement.GetMetaAttrByTypeId(WebsiteUtility.CurrentUserToken, metaTypeId, out edoc2MetaAttrList);
							IEnumerable<IEDoc2MetaAttr> source = from c in edoc2MetaAttrList
							where c.AttrAccess != 1
							select c;
							list3.AddRange((from eachMetaAttr in source
							where !isInherit
							select eachMetaAttr).Select(new Func<IEDoc2MetaAttr, Dictionary<string, object>>(this.GetMetaAttrDictAndConfig)));
						}
						dictionary["children"] = list3;
					}
				}
			}
			result["result"] = allMetaType;
			result["metaTypes"] = list2;
		}

		/// <summary>
		/// Returns a meta type's form layout, stored as JSON in TypeRemark, adjusted to the current
		/// user's permissions. Precondition: the type must exist, since its remark is read without
		/// a null test.
		/// </summary>
		protected void GetMetaRemark(Dictionary<string, object> result)
		{
			string token = WebsiteUtility.CurrentUserToken;
			string text = base.Context.Request.Form["typeId"];
			IEDoc2MetaType edoc2MetaType;
			WebsiteUtility.Instance.MetaDataManagement.GetMetaTypeById(WebsiteUtility.CurrentUserToken, text, out edoc2MetaType);
			string typeRemark = edoc2MetaType.TypeRemark;
			// An empty remark is embedded as the string "", which keeps the wrapper valid JSON. A
			// non-empty remark is embedded as an object. Wrapping in {"ro_ot": ...} gives Json.NET
			// a single root for the XML conversion.
			if (typeRemark == "")
			{
				typeRemark = "{\"ro_ot\":\"" + typeRemark + "\"}";
			}
			else
			{
				typeRemark = "{\"ro_ot\":" + typeRemark + "}";
			}
			XmlDocument xmlDocument = JsonConvert.DeserializeXmlNode(typeRemark);
			XmlNodeList xmlNodeList = xmlDocument.FirstChild.SelectNodes("blocks/columns/controls");
			int num;
			WebsiteUtility.Instance.MetaDataManagement.GetCurrentUserMetaTypePerm(WebsiteUtility.CurrentUserToken, text, out num);
			XmlDocument xmlDocument2 = new XmlDocument();
			XmlElement xmlElement = xmlDocument2.CreateElement("readonly");
			XmlNode xmlNode = xmlDocument.FirstChild.SelectSingleNode("readonly");
			// A type permission of 1 returns an empty remark before any control is inspected.
			if (num == 1)
			{
				result["remark"] = "";
				result["result"] = 0;
				return;
			}
			// Permission 2 sets the top-level readonly node to "true"; any other permission sets
			// it to "false". The node is created when the layout has none and overwritten when it
			// has one.
			if (num == 2)
			{
				if (xmlNode == null)
				{
					xmlElement.InnerText = "true";
					xmlDocument.FirstChild.AppendChild(xmlDocument.ImportNode(xmlElement, true));
				}
				else
				{
					xmlNode.InnerText = "true";
				}
			}
			else if (xmlNode == null)
			{
				xmlElement.InnerText = "false";
				xmlDocument.FirstChild.AppendChild(xmlDocument.ImportNode(xmlElement, true));
			}
			else
			{
				xmlNode.InnerText = "false";
			}
			// Each control under blocks/columns/controls is checked against its own attribute
			// permission. Permission 1 removes the control from the returned layout, 2 sets its
			// readonly node to "true", and any other value sets it to "false".
			for (int i = 0; i < xmlNodeList.Count; i++)
			{
				// attrFlag holds the attribute id that ChangeMetaRemark writes back, and it must
				// parse as an integer.
				string innerText = xmlNodeList[i].SelectSingleNode("attrFlag").InnerText;
				int num2;
				WebsiteUtility.Instance.MetaDataManagement.GetCurrentUserMetaAttrPerm(WebsiteUtility.CurrentUserToken, int.Parse(innerText), out num2);
				XmlNode xmlNode2 = xmlNodeList[i].SelectSingleNode("readonly");
				XmlDocument xmlDocument3 = new XmlDocument();
				XmlElement xmlElement2 = xmlDocument3.CreateElement("readonly");
				if (num2 == 1)
				{
					xmlNodeList[i].ParentNode.RemoveChild(xmlNodeList[i]);
				}
				else if (num2 == 2)
				{
					if (xmlNode2 == null)
					{
						xmlElement2.InnerText = "true";
						xmlNodeList[i].AppendChild(xmlDocument.ImportNode(xmlElement2, true));
					}
					else
					{
						xmlNode2.InnerText = "true";
					}
				}
				else if (xmlNode2 == null)
				{
					xmlElement2.InnerText = "false";
					xmlNodeList[i].AppendChild(xmlDocument.ImportNode(xmlElement2, true));
				}
				else
				{
					xmlNode2.InnerText = "false";
				}
			}
			// Serializing gives {"ro_ot":{...}}. Cutting the last character removes the wrapper's
			// closing brace and the Replace removes its opening, leaving the layout itself. For
			// example, {"ro_ot":{"blocks":[]}} becomes {"blocks":[]}.
			string text2 = JsonConvert.SerializeXmlNode(xmlDocument);
			text2 = text2.Substring(0, text2.Length - 1).Replace("{\"ro_ot\":", "");
			result["remark"] = text2;
			result["result"] = 0;
		}

		/// <summary>
		/// Saves a form layout for a meta type and brings the type's attributes in line with its
		/// controls. Each control is mapped to an attribute-type identifier and its settings are
		/// written as config XML. The attribute is updated when attrFlag holds an id and created
		/// otherwise, and the new id is written back into attrFlag. The layout, now carrying those
		/// ids, is stored as the type's remark. Finally, every attribute of the type that no
		/// control referenced is deleted.
		/// </summary>
		protected void ChangeMetaRemark(Dictionary<string, object> result)
		{
			string token = WebsiteUtility.CurrentUserToken;
			string typeId = base.Context.Request.Form["typeId"];
			string text = base.Context.Request.Form["typeRemark"];
			// Wrapped in {"ro_ot": ...} for a single XML root and unwrapped after editing, the
			// same way as in GetMetaRemark.
			text = "{\"ro_ot\":" + text + "}";
			XmlDocument xmlDocument = JsonConvert.DeserializeXmlNode(text);
			XmlNodeList xmlNodeList = xmlDocument.FirstChild.SelectNodes("blocks/columns/controls");
			int parentAttr = -1;
			int attrSortOrder = 0;
			List<int> list = new List<int>();
			for (int i = 0; i < xmlNodeList.Count; i++)
			{
				string name = string.Empty;
				string value = string.Empty;
				bool mandatory = false;
				string attrDefaultValue = string.Empty;
				StringBuilder stringBuilder = new StringBuilder();
				string innerText = xmlNodeList[i].SelectSingleNode("attrFlag").InnerText;
				string text2 = xmlNodeList[i].SelectSingleNode("controlType").InnerText;
				string innerText2 = xmlNodeList[i].SelectSingleNode("id").InnerText;
				// Each control type name maps to a fixed attribute-type identifier. A name not
				// listed gets the same identifier as the first case.
				switch (text2)
				{
				case "Edoc2TextBox":
					text2 = "C0613A11-E963-4543-8F6B-F48B4454DA81";
					break;
				case "Edoc2NumberBox":
					text2 = "C0613A11-E963-4543-8F6B-F48B4454DA82";
					break;
				case "Edoc2DateTime":
					text2 = "C0613A11-E963-4543-8F6B-F48B4454DA83";
					break;
				case "option":
					text2 = "C0613A11-E963-4543-8F6B-F48B4454DA85";
					break;
				case "member":
					text2 = "C0613A11-E963-4543-8F6B-F48B4454DA86";
					break;
				case "bool":
					text2 = "C0613A11-E963-4543-8F6B-F48B4454DA87";
					break;
				case "file":
					text2 = "C0613A11-E963-4543-8F6B-F48B4454DA88";
					break;
				case "folder":
					text2 = "C0613A11-E963-4543-8F6B-F48B4454DA89";
					break;
				default:
					text2 = "C0613A11-E963-4543-8F6B-F48B4454DA81";
					break;
				}
				// The declaration is written first so the config root becomes the document's
				// second child, the position ResolveXmlString reads.
				stringBuilder.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?><metaAttrConfig>");
				XmlNodeList xmlNodeList2 = xmlNodeList[i].SelectNodes("setting");
				if (xmlNodeList2 != null)
				{
					for (int j = 0; j < xmlNodeList2.Count; j++)
					{
						XmlNode xmlNode = xmlNodeList2[j].SelectSingleNode("id");
						// A setting without an id ends the settings loop for this control, so
						// later settings are not written.
						if (xmlNode == null)
						{
							break;
						}
						string innerText3 = xmlNode.InnerText;
						XmlNode xmlNode2 = xmlNodeList2[j].SelectSingleNode("value");
						string text3 = string.Empty;
						if (xmlNode2 != null)
						{
							text3 = xmlNode2.InnerText;
						}
						// name and id both set the attribute name, and the later one wins.
						// defaultValue and isRequired feed their own parameters and stay out of
						// the config XML. Every other setting becomes a config item.
						switch (innerText3)
						{
						case "name":
							name = text3;
							break;
						case "id":
							name = text3;
							break;
						case "defaultValue":
							attrDefaultValue = text3;
							break;
						case "isRequired":
							// Any non-empty value, including the text "false", sets mandatory.
							mandatory = !string.IsNullOrEmpty(text3);
							break;
						default:
						{
							string arg = string.Empty;
							string text4 = text3;
							// Settings are renamed to config labels; for example, regExpression
							// becomes regExp and minLength becomes length, while unknown ids keep
							// their own name. The boolean settings turn "false" into "0" and any
							// other text into "1". inputMode turns "single" into "0" and anything
							// else into "1".
							switch (innerText3)
							{
							case "regExpression":
								arg = "regExp";
								break;
							case "isReadonly":
								arg = "isReadOnly";
								text4 = ((text4 == "false") ? "0" : "1");
								break;
							case "validateMode":
								arg = "verifyMode";
								text4 = ((text4 == "false") ? "0" : "1");
								break;
							case "isValidate":
								arg = "verify";
								text4 = ((text4 == "false") ? "0" : "1");
								break;
							case "inputMode":
								arg = "textMode";
								text4 = ((text4 == "single") ? "0" : "1");
								break;
							case "minLength":
								arg = "length";
								break;
							case "moneyPrec":
								arg = "moneyPrec";
								break;
							case "optValue":
								arg = "optValue";
								break;
							case "multiSelect":
								arg = "multiSelect";
								break;
							case "optionMode":
								arg = "optionMode";
								break;
							case "dbConStr":
								arg = "dbConStr";
								break;
							case "dbSqlStr":
								arg = "dbSqlStr";
								break;
							case "memberType":
								arg = "memberType";
								break;
							default:
								arg = innerText3;
								break;
							}
							if (!string.IsNullOrEmpty(arg))
							{
								// Values are wrapped in CDATA so markup characters in them
								// survive. For example, isReadonly set to false becomes an item
								// labelled isReadOnly with text 0.
								stringBuilder.AppendFormat("<metaAttrConfigItem><metaAttrConfigItemLabel>{0}</metaAttrConfigItemLabel><metaAttrConfigItemText><![CDATA[{1}]]></metaAttrConfigItemText></metaAttrConfigItem>", arg, text4);
							}
							break;
						}
						}
					}
					stringBuilder.Append("</metaAttrConfig>");
					// An attrFlag that holds a number other than "0" updates that attribute; an
					// empty or "0" flag creates one. Attributes are saved only inside this branch,
					// once the settings have been written.
					if (!string.IsNullOrEmpty(innerText) && innerText != "0")
					{
						int num = int.Parse(innerText);
						// Both calls pass parent -1, the local sort order of 0 in both the order
						// and access positions, an empty code, and the control's id in the remark
						// position.
						WebsiteUtility.Instance.MetaDataManagement.ChangeMetaAttr(token, num, typeId, name, text2, value, parentAttr, attrSortOrder, mandatory, attrDefaultValue, stringBuilder.ToString(), innerText2, attrSortOrder);
						list.Add(num);
					}
					else
					{
						int num2 = -1;
						WebsiteUtility.Instance.MetaDataManagement.CreateMetaAttr(token, typeId, name, text2, value, parentAttr, attrSortOrder, mandatory, attrDefaultValue, stringBuilder.ToString(), innerText2, attrSortOrder, out num2);
						list.Add(num2);
						// Writing the new id back into the layout makes the saved remark refer to
						// it. The next save then updates instead of creating, and the id is in the
						// list that protects attributes from the deletion pass below.
						xmlNodeList[i].SelectSingleNode("attrFlag").InnerText = num2.ToString();
					}
				}
			}
			// The wrapper is removed here with the same cut-and-replace as in GetMetaRemark.
			string text5 = JsonConvert.SerializeXmlNode(xmlDocument);
			text5 = text5.Substring(0, text5.Length - 1).Replace("{\"ro_ot\":", "");
			IEDoc2MetaType edoc2MetaType;
			WebsiteUtility.Instance.MetaDataManagement.GetMetaTypeById(token, typeId, out edoc2MetaType);
			// Only the remark changes; base id, name, code and range are passed back exactly as
			// read.
			WebsiteUtility.Instance.MetaDataManagement.ChangeMetaType(token, typeId, edoc2MetaType.TypeBaseId, edoc2MetaType.TypeName, edoc2MetaType.TypeCode, edoc2MetaType.MetaRange, text5);
			List<IEDoc2MetaAttr> list2;
			WebsiteUtility.Instance.MetaDataManagement.GetAllMetaAttrByTypeId(token, typeId, out list2);
			// Any attribute of the type whose id was neither updated nor created above is deleted,
			// so removing a control from the layout removes its attribute.
			foreach (IEDoc2MetaAttr edoc2MetaAttr in list2)
			{
				if (!list.Contains(edoc2MetaAttr.AttrId))
				{
					WebsiteUtility.Instance.MetaDataManagement.DeleteMetaAttr(token, edoc2MetaAttr.AttrId);
				}
			}
			result["result"] = 0;
		}

		/// <summary>
		/// Creates a map that links an entity to a meta type and record. Numeric fields default to
		/// 0 and text fields to empty.
		/// </summary>
		protected void InsertEntityMetaMap(Dictionary<string, object> result)
		{
			try
			{
				string text = (string)base.Context.Request.Form["id"];
				// A missing id is replaced by a new GUID, so posting no id creates a map under a
				// fresh id.
				if (string.IsNullOrEmpty(text))
				{
					text = Guid.NewGuid().ToString();
				}
				int formValue = Convert.ToInt32(PageHelper.GetFormValue("entityType", "0"));
				int formValue2 = Convert.ToInt32(PageHelper.GetFormValue("entityId", "0"));
				string formValue3 = PageHelper.GetFormValue("metaTypeId", "");
				string formValue4 = PageHelper.GetFormValue("metaRecordId", "");
				int formValue5 = Convert.ToInt32(PageHelper.GetFormValue("metaStrategy", "0"));
				PageHelper.GetFormValue("operateType", "view");
				int value = WebsiteUtility.Instance.MetaDataManagement.InsertEntityMetaMap(WebsiteUtility.CurrentUserToken, text, formValue, formValue2, formValue3, formValue4, formValue5);
				result["result"] = value;
			}
			catch (Exception ex)
			{
				// The exception text replaces the numeric status, so "result" can be a string
				// here.
				result["result"] = ex.ToString();
			}
		}

		/// <summary>
		/// Overwrites every field of the map named by id with the posted values; nothing is read
		/// first.
		/// </summary>
		protected void UpdateEntityMetaMap(Dictionary<string, object> result)
		{
			string text = (string)base.Context.Request.Form["id"];
			int entityId = Convert.ToInt32(base.Context.Request.Form["entityId"]);
			int entityType = Convert.ToInt32(base.Context.Request.Form["entityType"]);
			string metaTypeId = (string)base.Context.Request.Form["metaTypeId"];
			string metaRecordId = (string)base.Context.Request.Form["metaRecordId"];
			int metaStrategy = Convert.ToInt32(base.Context.Request.Form["metaStrategy"]);
			EDoc2Entitymetamap edoc2Entitymetamap = new EDoc2Entitymetamap
			{
				id = text,
				entityType = entityType,
				entityId = entityId,
				metaTypeId = metaTypeId,
				metaRecordId = metaRecordId,
				metaStrategy = metaStrategy
			};
			int value = WebsiteUtility.Instance.MetaDataManagement.UpdateEntityMetaMapById(WebsiteUtility.CurrentUserToken, text, edoc2Entitymetamap);
			result["result"] = value;
		}

		/// <summary>
		/// Deletes a map only if it can be read first; otherwise "result" stays -1. The linked form
		/// record is left in place, unlike in DeleteEntityMetaMapEx.
		/// </summary>
		protected void DeleteEntityMetaMapById(Dictionary<string, object> result)
		{
			try
			{
				int num = -1;
				string text = PageHelper.GetFormValue("id", "");
				EDoc2Entitymetamap edoc2Entitymetamap = new EDoc2Entitymetamap();
				if (WebsiteUtility.Instance.MetaDataManagement.GetEntityMetaMapById(WebsiteUtility.CurrentUserToken, text, ref edoc2Entitymetamap) == 0 && edoc2Entitymetamap != null)
				{
					num = WebsiteUtility.Instance.MetaDataManagement.DeleteEntityMetaMapById(WebsiteUtility.CurrentUserToken, text);
				}
				result["result"] = num;
			}
			catch (Exception ex)
			{
				result["result"] = ex.ToString();
			}
		}

		/// <summary>
		/// Saves a form record and links it to a file or folder in one call, then runs maintenance,
		/// sends notices and clears caches. Result codes: -2 when the record save fails, -6 for the
		/// file limit, -3 when the type is already linked, -4 when the insert fails, -5 when the
		/// update fails, -1 for any other exception, and 0 for success.
		/// </summary>
		protected void UpdateEntityMetaMapEx(Dictionary<string, object> result)
		{
			try
			{
				int value = -1;
				int formValue = Convert.ToInt32(PageHelper.GetFormValue("entityId", "0"));
				int formValue2 = Convert.ToInt32(PageHelper.GetFormValue("entityType", "0"));
				PageHelper.GetFormValue("operateType", "view");
				int formValue3 = Convert.ToInt32(PageHelper.GetFormValue("metaStrategy", "0"));
				string formValue4 = PageHelper.GetFormValue("formId", "");
				string formValue5 = PageHelper.GetFormValue("formVer", "");
				string formValue6 = PageHelper.GetFormValue("recordId", "");
				string text = PageHelper.GetFormValue("dataset", "");
				string text2 = "";
				// Without both formId and dataset no record is saved, and the map is linked with
				// an empty record id.
				if (!string.IsNullOrEmpty(formValue4) && !string.IsNullOrEmpty(text))
				{
					// The returned record id is empty when the save fails, which ends the call
					// with -2 before any map work.
					text2 = FormApi.SaveMetaTypeRecordData(text, formValue4, formValue5, formValue6, "", WebsiteUtility.CurrentUserToken);
					if (string.IsNullOrEmpty(text2))
					{
						result["result"] = -2;
						result["entityId"] = formValue;
						result["message"] = "save form fail";
						return;
					}
				}
				string text3 = text2;
				string metaTypeId = formValue4;
				// The meta type id is the form id when one was posted, otherwise the separate
				// metaTypeId field.
				if (string.IsNullOrEmpty(metaTypeId))
				{
					metaTypeId = PageHelper.GetFormValue("metaTypeId", "");
				}
				string text4 = PageHelper.GetFormValue("mapId", "");
				// A missing mapId gets a new GUID. The lookup below then finds nothing, and a new
				// map is built.
				if (string.IsNullOrEmpty(text4))
				{
					text4 = Guid.NewGuid().ToString();
				}
				string text5 = "";
				EDoc2Entitymetamap edoc2Entitymetamap = new EDoc2Entitymetamap();
				WebsiteUtility.Instance.MetaDataManagement.GetEntityMetaMapById(WebsiteUtility.CurrentUserToken, text4, ref edoc2Entitymetamap);
				// A null map after the lookup takes the create path, built from the posted values.
				if (edoc2Entitymetamap == null)
				{
					edoc2Entitymetamap = new EDoc2Entitymetamap();
					edoc2Entitymetamap.id = text4;
					edoc2Entitymetamap.entityType = formValue2;
					edoc2Entitymetamap.entityId = formValue;
					edoc2Entitymetamap.metaTypeId = metaTypeId;
					edoc2Entitymetamap.metaRecordId = text3;
					edoc2Entitymetamap.metaStrategy = formValue3;
					List<EDoc2Entitymetamap> list = new List<EDoc2Entitymetamap>();
					WebsiteUtility.Instance.MetaDataManagement.GetEntityMetaMapByentityIdAndType(WebsiteUtility.CurrentUserToken, formValue.ToString(), formValue2.ToString(), formValue3, out list);
					// Files (entity type 2) may hold at most five maps for this strategy. With
					// five or more, the record just saved is deleted and -6 is returned. Other
					// entity types have no limit here.
					if (formValue2 == 2 && list != null && list.Count >= 5)
					{
						FormApi.DeleteMetaTypeRecordData(metaTypeId, text3, "");
						result["result"] = -6;
						result["entityId"] = formValue;
						result["message"] = "limitMaxEntityMetaMapList";
						return;
					}
					List<EDoc2Entitymetamap> list2 = new List<EDoc2Entitymetamap>();
					list2 = (from item in list
					where item.metaTypeId == metaTypeId
					select item).ToList<EDoc2Entitymetamap>();
					// Only one map per meta type is allowed. If the entity already links this
					// type, the new record is deleted and -3 is returned, together with the
					// existing map's id and record id.
					if (list2 != null && list2.Count > 0)
					{
						FormApi.DeleteMetaTypeRecordData(metaTypeId, text3, "");
						edoc2Entitymetamap.id = list2[0].id;
						edoc2Entitymetamap.metaRecordId = list2[0].metaRecordId;
						result["result"] = -3;
						result["entityId"] = formValue;
						result["entityMetaMap"] = edoc2Entitymetamap;
						result["message"] = "haveEntityMetaMapList";
						return;
					}
					try
					{
						// An insert that throws deletes the new record and returns -4 with the
						// exception text.
						value = WebsiteUtility.Instance.MetaDataManagement.InsertEntityMetaMap(WebsiteUtility.CurrentUserToken, text4, formValue2, formValue, metaTypeId, text3, formValue3);
						text5 = "add";
					}
					catch (Exception ex)
					{
						FormApi.DeleteMetaTypeRecordData(metaTypeId, text3, "");
						result["entityMetaMap"] = edoc2Entitymetamap;
						result["result"] = -4;
						result["entityId"] = formValue;
						result["message"] = "insert entityMetaMap fail," + ex.ToString();
						return;
					}
				}
				else
				{
					try
					{
						// An existing map counts as "add" when it had no record yet and as
						// "update" otherwise. It is saved only when some field differs; otherwise
						// value stays -1.
						text5 = (string.IsNullOrEmpty(edoc2Entitymetamap.metaRecordId) ? "add" : "update");
						if (edoc2Entitymetamap.entityType != formValue2 || edoc2Entitymetamap.entityId != formValue || edoc2Entitymetamap.metaTypeId != metaTypeId || edoc2Entitymetamap.metaRecordId != text3 || edoc2Entitymetamap.metaStrategy != formValue3)
						{
							edoc2Entitymetamap.entityType = formValue2;
							edoc2Entitymetamap.entityId = formValue;
							edoc2Entitymetamap.metaTypeId = metaTypeId;
							edoc2Entitymetamap.metaRecordId = text3;
							edoc2Entitymetamap.metaStrategy = formValue3;
							value = WebsiteUtility.Instance.MetaDataManagement.UpdateEntityMetaMapById(WebsiteUtility.CurrentUserToken, text4, edoc2Entitymetamap);
						}
					}
					catch (Exception ex2)
					{
						result["entityMetaMap"] = edoc2Entitymetamap;
						result["result"] = -5;
						result["entityId"] = formValue;
						result["message"] = "update entityMetaMap fail," + ex2.ToString();
						return;
					}
				}
				// Maintenance runs for files that have a record and strategy 0, whether the map
				// was created or updated.
				if (!string.IsNullOrEmpty(edoc2Entitymetamap.metaRecordId) && edoc2Entitymetamap.metaStrategy == 0)
				{
					if (edoc2Entitymetamap.entityType == 2)
					{
						WebsiteUtility.Instance.EDoc2FileManagement.fileMetadataMaintenance(WebsiteUtility.CurrentUserToken, edoc2Entitymetamap.entityId, false);
					}
				}
				// The add notice needs value 0, which only a successful insert or update sets, so
				// an existing map left unchanged sends none. The notice text is a localized prefix
				// plus the record's type name, or empty when the record cannot be read.
				if (text5 == "add")
				{
					if (value == 0 && !string.IsNullOrEmpty(edoc2Entitymetamap.metaRecordId) && edoc2Entitymetamap.metaStrategy == 0)
					{
						MetaTypeModel metaTypeRecordData = FormApi.GetMetaTypeRecordData(edoc2Entitymetamap.metaTypeId, edoc2Entitymetamap.metaRecordId, "", "");
						string value2 = string.Empty;
						if (metaTypeRecordData != null)
						{
							value2 = SR.GetString("opt_Add_MetaData") + metaTypeRecordData.TypeName;
						}
						// Entity type 2 gets a file notice; every other entity type gets a folder
						// notice.
						if (edoc2Entitymetamap.entityType == 2)
						{
							WebsiteUtility.Instance.MetaDataManagement.MetaFileNotifyMessageEx(WebsiteUtility.CurrentUserToken, edoc2Entitymetamap.entityId, EDoc2NotifyEvent.MODIFY_META, "", value2, "");
						}
						else
						{
							WebsiteUtility.Instance.MetaDataManagement.MetaFolderNotifyMessageEx(WebsiteUtility.CurrentUserToken, edoc2Entitymetamap.entityId, EDoc2NotifyEvent.MODIFY_METADATA, "", value2, "");
						}
					}
				}
				else if (text5 == "update" && !string.IsNullOrEmpty(edoc2Entitymetamap.metaRecordId) && edoc2Entitymetamap.metaStrategy == 0)
				{
					MetaTypeModel metaTypeRecordData2 = FormApi.GetMetaTypeRecordData(edoc2Entitymetamap.metaTypeId, edoc2Entitymetamap.metaRecordId, "", "");
					string value3 = string.Empty;
					if (metaTypeRecordData2 != null)
					{
						value3 = SR.GetString("opt_Update_MetaData") + metaTypeRecordData2.TypeName;
					}
					if (edoc2Entitymetamap.entityType == 2)
					{
						WebsiteUtility.Instance.MetaDataManagement.MetaFileNotifyMessageEx(WebsiteUtility.CurrentUserToken, edoc2Entitymetamap.entityId, EDoc2NotifyEvent.MODIFY_META, "", value3, "");
					}
					else
					{
						WebsiteUtility.Instance.MetaDataManagement.MetaFolderNotifyMessageEx(WebsiteUtility.CurrentUserToken, edoc2Entitymetamap.entityId, EDoc2NotifyEvent.MODIFY_METADATA, "", value3, "");
					}
				}
				// A folder clears its parent folder's cache and a file clears its own cache; other
				// entity types clear nothing.
				switch (formValue2)
				{
				case 1:
				{
					IEDoc2Folder parent;
					WebsiteUtility.Instance.DocumentManagement.GetFolderById(formValue, out parent);
					if (parent != null)
					{
						WebsiteUtility.Instance.DocumentManagement.RemoveFolderCache(parent.ParentFolderId);
					}
					break;
				}
				case 2:
					WebsiteUtility.Instance.DocumentManagement.RemoveFileCache(formValue);
					break;
				}
				result["updateType"] = text5;
				result["entityMetaMap"] = edoc2Entitymetamap;
				result["entityId"] = formValue;
				result["returnRecordId"] = text2;
				result["result"] = 0;
			}
			catch (Exception ex3)
			{
				result["result"] = -1;
				result["message"] = ex3.ToString();
			}
		}

		/// <summary>
		/// Follows UpdateEntityMetaMapEx step for step, with the same result codes. The
		/// differences: it always sends file notices, runs maintenance only for entity type 2, and
		/// clears no cache.
		/// </summary>
		protected void UpdateEntityMetaMapExOcr(Dictionary<string, object> result)
		{
			try
			{
				int num = -1;
				int formValue = Convert.ToInt32(PageHelper.GetFormValue("entityId", "0"));
				int formValue2 = Convert.ToInt32(PageHelper.GetFormValue("entityType", "0"));
				PageHelper.GetFormValue("operateType", "view");
				int formValue3 = Convert.ToInt32(PageHelper.GetFormValue("metaStrategy", "0"));
				string formValue4 = PageHelper.GetFormValue("formId", "");
				string formValue5 = PageHelper.GetFormValue("formVer", "");
				string formValue6 = PageHelper.GetFormValue("recordId", "");
				string formValue7 = PageHelper.GetFormValue("dataset", "");
				string text = "";
				// operatorId is read from the request values and must name a user. Account is read
				// straight from the lookup, so an unknown id ends in the catch with -1.
				int operatorId = Convert.ToInt32(PageHelper.GetRequestValue("operatorId"));
				string account = WebsiteUtility.Instance.OrgnizationManagement.GetUserBasicInfo(operatorId).Account;
				string text2 = WebsiteUtility.CurrentUserToken;
				if (!string.IsNullOrEmpty(formValue4) && !string.IsNullOrEmpty(formValue7))
				{
					text = FormApi.SaveMetaTypeRecordData(formValue7, formValue4, formValue5, formValue6, "", text2);
					if (string.IsNullOrEmpty(text))
					{
						result["result"] = -2;
						result["entityId"] = formValue;
						result["message"] = "save form fail";
						return;
					}
				}
				string text3 = text;
				string metaTypeId = formValue4;
				if (string.IsNullOrEmpty(metaTypeId))
				{
					metaTypeId = PageHelper.GetFormValue("metaTypeId", "");
				}
				string text4 = PageHelper.GetFormValue("mapId", "");
				if (string.IsNullOrEmpty(text4))
				{
					text4 = Guid.NewGuid().ToString();
				}
				string text5 = "";
				EDoc2Entitymetamap edoc2Entitymetamap = new EDoc2Entitymetamap();
				WebsiteUtility.Instance.MetaDataManagement.GetEntityMetaMapById(text2, text4, ref edoc2Entitymetamap);
				if (edoc2Entitymetamap == null)
				{
					edoc2Entitymetamap = new EDoc2Entitymetamap();
					edoc2Entitymetamap.id = text4;
					edoc2Entitymetamap.entityType = formValue2;
					edoc2Entitymetamap.entityId = formValue;
					edoc2Entitymetamap.metaTypeId = metaTypeId;
					edoc2Entitymetamap.metaRecordId = text3;
					edoc2Entitymetamap.metaStrategy = formValue3;
					List<EDoc2Entitymetamap> list = new List<EDoc2Entitymetamap>();
					WebsiteUtility.Instance.MetaDataManagement.GetEntityMetaMapByentityIdAndType(text2, formValue.ToString(), formValue2.ToString(), formValue3, out list);
					if (formValue2 == 2 && list != null && list.Count >= 5)
					{
						FormApi.DeleteMetaTypeRecordData(metaTypeId, text3, "");
						result["result"] = -6;
						result["entityId"] = formValue;
						result["message"] = "limitMaxEntityMetaMapList";
						return;
					}
					List<EDoc2Entitymetamap> list2 = new List<EDoc2Entitymetamap>();
					list2 = (from item in list
					where item.metaTypeId == metaTypeId
					select item).ToList<EDoc2Entitymetamap>();
					if (list2 != null && list2.Count > 0)
					{
						FormApi.DeleteMetaTypeRecordData(metaTypeId, text3, "");
						edoc2Entitymetamap.id = list2[0].id;
						edoc2Entitymetamap.metaRecordId = list2[0].metaRecordId;
						result["result"] = -3;
						result["entityId"] = formValue;
						result["entityMetaMap"] = edoc2Entitymetamap;
						result["message"] = "haveEntityMetaMapList";
						return;
					}
					try
					{
						num = WebsiteUtility.Instance.MetaDataManagement.InsertEntityMetaMap(text2, text4, formValue2, formValue, metaTypeId, text3, formValue3);
						text5 = "add";
					}
					catch (Exception ex)
					{
						FormApi.DeleteMetaTypeRecordData(metaTypeId, text3, "");
						result["entityMetaMap"] = edoc2Entitymetamap;
						result["result"] = -4;
						result["entityId"] = formValue;
						result["message"] = "insert entityMetaMap fail," + ex.ToString();
						return;
					}
				}
				else
				{
					try
					{
						text5 = (string.IsNullOrEmpty(edoc2Entitymetamap.metaRecordId) ? "add" : "update");
						if (edoc2Entitymetamap.entityType != formValue2 || edoc2Entitymetamap.entityId != formValue || edoc2Entitymetamap.metaTypeId != metaTypeId || edoc2Entitymetamap.metaRecordId != text3 || edoc2Entitymetamap.metaStrategy != formValue3)
						{
							edoc2Entitymetamap.entityType = formValue2;
							edoc2Entitymetamap.entityId = formValue;
							edoc2Entitymetamap.metaTypeId = metaTypeId;
							edoc2Entitymetamap.metaRecordId = text3;
							edoc2Entitymetamap.metaStrategy = formValue3;
							num = WebsiteUtility.Instance.MetaDataManagement.UpdateEntityMetaMapById(text2, text4, edoc2Entitymetamap);
						}
					}
					catch (Exception ex2)
					{
						result["entityMetaMap"] = edoc2Entitymetamap;
						result["result"] = -5;
						result["entityId"] = formValue;
						result["message"] = "update entityMetaMap fail," + ex2.ToString();
						return;
					}
				}
				if (!string.IsNullOrEmpty(edoc2Entitymetamap.metaRecordId) && edoc2Entitymetamap.metaStrategy == 0 && edoc2Entitymetamap.entityType == 2)
				{
					WebsiteUtility.Instance.EDoc2FileManagement.fileMetadataMaintenance(text2, edoc2Entitymetamap.entityId, false);
				}
				if (text5 == "add")
				{
					if (num == 0 && !string.IsNullOrEmpty(edoc2Entitymetamap.metaRecordId) && edoc2Entitymetamap.metaStrategy == 0)
					{
						MetaTypeModel metaTypeRecordData = FormApi.GetMetaTypeRecordData(edoc2Entitymetamap.metaTypeId, edoc2Entitymetamap.metaRecordId, "", "");
						string value = string.Empty;
						if (metaTypeRecordData != null)
						{
							value = SR.GetString("opt_Add_MetaData") + metaTypeRecordData.TypeName;
						}
						WebsiteUtility.Instance.MetaDataManagement.MetaFileNotifyMessageEx(text2, edoc2Entitymetamap.entityId, EDoc2NotifyEvent.MODIFY_META, "", value, "");
					}
				}
				else if (text5 == "update" && !string.IsNullOrEmpty(edoc2Entitymetamap.metaRecordId) && edoc2Entitymetamap.metaStrategy == 0)
				{
					MetaTypeModel metaTypeRecordData2 = FormApi.GetMetaTypeRecordData(edoc2Entitymetamap.metaTypeId, edoc2Entitymetamap.metaRecordId, "", "");
					string value2 = string.Empty;
					if (metaTypeRecordData2 != null)
					{
						value2 = SR.GetString("opt_Update_MetaData") + metaTypeRecordData2.TypeName;
					}
					WebsiteUtility.Instance.MetaDataManagement.MetaFileNotifyMessageEx(text2, edoc2Entitymetamap.entityId, EDoc2NotifyEvent.MODIFY_META, "", value2, "");
				}
				result["updateType"] = text5;
				result["entityMetaMap"] = edoc2Entitymetamap;
				result["entityId"] = formValue;
				result["returnRecordId"] = text;
				result["result"] = 0;
			}
			catch (Exception ex3)
			{
				result["result"] = -1;
				result["message"] = ex3.ToString();
			}
		}

		/// <summary>
		/// Runs the UpdateEntityMetaMapEx steps for each dictionary in the listData JSON array. A
		/// failing item is recorded and the loop goes on, so "result" is 0 once the loop ends. No
		/// cache is cleared. Per-item outcomes are joined with "###" in "message" as
		/// entityId|code|text, for example "12|0|ok###15|-6|limitMaxEntityMetaMapList".
		/// </summary>
		protected void UpdateEntityMetaMapExForBatch(Dictionary<string, object> result)
		{
			try
			{
				int num = -1;
				// listData must be a JSON array of string dictionaries. Empty text, a missing key
				// or a non-numeric value ends the whole batch in the catch with -1.
				List<Dictionary<string, string>> list = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(PageHelper.GetFormValue("listData", ""));
				List<string> list2 = new List<string>();
				foreach (Dictionary<string, string> dictionary in list)
				{
					int entityId = Convert.ToInt32(dictionary["entityId"]);
					int entityType = Convert.ToInt32(dictionary["entityType"]);
					string text = dictionary["operateType"];
					int metaStrategy = Convert.ToInt32(dictionary["metaStrategy"]);
					string text2 = dictionary["formId"];
					string text3 = dictionary["formVer"];
					string text4 = dictionary["recordId"];
					string text5 = dictionary["dataset"];
					string text6 = "";
					if (!string.IsNullOrEmpty(text2) && !string.IsNullOrEmpty(text5))
					{
						text6 = FormApi.SaveMetaTypeRecordData(text5, text2, text3, text4, "", WebsiteUtility.CurrentUserToken);
						if (string.IsNullOrEmpty(text6))
						{
							list2.Add(entityId.ToString() + "|-2|save form fail");
							continue;
						}
					}
					string text7 = text6;
					string metaTypeId = text2;
					if (string.IsNullOrEmpty(metaTypeId))
					{
						// The fallback type id comes from the request form and is shared by all
						// items; it is not read from the item.
						metaTypeId = PageHelper.GetFormValue("metaTypeId", "");
					}
					// mapId must be present as a key, even if empty. An empty value gets a new
					// GUID.
					string text8 = dictionary["mapId"];
					if (string.IsNullOrEmpty(text8))
					{
						text8 = Guid.NewGuid().ToString();
					}
					string text9 = "";
					EDoc2Entitymetamap edoc2Entitymetamap = new EDoc2Entitymetamap();
					WebsiteUtility.Instance.MetaDataManagement.GetEntityMetaMapById(WebsiteUtility.CurrentUserToken, text8, ref edoc2Entitymetamap);
					if (edoc2Entitymetamap == null)
					{
						edoc2Entitymetamap = new EDoc2Entitymetamap();
						edoc2Entitymetamap.id = text8;
						edoc2Entitymetamap.entityType = entityType;
						edoc2Entitymetamap.entityId = entityId;
						edoc2Entitymetamap.metaTypeId = metaTypeId;
						edoc2Entitymetamap.metaRecordId = text7;
						edoc2Entitymetamap.metaStrategy = metaStrategy;
						List<EDoc2Entitymetamap> list3 = new List<EDoc2Entitymetamap>();
						WebsiteUtility.Instance.MetaDataManagement.GetEntityMetaMapByentityIdAndType(WebsiteUtility.CurrentUserToken, entityId.ToString(), entityType.ToString(), metaStrategy, out list3);
						if (entityType == 2 && list3 != null && list3.Count >= 5)
						{
							FormApi.DeleteMetaTypeRecordData(metaTypeId, text7, "");
							list2.Add(entityId.ToString() + "|-6|limitMaxEntityMetaMapList");
							continue;
						}
						List<EDoc2Entitymetamap> list4 = new List<EDoc2Entitymetamap>();
						list4 = (from item in list3
						where item.metaTypeId == metaTypeId
						select item).ToList<EDoc2Entitymetamap>();
						if (list4 != null && list4.Count > 0)
						{
							FormApi.DeleteMetaTypeRecordData(metaTypeId, text7, "");
							edoc2Entitymetamap.id = list4[0].id;
							edoc2Entitymetamap.metaRecordId = list4[0].metaRecordId;
							list2.Add(entityId.ToString() + "|-3|haveEntityMetaMapList");
							continue;
						}
						try
						{
							num = WebsiteUtility.Instance.MetaDataManagement.InsertEntityMetaMap(WebsiteUtility.CurrentUserToken, text8, entityType, entityId, metaTypeId, text7, metaStrategy);
							text9 = "add";
						}
						catch (Exception ex)
						{
							FormApi.DeleteMetaTypeRecordData(metaTypeId, text7, "");
							list2.Add(entityId.ToString() + "|-4|insert entityMetaMap fail," + ex.ToString());
							continue;
						}
					}
					else
					{
						try
						{
							text9 = (string.IsNullOrEmpty(edoc2Entitymetamap.metaRecordId) ? "add" : "update");
							if (edoc2Entitymetamap.entityType != entityType || edoc2Entitymetamap.entityId != entityId || edoc2Entitymetamap.metaTypeId != metaTypeId || edoc2Entitymetamap.metaRecordId != text7 || edoc2Entitymetamap.metaStrategy != metaStrategy)
							{
								edoc2Entitymetamap.entityType = entityType;
								edoc2Entitymetamap.entityId = entityId;
								edoc2Entitymetamap.metaTypeId = metaTypeId;
								edoc2Entitymetamap.metaRecordId = text7;
								edoc2Entitymetamap.metaStrategy = metaStrategy;
								num = WebsiteUtility.Instance.MetaDataManagement.UpdateEntityMetaMapById(WebsiteUtility.CurrentUserToken, text8, edoc2Entitymetamap);
							}
						}
						catch (Exception ex2)
						{
							list2.Add(entityId.ToString() + "|-5|update entityMetaMap fail," + ex2.ToString());
							continue;
						}
					}
					if (!string.IsNullOrEmpty(edoc2Entitymetamap.metaRecordId) && edoc2Entitymetamap.metaStrategy == 0 && edoc2Entitymetamap.entityType == 2)
					{
						WebsiteUtility.Instance.EDoc2FileManagement.fileMetadataMaintenance(WebsiteUtility.CurrentUserToken, edoc2Entitymetamap.entityId, false);
					}
					// Notice text uses the meta type's name from FormApi.GetMetaType, not the
					// record. Entity type 1 gets a folder notice and every other type a file
					// notice; for types 1 and 2 this matches UpdateEntityMetaMapEx.
					if (text9 == "add")
					{
						if (num == 0 && !string.IsNullOrEmpty(edoc2Entitymetamap.metaRecordId) && edoc2Entitymetamap.metaStrategy == 0)
						{
							MetaTypeModel metaTypeRecordData = FormApi.GetMetaType(edoc2Entitymetamap.metaTypeId, "", false);
							string value = string.Empty;
							if (metaTypeRecordData != null)
							{
								value = SR.GetString("opt_Add_MetaData") + metaTypeRecordData.TypeName;
							}
							if (edoc2Entitymetamap.entityType == 1)
							{
								WebsiteUtility.Instance.MetaDataManagement.MetaFolderNotifyMessageEx(WebsiteUtility.CurrentUserToken, edoc2Entitymetamap.entityId, EDoc2NotifyEvent.MODIFY_METADATA, "", value, "");
							}
							else
							{
								WebsiteUtility.Instance.MetaDataManagement.MetaFileNotifyMessageEx(WebsiteUtility.CurrentUserToken, edoc2Entitymetamap.entityId, EDoc2NotifyEvent.MODIFY_META, "", value, "");
							}
						}
					}
					else if (text9 == "update" && !string.IsNullOrEmpty(edoc2Entitymetamap.metaRecordId) && edoc2Entitymetamap.metaStrategy == 0)
					{
						MetaTypeModel metaTypeRecordData2 = FormApi.GetMetaType(edoc2Entitymetamap.metaTypeId, "", false);
						string value2 = string.Empty;
						if (metaTypeRecordData2 != null)
						{
							value2 = SR.GetString("opt_Update_MetaData") + metaTypeRecordData2.TypeName;
						}
						if (edoc2Entitymetamap.entityType == 1)
						{
							WebsiteUtility.Instance.MetaDataManagement.MetaFolderNotifyMessageEx(WebsiteUtility.CurrentUserToken, edoc2Entitymetamap.entityId, EDoc2NotifyEvent.MODIFY_METADATA, "", value2, "");
						}
						else
						{
							WebsiteUtility.Instance.MetaDataManagement.MetaFileNotifyMessageEx(WebsiteUtility.CurrentUserToken, edoc2Entitymetamap.entityId, EDoc2NotifyEvent.MODIFY_META, "", value2, "");
						}
					}
					// Reached only when no skip path ran. An item whose map was already up to date
					// also reports ok.
					list2.Add(entityId.ToString() + "|0|ok");
				}
				result["result"] = 0;
				result["message"] = string.Join("###", list2.ToArray());
			}
			catch (Exception ex3)
			{
				result["result"] = -1;
				result["message"] = ex3.ToString();
			}
		}

		/// <summary>
		/// Rewrites the form records of many entities from the parmList JSON array. "result" is 0
		/// after the loop, -1 on any exception, and "message" joins the per-item entries with
		/// "###".
		/// </summary>
		protected void UpdateEntityMetaMapAttrForBatch(Dictionary<string, object> result)
		{
			try
			{
				List<Dictionary<string, string>> list = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(PageHelper.GetFormValue("parmList", ""));
				List<string> list2 = new List<string>();
				foreach (Dictionary<string, string> dictionary in list)
				{
					string text = dictionary["entityType"];
					string text2 = dictionary["entityId"];
					string formId = dictionary["formId"];
					string formVer = dictionary["formVer"];
					string dataSet = dictionary["dataSet"];
					if (!string.IsNullOrEmpty(text2) && !string.IsNullOrEmpty(formId) && !string.IsNullOrEmpty(dataSet))
					{
						List<EDoc2Entitymetamap> list3 = new List<EDoc2Entitymetamap>();
						WebsiteUtility.Instance.MetaDataManagement.GetEntityMetaMapByByCondition(WebsiteUtility.CurrentUserToken, text2, text, formId, "0", ref list3);
						// An item is used only when the entity has exactly one map for this form
						// id with strategy "0". Items with zero or several such maps, or with a
						// missing field, add no entry to "message".
						if (list3 != null && list3.Count == 1)
						{
							EDoc2Entitymetamap edoc2Entitymetamap = list3[0];
							string metaRecordId = edoc2Entitymetamap.metaRecordId;
							// Mode "update" rewrites the existing record, so the map keeps its
							// record id. A failed save adds entityId|-2|save form fail. A file
							// notice follows only for strategy 0, whatever the entity type.
							string text3 = FormApi.SaveMetaTypeRecordData(dataSet, formId, formVer, metaRecordId, "update", WebsiteUtility.CurrentUserToken);
							if (string.IsNullOrEmpty(text3))
							{
								list2.Add(text2.ToString() + "|-2|save form fail");
							}
							else
							{
								if (!string.IsNullOrEmpty(edoc2Entitymetamap.metaRecordId) && edoc2Entitymetamap.metaStrategy == 0)
								{
									MetaTypeModel metaType = FormApi.GetMetaType(edoc2Entitymetamap.metaTypeId, "", false);
									string value = string.Empty;
									if (metaType != null)
									{
										value = SR.GetString("opt_Update_MetaData") + metaType.TypeName;
									}
									WebsiteUtility.Instance.MetaDataManagement.MetaFileNotifyMessageEx(WebsiteUtility.CurrentUserToken, edoc2Entitymetamap.entityId, EDoc2NotifyEvent.MODIFY_META, "", value, "");
								}
								list2.Add(text2.ToString() + "|0|ok");
							}
						}
					}
				}
				result["result"] = 0;
				result["message"] = string.Join("###", list2.ToArray());
			}
			catch (Exception ex)
			{
				result["result"] = -1;
				result["message"] = ex.ToString();
			}
		}

		/// <summary>
		/// Deletes a map and then its form record. A missing id returns 1, a map that cannot be
		/// read returns -1, and otherwise the map deletion's status is returned.
		/// </summary>
		protected void DeleteEntityMetaMapEx(Dictionary<string, object> result)
		{
			try
			{
				int num = -1;
				string text = PageHelper.GetFormValue("id", "");
				if (string.IsNullOrEmpty(text))
				{
					result["result"] = 1;
				}
				else
				{
					EDoc2Entitymetamap edoc2Entitymetamap = new EDoc2Entitymetamap();
					if (WebsiteUtility.Instance.MetaDataManagement.GetEntityMetaMapById(WebsiteUtility.CurrentUserToken, text, ref edoc2Entitymetamap) == 0 && edoc2Entitymetamap != null)
					{
						num = WebsiteUtility.Instance.MetaDataManagement.DeleteEntityMetaMapById(WebsiteUtility.CurrentUserToken, text);
						if (num == 0 && !string.IsNullOrEmpty(edoc2Entitymetamap.metaRecordId))
						{
							// The record model is read before the record is deleted, so the notice
							// can still name its type.
							MetaTypeModel metaTypeRecordData = FormApi.GetMetaTypeRecordData(edoc2Entitymetamap.metaTypeId, edoc2Entitymetamap.metaRecordId, "", "");
							bool result2 = FormApi.DeleteMetaTypeRecordData(edoc2Entitymetamap.metaTypeId, edoc2Entitymetamap.metaRecordId, "");
							string value = string.Empty;
							if (metaTypeRecordData != null)
							{
								value = SR.GetString("opt_Delete_MetaData") + metaTypeRecordData.TypeName;
							}
							// A notice needs a successful record deletion and strategy 0. Entity
							// type 1 gets a folder notice and every other type a file notice.
							if (result2 && !string.IsNullOrEmpty(edoc2Entitymetamap.metaRecordId) && edoc2Entitymetamap.metaStrategy == 0)
							{
								if (edoc2Entitymetamap.entityType == 1)
								{
									WebsiteUtility.Instance.MetaDataManagement.MetaFolderNotifyMessageEx(WebsiteUtility.CurrentUserToken, edoc2Entitymetamap.entityId, EDoc2NotifyEvent.MODIFY_METADATA, "", value, "");
								}
								else
								{
									WebsiteUtility.Instance.MetaDataManagement.MetaFileNotifyMessageEx(WebsiteUtility.CurrentUserToken, edoc2Entitymetamap.entityId, EDoc2NotifyEvent.MODIFY_META, "", value, "");
								}
							}
						}
					}
					result["result"] = num;
				}
			}
			catch (Exception ex)
			{
				result["result"] = ex.ToString();
			}
		}

		/// <summary>
		/// Deletes whole forms by meta type id. typeIds is split on "|", every map of each type is
		/// gathered, and the metadata of each distinct entity and type pair is deleted. Each form
		/// is then deleted with isDeleteTable passed through. A failed metadata deletion throws, so
		/// no form is deleted and "result" holds the exception text. A missing typeIds returns -1.
		/// </summary>
		protected void DeleteMetaFormByTypeIdsEx(Dictionary<string, object> result)
		{
			try
			{
				string formValue = PageHelper.GetFormValue("typeIds");
				string formValue2 = PageHelper.GetFormValue("isDeleteTable");
				int num = -1;
				if (string.IsNullOrEmpty(formValue))
				{
					result["result"] = num;
				}
				else
				{
					List<EDoc2Entitymetamap> list = new List<EDoc2Entitymetamap>();
					foreach (string text in formValue.Split('|', StringSplitOptions.None))
					{
						if (!string.IsNullOrEmpty(text))
						{
							List<EDoc2Entitymetamap> list2 = new List<EDoc2Entitymetamap>();
							num = WebsiteUtility.Instance.MetaDataManagement.GetEntityMetaMapByTypeId(WebsiteUtility.CurrentUserToken, text, ref list2);
							if (list2 != null && list2.Count > 0)
							{
								list.AddRange(list2);
							}
						}
					}
					List<string> list3 = new List<string>();
					if (list != null && list.Count > 0)
					{
						// Keys are "entityId|entityType|metaTypeId", and Distinct keeps one
						// deletion per key. For example, maps (5,2,a), (5,2,a) and (7,1,b) give
						// "5|2|a" and "7|1|b".
						list3 = (from m in list
						select m.entityId.ToString() + "|" + m.entityType.ToString() + "|" + m.metaTypeId).Distinct<string>().ToList<string>();
					}
					if (list3 != null && list3.Count > 0)
					{
						foreach (string text2 in list3)
						{
							// Each key is split back into its three parts; the first two must
							// parse as integers.
							if (WebsiteUtility.Instance.MetaDataManagement.DeleteFileMetaDataInfo(WebsiteUtility.CurrentUserToken, int.Parse(text2.Split('|', StringSplitOptions.None)[0]), int.Parse(text2.Split('|', StringSplitOptions.None)[1]), text2.Split('|', StringSplitOptions.None)[2]) != 0)
							{
								throw new Exception("Instance.MetaDataManagement.DeleteFileMetaDataInfo Fail");
							}
						}
					}
					// Reached only when every metadata deletion returned 0.
					foreach (string text3 in formValue.Split('|', StringSplitOptions.None))
					{
						if (!string.IsNullOrEmpty(text3))
						{
							FormApi.DeleteForm(text3, formValue2);
						}
					}
					result["result"] = 0;
				}
			}
			catch (Exception ex)
			{
				result["result"] = ex.ToString();
			}
		}

		/// <summary>
		/// Lists an entity's maps for strategy 0 only.
		/// </summary>
		protected void GetEntityMetaMapList(Dictionary<string, object> result)
		{
			string formValue = PageHelper.GetFormValue("entityType");
			string formValue2 = PageHelper.GetFormValue("entityId");
			List<EDoc2Entitymetamap> list = new List<EDoc2Entitymetamap>();
			int entityMetaMapByentityIdAndType = WebsiteUtility.Instance.MetaDataManagement.GetEntityMetaMapByentityIdAndType(WebsiteUtility.CurrentUserToken, formValue2, formValue, 0, out list);
			result["entityMetaMap"] = list;
			result["result"] = entityMetaMapByentityIdAndType;
		}

		/// <summary>
		/// Returns every map of one meta type with the service status.
		/// </summary>
		protected void GetEntityMetaMapByTypeId(Dictionary<string, object> result)
		{
			string formValue = PageHelper.GetFormValue("typeId", "");
			List<EDoc2Entitymetamap> list = new List<EDoc2Entitymetamap>();
			int entityMetaMapByTypeId = WebsiteUtility.Instance.MetaDataManagement.GetEntityMetaMapByTypeId(WebsiteUtility.CurrentUserToken, formValue, ref list);
			result["entityMetaMap"] = list;
			result["result"] = entityMetaMapByTypeId;
		}

		/// <summary>
		/// Concatenates the maps of all listed types. "result" is the status of the last lookup
		/// made, or -1 when typeIds holds no id.
		/// </summary>
		protected void GetEntityMetaMapByTypeIds(Dictionary<string, object> result)
		{
			try
			{
				string text = (string)base.Context.Request.Form["typeIds"];
				List<EDoc2Entitymetamap> list = new List<EDoc2Entitymetamap>();
				int num = -1;
				if (!string.IsNullOrEmpty(text))
				{
					string[] array = text.Split('|', StringSplitOptions.None);
					for (int i = 0; i < array.Length; i++)
					{
						string typeId = array[i];
						if (!string.IsNullOrEmpty(typeId))
						{
							List<EDoc2Entitymetamap> list2 = new List<EDoc2Entitymetamap>();
							num = WebsiteUtility.Instance.MetaDataManagement.GetEntityMetaMapByTypeId(WebsiteUtility.CurrentUserToken, typeId, ref list2);
							if (list2 != null && list2.Count > 0)
							{
								list.AddRange(list2);
							}
						}
					}
				}
				result["entityMetaMap"] = list;
				result["result"] = num;
			}
			catch (Exception ex)
			{
				result["result"] = ex.ToString();
			}
		}

		/// <summary>
		/// Passes entity type, entity id and type id through as posted text.
		/// </summary>
		protected void GetEntityMetaMapByTypeIdAndEntityId(Dictionary<string, object> result)
		{
			string text = (string)base.Context.Request.Form["entityType"];
			string entityId = (string)base.Context.Request.Form["entityId"];
			string text2 = (string)base.Context.Request.Form["typeId"];
			List<EDoc2Entitymetamap> list = new List<EDoc2Entitymetamap>();
			int entityMetaMapByTypeIdAndEntityId = WebsiteUtility.Instance.MetaDataManagement.GetEntityMetaMapByTypeIdAndEntityId(WebsiteUtility.CurrentUserToken, entityId, text, text2, out list);
			result["entityMetaMap"] = list;
			result["result"] = entityMetaMapByTypeIdAndEntityId;
		}

		/// <summary>
		/// metaStrategy is passed as posted text rather than parsed.
		/// </summary>
		protected void GetEntityMetaMapByCondition(Dictionary<string, object> result)
		{
			string entityType = (string)base.Context.Request.Form["entityType"];
			string entityId = (string)base.Context.Request.Form["entityId"];
			string metaTypeId = (string)base.Context.Request.Form["typeId"];
			string metaStrategy = (string)base.Context.Request.Form["metaStrategy"];
			List<EDoc2Entitymetamap> list = new List<EDoc2Entitymetamap>();
			int entityMetaMapByByCondition = WebsiteUtility.Instance.MetaDataManagement.GetEntityMetaMapByByCondition(WebsiteUtility.CurrentUserToken, entityId, entityType, metaTypeId, metaStrategy, ref list);
			result["entityMetaMap"] = list;
			result["result"] = entityMetaMapByByCondition;
		}

		/// <summary>
		/// Returns an entity's strategy-0 maps with one type model per map, plus the folder object
		/// for entityType "1" or the file object for "2". Other types leave both null. When
		/// isFillMetaAttr is "true", the type models are requested with their attributes.
		/// </summary>
		protected void GetEntityAndMetaMap(Dictionary<string, object> result)
		{
			try
			{
				string formValue = PageHelper.GetFormValue("entityId", "");
				string formValue2 = PageHelper.GetFormValue("entityType", "");
				string isFillMetaAttr = PageHelper.GetFormValue("isFillMetaAttr", "false");
				// Both ids are required. Their absence is reported as text under "result" rather
				// than as a code.
				if (string.IsNullOrEmpty(formValue2) || string.IsNullOrEmpty(formValue))
				{
					result["result"] = "entityType or entityId IsNullOrEmpty";
					return;
				}
				IEDoc2Folder edoc2Folder = null;
				IEDoc2File edoc2File = null;
				// The entity id must parse as an integer; otherwise the catch returns the
				// exception text.
				if (formValue2 == "1")
				{
					WebsiteUtility.Instance.DocumentManagement.GetFolderById(int.Parse(formValue), out edoc2Folder);
				}
				else if (formValue2 == "2")
				{
					WebsiteUtility.Instance.DocumentManagement.GetFileById(int.Parse(formValue), out edoc2File);
				}
				List<EDoc2Entitymetamap> list = new List<EDoc2Entitymetamap>();
				int entityMetaMapByentityIdAndType = WebsiteUtility.Instance.MetaDataManagement.GetEntityMetaMapByentityIdAndType(WebsiteUtility.CurrentUserToken, formValue, formValue2, 0, out list);
				List<MetaTypeModel> MetaTypeModelList = new List<MetaTypeModel>();
				list.ForEach(delegate(EDoc2Entitymetamap map)
				{
					MetaTypeModelList.Add(FormApi.GetMetaType(map.metaTypeId, "", isFillMetaAttr == "true"));
				});
				result["entityType"] = formValue2;
				result["entityId"] = formValue;
				result["entityMetaMap"] = list;
				result["metaTypeModelList"] = MetaTypeModelList;
				result["edoc2Folder"] = edoc2Folder;
				result["edoc2File"] = edoc2File;
				result["result"] = entityMetaMapByentityIdAndType;
			}
			catch (Exception ex)
			{
				result["result"] = ex.ToString();
			}
		}

		/// <summary>
		/// Always treats the entity as a file (type "2"). It returns only the first map's record id
		/// and map id, if there is a map. operatorId must name a user, or the catch returns the
		/// exception text.
		/// </summary>
		protected void GetEntityAndMetaMapOcr(Dictionary<string, object> result)
		{
			try
			{
				string formValue = PageHelper.GetFormValue("entityId", "");
				int operatorId = Convert.ToInt32(PageHelper.GetRequestValue("operatorId"));
				string account = WebsiteUtility.Instance.OrgnizationManagement.GetUserBasicInfo(operatorId).Account;
				string token = WebsiteUtility.CurrentUserToken;
				List<EDoc2Entitymetamap> list = new List<EDoc2Entitymetamap>();
				int entityMetaMapByentityIdAndType = WebsiteUtility.Instance.MetaDataManagement.GetEntityMetaMapByentityIdAndType(token, formValue, "2", 0, out list);
				result["entityType"] = 2;
				result["entityId"] = formValue;
				if (list.Count > 0)
				{
					result["metaRecordId"] = list[0].metaRecordId;
					result["metaId"] = list[0].id;
				}
				result["result"] = entityMetaMapByentityIdAndType;
			}
			catch (Exception ex)
			{
				result["result"] = ex.ToString();
			}
		}

		/// <summary>
		/// For each id in the comma-separated entityIds, builds the entity's maps and type models,
		/// merged with the strategy maps its parent folder chain imposes. It also returns one
		/// shared "strategyMetaData" entry. Folders or files that cannot be found are skipped. The
		/// entries end sorted by entityName, and each entity's maps are ordered forced-first, then
		/// by type id.
		/// </summary>
		protected void GetEntityAndMetaMapForBatch(Dictionary<string, object> result)
		{
			try
			{
				// Empty segments, for example from a trailing comma, are skipped in the loop
				// below.
				string[] array = PageHelper.GetFormValue("entityIds", "").Split(',', StringSplitOptions.None);
				string formValue = PageHelper.GetFormValue("entityType", "");
				string isFillMetaAttr = PageHelper.GetFormValue("isFillMetaAttr", "false");
				string text = PageHelper.GetFormValue("operateType", "view");
				string metaMapId = PageHelper.GetFormValue("metaMapId", "");
				string formValue2 = PageHelper.GetFormValue("metaStrategy", "0");
				List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
				Dictionary<string, object> dictionary = new Dictionary<string, object>();
				List<EDoc2Entitymetamap> list2 = new List<EDoc2Entitymetamap>();
				List<MetaTypeModel> strategyMetaTypeModelList = new List<MetaTypeModel>();
				foreach (string text2 in array)
				{
					if (!string.IsNullOrEmpty(text2))
					{
						Dictionary<string, object> dictionary2 = new Dictionary<string, object>();
						IEDoc2Folder edoc2Folder = null;
						IEDoc2File edoc2File = null;
						string value = "";
						if (formValue == "1")
						{
							WebsiteUtility.Instance.DocumentManagement.GetFolderById(int.Parse(text2), out edoc2Folder);
							if (edoc2Folder == null)
							{
								continue;
							}
							value = edoc2Folder.FolderName;
						}
						else if (formValue == "2")
						{
							WebsiteUtility.Instance.DocumentManagement.GetFileById(int.Parse(text2), out edoc2File);
							if (edoc2File == null)
							{
								continue;
							}
							value = edoc2File.FileName;
						}
						List<EDoc2Entitymetamap> list3 = new List<EDoc2Entitymetamap>();
						List<MetaTypeModel> MetaTypeModelList = new List<MetaTypeModel>();
						// metaStrategy must parse as an integer, or the whole call ends in the
						// catch.
						int entityMetaMapByentityIdAndType = WebsiteUtility.Instance.MetaDataManagement.GetEntityMetaMapByentityIdAndType(WebsiteUtility.CurrentUserToken, text2, formValue, int.Parse(formValue2), out list3);
						// In "setting" mode with a metaMapId, each entity's own maps are narrowed
						// to that one map before merging.
						if (text == "setting" && !string.IsNullOrEmpty(metaMapId) && list3.Count > 0)
						{
							list3 = (from map in list3
							where map.id == metaMapId
							select map).ToList<EDoc2Entitymetamap>();
						}
						list3.ForEach(delegate(EDoc2Entitymetamap map)
						{
							MetaTypeModelList.Add(FormApi.GetMetaType(map.metaTypeId, "", isFillMetaAttr == "true"));
						});
						// Strategy maps are resolved through GetMetaDataTactic until one entity
						// yields a non-empty list. After that, the same list serves every later
						// entity, even one under a different parent folder.
						if (list2 == null || list2.Count == 0)
						{
							this.GetMetaDataTactic(formValue, text2, edoc2File, edoc2Folder, out list2);
							if (list2 != null && list2.Count > 0)
							{
								list2.ForEach(delegate(EDoc2Entitymetamap map)
								{
									strategyMetaTypeModelList.Add(FormApi.GetMetaType(map.metaTypeId, "", isFillMetaAttr == "true"));
								});
								// Forced maps come first, and ties are ordered by meta type id.
								list2 = (from map in list2
								orderby map.isForce descending
								select map).ThenBy((EDoc2Entitymetamap map) => map.metaTypeId).ToList<EDoc2Entitymetamap>();
								// The shared strategy entry is filled from the first non-empty
								// strategy list, unless defaults were stored earlier.
								if (dictionary.Count == 0)
								{
									dictionary["entityType"] = list2[0].entityType.ToString();
									dictionary["entityId"] = list2[0].entityId.ToString();
									dictionary["strategyMetaMap"] = list2;
									dictionary["strategyMetaTypeModelList"] = strategyMetaTypeModelList;
								}
							}
						}
						// If nothing has been stored yet, defaults are stored: this entity's
						// parent folder as a type "1" entity, with null maps. A strategy found for
						// a later entity then no longer replaces them.
						if (dictionary.Count == 0)
						{
							dictionary["entityType"] = "1";
							if (edoc2Folder != null)
							{
								dictionary["entityId"] = edoc2Folder.ParentFolderId.ToString();
							}
							else if (edoc2File != null)
							{
								dictionary["entityId"] = edoc2File.ParentFolderId.ToString();
							}
							dictionary["strategyMetaMap"] = null;
							dictionary["strategyMetaTypeModelList"] = null;
						}
						// An entity without its own maps takes the strategy list itself, along
						// with one model per strategy map.
						if (list3.Count == 0)
						{
							list3 = list2;
							list3.ForEach(delegate(EDoc2Entitymetamap map)
							{
								MetaTypeModelList.Add(FormApi.GetMetaType(map.metaTypeId, "", isFillMetaAttr == "true"));
							});
						}
						else
						{
							// Otherwise, strategy maps of types the entity lacks are appended.
							// Each map whose type the strategy also has copies the strategy's
							// isForce.
							list3 = this.GetNewListMetaMap(list3, list2);
							for (int i = 0; i < list3.Count; i++)
							{
								bool flag = false;
								if (this.ExistEntityMap(list2, list3[i], out flag))
								{
									list3[i].isForce = flag;
								}
								// A model is added only for a type not yet present, so each
								// appended strategy type gets one model.
								if (!MetaTypeModelList.Exists((MetaTypeModel x) => x.TypeId == list3[i].metaTypeId))
								{
									MetaTypeModelList.Add(FormApi.GetMetaType(list3[i].metaTypeId, "", isFillMetaAttr == "true"));
								}
							}
						}
						list3 = (from map in list3
						orderby map.isForce descending
						select map).ThenBy((EDoc2Entitymetamap map) => map.metaTypeId).ToList<EDoc2Entitymetamap>();
						dictionary2["entityType"] = formValue;
						dictionary2["entityId"] = text2;
						dictionary2["entityName"] = value;
						dictionary2["entityMetaMap"] = list3;
						dictionary2["metaTypeModelList"] = MetaTypeModelList;
						dictionary2["edoc2Folder"] = edoc2Folder;
						dictionary2["edoc2File"] = edoc2File;
						dictionary2["result"] = entityMetaMapByentityIdAndType;
						list.Add(dictionary2);
					}
				}
				// The names are compared as strings, so entities end in name order.
				list = (from d1 in list
				orderby d1["entityName"]
				select d1).ToList<Dictionary<string, object>>();
				result["entityMetaDataList"] = list;
				result["strategyMetaData"] = dictionary;
				result["result"] = 0;
			}
			catch (Exception ex)
			{
				result["result"] = ex.ToString();
			}
		}

		/// <summary>
		/// Appends to listMap, in place, each strategy map whose meta type listMap lacks, and
		/// returns the same list object. For example, own types [A] and strategy types [A, B] give
		/// [A, B], with B being the strategy's own map object.
		/// </summary>
		private List<EDoc2Entitymetamap> GetNewListMetaMap(List<EDoc2Entitymetamap> listMap, List<EDoc2Entitymetamap> strategyMetaMap)
		{
			foreach (EDoc2Entitymetamap map in strategyMetaMap)
			{
				if (!listMap.Exists((EDoc2Entitymetamap x) => x.metaTypeId == map.metaTypeId))
				{
					listMap.Add(map);
				}
			}
			return listMap;
		}

		/// <summary>
		/// Finds the first map in list with the same meta type and reports its isForce. Returns
		/// false, with isForce false, when no map matches.
		/// </summary>
		private bool ExistEntityMap(List<EDoc2Entitymetamap> list, EDoc2Entitymetamap map, out bool Isforce)
		{
			bool result = false;
			Isforce = false;
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i].metaTypeId == map.metaTypeId)
				{
					Isforce = list[i].isForce;
					result = true;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// True when list holds a model with the same TypeId as map.
		/// </summary>
		private bool ExistMetaTypeMode(List<MetaTypeModel> list, MetaTypeModel map)
		{
			bool result = false;
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i].TypeId == map.TypeId)
				{
					result = true;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Starts the strategy search at the entity's parent: for type "1" the folder's parent
		/// folder, for type "2" the file's parent folder. Other types, or a null object, leave the
		/// list empty without any search.
		/// </summary>
		protected void GetMetaDataTactic(string entityType, string entityId, IEDoc2File edoc2File, IEDoc2Folder edoc2Folder, out List<EDoc2Entitymetamap> listMetaMap)
		{
			int num = -1;
			listMetaMap = new List<EDoc2Entitymetamap>();
			if (entityType == "1" && edoc2Folder != null)
			{
				num = edoc2Folder.ParentFolderId;
			}
			else if (entityType == "2" && edoc2File != null)
			{
				num = edoc2File.ParentFolderId;
			}
			if (num > -1)
			{
				this.GetEntityMetaTypes(num, int.Parse(entityType), out listMetaMap);
			}
		}

		/// <summary>
		/// Collects the meta maps that a folder and its ancestors impose on entities of the given
		/// type. At each level of the folder's path, object-type records are matched to the
		/// folder's maps by MetaMapId. The starting folder's matches always count; an ancestor's
		/// count only when bit 4 of ObjData is set. The nearest level wins for each meta type, and
		/// every added map is marked forced. Returns the status of the last object-type query.
		/// </summary>
		public int GetEntityMetaTypes(int folderId, int entityType, out List<EDoc2Entitymetamap> eDoc2Entitymetamap)
		{
			eDoc2Entitymetamap = new List<EDoc2Entitymetamap>();
			int num = 0;
			IEDoc2Folder edoc2Folder;
			num = WebsiteUtility.Instance.DocumentManagement.GetFolderById(folderId, out edoc2Folder);
			if (num != 0)
			{
				return num;
			}
			// A path such as "1\5\9\" loses its trailing backslash and splits into ["1","5","9"].
			// The loop below reverses it into [9, 5, 1], so the nearest folder comes first. Every
			// segment must be an integer.
			string[] array = (edoc2Folder.FolderPath.EndsWith("\\") ? edoc2Folder.FolderPath.Remove(edoc2Folder.FolderPath.Length - 1) : edoc2Folder.FolderPath).Split('\\', StringSplitOptions.None);
			int[] array2 = new int[array.Length];
			for (int i = array2.Length - 1; i >= 0; i--)
			{
				array2[array2.Length - i - 1] = int.Parse(array[i]);
			}
			int[] array3 = array2;
			for (int j = 0; j < array3.Length; j++)
			{
				int num2 = array3[j];
				List<IEDoc2MetaObjType> list2 = new List<IEDoc2MetaObjType>();
				// The first argument is 4 for files and 9 for other entity types; num2 selects the
				// folder level being read.
				num = WebsiteUtility.Instance.EDoc2MetaDataManagement.GetMetaObjTypes((entityType == 2) ? 4 : 9, num2, ref list2);
				if (list2.Count > 0)
				{
					List<EDoc2Entitymetamap> eDoc2EntitymetamapTemp = new List<EDoc2Entitymetamap>();
					// Maps are read with entity type "1" because they belong to the folder, and
					// entityType is passed as the strategy. This matches AddMetaObjTypeAndMap,
					// which stores strategy 2 for objType 4 and 1 otherwise.
					WebsiteUtility.Instance.MetaDataManagement.GetEntityMetaMapByentityIdAndType(WebsiteUtility.CurrentUserToken, num2.ToString(), "1", entityType, out eDoc2EntitymetamapTemp);
					for (int i = 0; i < eDoc2EntitymetamapTemp.Count; i++)
					{
						foreach (IEDoc2MetaObjType iedoc2MetaObjType in list2)
						{
							if (iedoc2MetaObjType.MetaMapId == eDoc2EntitymetamapTemp[i].id)
							{
								// Bit 8 of ObjData sets isForce on the candidate, but an added map
								// is then set to true either way.
								eDoc2EntitymetamapTemp[i].isForce = ((iedoc2MetaObjType.ObjData & 8) == 8);
								// num2 differs from folderId only at ancestor levels. The starting
								// folder's own maps are taken without the bit-4 test.
								if (num2 != folderId)
								{
									if ((iedoc2MetaObjType.ObjData & 4) == 4 && !eDoc2Entitymetamap.Exists((EDoc2Entitymetamap x) => x.metaTypeId == eDoc2EntitymetamapTemp[i].metaTypeId))
									{
										EDoc2Entitymetamap item = eDoc2EntitymetamapTemp[i];
										item.isForce = true;
										// Each added map takes entityId and entityType from the
										// first map added, so all results carry the same entity
										// fields.
										if (eDoc2Entitymetamap.Count > 0)
										{
											item.entityId = eDoc2Entitymetamap[0].entityId;
											item.entityType = eDoc2Entitymetamap[0].entityType;
										}
										eDoc2Entitymetamap.Add(item);
									}
								}
								else if (!eDoc2Entitymetamap.Exists((EDoc2Entitymetamap x) => x.metaTypeId == eDoc2EntitymetamapTemp[i].metaTypeId))
								{
									EDoc2Entitymetamap item2 = eDoc2EntitymetamapTemp[i];
									item2.isForce = true;
									if (eDoc2Entitymetamap.Count > 0)
									{
										item2.entityId = eDoc2Entitymetamap[0].entityId;
										item2.entityType = eDoc2Entitymetamap[0].entityType;
									}
									eDoc2Entitymetamap.Add(item2);
								}
							}
						}
					}
				}
			}
			// On a failed folder read the method returns early; otherwise num holds the status of
			// the last object-type query.
			return num;
		}

		/// <summary>
		/// Lists a folder's object-type records for objType, with their ids, flags and map ids.
		/// fldId and objType must parse as integers. "metaObjTypes" and "isForce" are written only
		/// when the service returns 0.
		/// </summary>
		protected void GetFldMetaTypesAndAttr(Dictionary<string, object> result)
		{
			string formValue = PageHelper.GetFormValue("fldId", "");
			string formValue2 = PageHelper.GetFormValue("objType", "");
			string formValue3 = PageHelper.GetFormValue("isFillMetaAttr", "");
			bool flag = false;
			IEDoc2Folder edoc2Folder = null;
			int folderById = WebsiteUtility.Instance.DocumentManagement.GetFolderById(WebsiteUtility.CurrentUserToken, int.Parse(formValue), out edoc2Folder);
			if (edoc2Folder != null)
			{
				List<IEDoc2MetaObjType> list = new List<IEDoc2MetaObjType>();
				bool flag2 = false;
				folderById = WebsiteUtility.Instance.EDoc2FolderManagement.GetFolderMetaTypesAndValues(int.Parse(formValue), int.Parse(formValue2), ref list, flag, ref flag2);
				if (folderById == 0)
				{
					List<Dictionary<string, object>> list2 = new List<Dictionary<string, object>>();
					foreach (IEDoc2MetaObjType iedoc2MetaObjType in list)
					{
						_ = iedoc2MetaObjType.EDoc2MetaValueList;
						Dictionary<string, object> dictionary = new Dictionary<string, object>();
						dictionary["objData"] = iedoc2MetaObjType.ObjData;
						dictionary["objId"] = iedoc2MetaObjType.ObjId;
						dictionary["objType"] = iedoc2MetaObjType.ObjType;
						dictionary["typeId"] = iedoc2MetaObjType.TypeId;
						dictionary["metaMapId"] = iedoc2MetaObjType.MetaMapId;
						// isForce starts from the flag the service returned and is set to true by
						// bit 8 on any record. It is never reset to false here.
						if ((iedoc2MetaObjType.ObjData & 8) == 8)
						{
							flag2 = true;
						}
						dictionary["isPrevInherit"] = false;
						// isPrevInherit is set per record, true when ObjData has bit 64.
						if ((iedoc2MetaObjType.ObjData & 64) == 64)
						{
							dictionary["isPrevInherit"] = true;
						}
						MetaTypeModel value = null;
						// Type models are fetched without their attributes, and only when
						// isFillMetaAttr is "true"; otherwise "metaAttrValues" is null.
						if (formValue3 == "true")
						{
							value = FormApi.GetMetaType(iedoc2MetaObjType.TypeId, "", false);
						}
						dictionary["metaAttrValues"] = value;
						list2.Add(dictionary);
					}
					result["metaObjTypes"] = list2;
					result["isForce"] = flag2;
				}
			}
			result["result"] = folderById;
		}

		protected void GetMetaTypeModelList(Dictionary<string, object> result)
		{
			try
			{
				string text = PageHelper.GetFormValue("entityType", "");
				string entityId = PageHelper.GetFormValue("entityId", "");
				string isFillMetaAttr = PageHelper.GetFormValue("isFillMetaAttr", "false");
				List<EDoc2Entitymetamap> list = new List<EDoc2Entitymetamap>();
				int entityMetaMapByentityIdAndType = WebsiteUtility.Instance.MetaDataManagement.GetEntityMetaMapByentityIdAndType(WebsiteUtility.CurrentUserToken, entityId, text, 0, out list);
				List<MetaTypeModel> MetaTypeModelList = new List<MetaTypeModel>();
				list.ForEach(delegate(EDoc2Entitymetamap map)
				{
					MetaTypeModelList.Add(FormApi.GetMetaType(map.metaTypeId, "", isFillMetaAttr == "true"));
				});
				result["entityType"] = text;
				result["entityId"] = entityId;
				result["entityMetaMap"] = list;
				result["metaTypeModelList"] = MetaTypeModelList;
				result["result"] = entityMetaMapByentityIdAndType;
			}
			catch (Exception ex)
			{
				result["result"] = ex.ToString();
			}
		}

		protected void DeleteEntityMetaMapByCondition(Dictionary<string, object> result)
		{
			try
			{
				string text = PageHelper.GetFormValue("entityType", "");
				string entityId = PageHelper.GetFormValue("entityId", "");
				string text2 = PageHelper.GetFormValue("metaTypeId", "");
				List<EDoc2Entitymetamap> list = new List<EDoc2Entitymetamap>();
				WebsiteUtility.Instance.MetaDataManagement.GetEntityMetaMapByTypeIdAndEntityId(WebsiteUtility.CurrentUserToken, entityId, text, text2, out list);
				int relult = -1;
				if (list != null && list.Count > 0)
				{
					list.ForEach(delegate(EDoc2Entitymetamap item)
					{
						EDoc2Entitymetamap stragerMap = item;
						relult = WebsiteUtility.Instance.MetaDataManagement.DeleteEntityMetaMapById(WebsiteUtility.CurrentUserToken, stragerMap.id);
						if (relult == 0 && !string.IsNullOrEmpty(stragerMap.metaRecordId))
						{
							FormApi.DeleteMetaTypeRecordData(stragerMap.metaTypeId, stragerMap.metaRecordId, "");
						}
					});
				}
				result["result"] = relult;
			}
			catch (Exception ex)
			{
				result["result"] = ex.ToString();
			}
		}

		/// <summary>
		/// Attaches a meta type to a folder object. It returns 3 when the object already has five
		/// or more types, and 2 when a map already exists for this folder, type and strategy.
		/// Otherwise it inserts a map with no record, then the object-type record, both sharing one
		/// new GUID. The strategy is 2 for objType 4 and 1 otherwise. "metaMapId" is returned
		/// whenever neither refusal applies, even when a later step fails.
		/// </summary>
		public void AddMetaObjTypeAndMap(Dictionary<string, object> result)
		{
			int objId = Convert.ToInt32(base.Context.Request.Form["objId"]);
			int objType = Convert.ToInt32(base.Context.Request.Form["objType"]);
			string text = (string)base.Context.Request.Form["metaType"];
			int num = 0;
			string text2 = Guid.NewGuid().ToString();
			EDoc2MetaObjType edoc2MetaObjType = new EDoc2MetaObjType
			{
				TypeId = text,
				ObjType = objType,
				ObjId = objId,
				ObjData = 0,
				IsDel = 0,
				MetaMapId = text2
			};
			List<IEDoc2MetaObjType> list = new List<IEDoc2MetaObjType>();
			bool flag = false;
			num = WebsiteUtility.Instance.EDoc2FolderManagement.GetFolderMetaTypesAndValues(objId, objType, ref list, false, ref flag);
			// The limit applies only when the count query itself returns 0.
			if (num == 0 && list.Count >= 5)
			{
				result["result"] = 3;
				return;
			}
			List<EDoc2Entitymetamap> list2 = new List<EDoc2Entitymetamap>();
			// The duplicate check uses the same strategy text, "2" or "1", that the insert below
			// stores as a number.
			WebsiteUtility.Instance.MetaDataManagement.GetEntityMetaMapByByCondition(WebsiteUtility.CurrentUserToken, objId.ToString(), "1", text, (objType == 4) ? "2" : "1", ref list2);
			if (list2 != null && list2.Count > 0)
			{
				result["result"] = 2;
				return;
			}
			num = WebsiteUtility.Instance.MetaDataManagement.InsertEntityMetaMap(WebsiteUtility.CurrentUserToken, text2, 1, objId, text, "", (objType == 4) ? 2 : 1);
			if (num == 0)
			{
				// The object-type record is created only after the map insert succeeds, because
				// GetEntityMetaTypes pairs the two through this shared id.
				num = WebsiteUtility.Instance.EDoc2MetaDataManagement.CreateDocMetaData(WebsiteUtility.CurrentUserToken, edoc2MetaObjType);
			}
			result["metaMapId"] = text2;
			result["result"] = num;
		}

		/// <summary>
		/// Removes the folder's metadata of this type first, then the map named by metaMapId, then
		/// its form record. A failed metadata removal skips the rest. A map that cannot be read is
		/// skipped while "result" stays 0.
		/// </summary>
		public void DeleteMetaObjTypeAndMap(Dictionary<string, object> result)
		{
			int objId = Convert.ToInt32(base.Context.Request.Form["objId"]);
			int objType = Convert.ToInt32(base.Context.Request.Form["objType"]);
			string text = (string)base.Context.Request.Form["metaType"];
			string formValue = (string)base.Context.Request.Form["metaMapId"];
			int num = 0;
			// The metadata removal uses MetaRange.File whatever objType is.
			num = WebsiteUtility.Instance.EDoc2MetaDataManagement.DeleteMetadata(WebsiteUtility.CurrentUserToken, objType, objId, text, MetaRange.File);
			if (num == 0)
			{
				EDoc2Entitymetamap edoc2Entitymetamap = new EDoc2Entitymetamap();
				if (WebsiteUtility.Instance.MetaDataManagement.GetEntityMetaMapById(WebsiteUtility.CurrentUserToken, formValue, ref edoc2Entitymetamap) == 0 && edoc2Entitymetamap != null)
				{
					num = WebsiteUtility.Instance.MetaDataManagement.DeleteEntityMetaMapById(WebsiteUtility.CurrentUserToken, formValue);
					if (num == 0 && !string.IsNullOrEmpty(edoc2Entitymetamap.metaRecordId))
					{
						FormApi.DeleteMetaTypeRecordData(edoc2Entitymetamap.metaTypeId, edoc2Entitymetamap.metaRecordId, "");
					}
				}
			}
			result["result"] = num;
		}

		/// <summary>
		/// "metaAttrList" is a JSON string rather than a list, and "result" is always 0, whatever
		/// the service returned.
		/// </summary>
		protected void GetAllMetaAttrByTypeId(Dictionary<string, object> result)
		{
			List<IEDoc2MetaAttr> list;
			string formId = (string)base.Context.Request.Form["typeId"];
			WebsiteUtility.Instance.MetaDataManagement.GetAllMetaAttrByTypeId(WebsiteUtility.CurrentUserToken, formId, out list);
			result["metaAttrList"] = JsonConvert.SerializeObject(list);
			result["result"] = 0;
		}

		/// <summary>
		/// Returns the form records of an entity's strategy-0 maps as type models. Records that
		/// cannot be read are left out.
		/// </summary>
		protected void GetFileMetaDataList(Dictionary<string, object> result)
		{
			List<MetaTypeModel> list = new List<MetaTypeModel>();
			string text = PageHelper.GetFormValue("token", "");
			string reObjId = PageHelper.GetFormValue("fileId", "");
			string text2 = PageHelper.GetFormValue("fileType", "");
			List<EDoc2Entitymetamap> list2;
			// The token posted in the form drives this map lookup; the current user's token is
			// used to read each record.
			int entityMetaMapByentityIdAndType = WebsiteUtility.Instance.MetaDataManagement.GetEntityMetaMapByentityIdAndType(text, reObjId, text2, 0, out list2);
			if (list2 != null && list2.Count > 0)
			{
				// Forced maps come first and ties are ordered by meta type id, so records keep
				// that order in "metaData".
				list2 = (from map in list2
				orderby map.isForce descending
				select map).ThenBy((EDoc2Entitymetamap map) => map.metaTypeId).ToList<EDoc2Entitymetamap>();
				foreach (EDoc2Entitymetamap edoc2Entitymetamap in list2)
				{
					MetaTypeModel metaTypeRecordData = FormApi.GetMetaTypeRecordData(edoc2Entitymetamap.metaTypeId, edoc2Entitymetamap.metaRecordId, "", WebsiteUtility.CurrentUserToken);
					if (metaTypeRecordData != null)
					{
						list.Add(metaTypeRecordData);
					}
				}
			}
			result["metaData"] = list;
			result["result"] = entityMetaMapByentityIdAndType;
		}
	}
}
