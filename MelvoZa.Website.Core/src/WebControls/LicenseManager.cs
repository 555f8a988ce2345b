/*
 * Two license checks, both reading SystemManager.LicenseInfo. ActivateLicense fetches a signature
 * from an activation URL, hands it to SystemManagement.UpdateLicense, and maps the outcome to a
 * result string. The static CheckFuncLicense maps a function id to the license module or capacity
 * it needs and returns LicenseControl when that is missing; any other id passes.
 */
using System;
using System.Collections.Generic;
using MelvoZa.Common;
using System.Web;
using MelvoZa.Dto;
using MelvoZa.Dto.Org;
using MelvoZa.Data;
using MelvoZa.Core;
using MelvoZa.Watermark;
using System.Configuration;
using MelvoZa.AppService;
using Newtonsoft.Json;

namespace MelvoZa.Website.WebControls
{
	/// <summary>
	/// 授权管理控件
	/// </summary>
	public class LicenseManager : RichClientControl
	{
		private void ActivateLicense(Dictionary<string, object> result)
		{
			string sn = Convert.ToString(Context.Request.Form["license"]);

			LicenseInfo licenseInfo = SystemManager.LicenseInfo;
			Dictionary<string, string> parameters = new Dictionary<string, string>();
			parameters["sn"] = sn;
			parameters["pc"] = licenseInfo.MachineCode;
			parameters["vn"] = "4";
			WebsiteRequest request = new WebsiteRequest("");
			// The URL comes from the appSettings key and falls back to a built-in default when it
			// is blank.
			string url = System.Configuration.ConfigurationSettings.AppSettings["MelvoZa.OnlineActivateUrl"];
			if(string.IsNullOrEmpty(url))
            {
				url = "http://crm.vendor.example/Support/OnlineActivateV4.aspx";
            }
			// The response body is taken as the signature; UpdateLicense can change licenseInfo
			// through ref.
			string signature = request.Get(url, false);
			int retCode = WebsiteUtility.Instance.SystemManagement.UpdateLicense(WebsiteUtility.CurrentUserToken, signature, ref licenseInfo);

			// VerifiedOk is checked before retCode: when it is set, "BeUsed" is returned and the
			// switch is skipped.
			if(licenseInfo.VerifiedOk)
			{
				result["result"] = "BeUsed";
				return;
			}

			// Only success also returns licenseInfo; 2401 gives "NoClientVDriver" and every other
			// code gives "InvalidSn".
			switch(retCode)
			{
				case MsgCenterResult.OperationSuccess:
					result["result"] = "ActivateSuccess";
					result["licenseInfo"]= licenseInfo;
					break;
				case 2401:
					result["result"] = "NoClientVDriver";
					break;
				default:
					result["result"] = "InvalidSn";
					break;
			}
		}

		/// <summary>
		/// 根据功能ID检查许可证
		/// </summary>
		/// <param name="funcId">功能ID</param>
		/// <returns>
		/// 0: 成功, 
		/// 2402: 许可证控制
		/// </returns>
		public static int CheckFuncLicense(int funcId)
		{
			// An id that matches no branch falls through to OperationSuccess, so it is never
			// restricted.
			LicenseInfo licenseInfo = SystemManager.LicenseInfo;

			if(funcId == 1003)
			{
				if(!licenseInfo.IsModuleEnable("MetaData"))
				{
					return MsgCenterResult.LicenseControl;
				}
			}
			else if(funcId == 2005)
			{
				if(!licenseInfo.IsModuleEnable("PermTemplate"))
				{
					return MsgCenterResult.LicenseControl;
				}
			}
			else if(funcId == 2006)
			{
				// Id 2006 depends on the storage server count, not a module flag: a count of zero
				// blocks it.
				if(licenseInfo.MaxStorageServers == 0)
				{
					return MsgCenterResult.LicenseControl;
				}
			}
			else if((funcId == 2009) || (funcId == 2013))
			{
				if(!licenseInfo.IsModuleEnable("PreviewBasic"))
				{
					return MsgCenterResult.LicenseControl;
				}
			}
			else if(funcId == 2018)
			{
				if(!licenseInfo.IsModuleEnable("ContentAnalyze"))
				{
					return MsgCenterResult.LicenseControl;
				}
			}
			else if(funcId == 2014)
			{
				if(!licenseInfo.IsModuleEnable("FullTextSearch"))
				{
					return MsgCenterResult.LicenseControl;
				}
			}
			else if ((funcId == 4004) || (funcId == 4005))
			{
				if (!licenseInfo.IsModuleEnable("LogArchive"))
				{
					return MsgCenterResult.LicenseControl;
				}
			}
			else if((funcId >= 5000) && (funcId <= 5999) && (!licenseInfo.IsModuleEnable("Report")))
			{
				return MsgCenterResult.LicenseControl;
			}
			else if(funcId == 6001
				|| funcId == 6002
				|| funcId == 6100
				|| funcId == 6003
				|| funcId == 6004)
			{
				// && binds tighter than ||, so this blocks when neither Workflow nor
				// DocControlProcess is enabled, or when GetWfType() is 1 and the id is 6001,
				// whatever the modules; 6002 with only Workflow passes.
				if(!licenseInfo.IsModuleEnable("Workflow") && !licenseInfo.IsModuleEnable("DocControlProcess") || (WebsiteUtility.GetWfType() == 1 && funcId == 6001))
				{
					return MsgCenterResult.LicenseControl;
				}
			}
			else if(funcId == 7001 ||
					funcId == 7002 ||
					funcId == 7003 ||
					funcId == 7004 ||
					funcId == 9001 ||
					funcId == 9002)
			{
				if(!licenseInfo.IsModuleEnable("Portal"))
				{
					return MsgCenterResult.LicenseControl;
				}
			}
			else if(funcId == 8001 ||
					funcId == 8002 ||
					funcId == 8003)
			{
				if(!licenseInfo.IsModuleEnable("OCR"))
				{
					return MsgCenterResult.LicenseControl;
				}
			}
			else if(funcId == 4007)
			{
				if (!licenseInfo.IsModuleEnable("CustomEvent"))
				{
					return MsgCenterResult.LicenseControl;
				}
			}
			else if (funcId == 2019 || funcId == 2020)
			{
				if (!licenseInfo.IsModuleEnable("PermSecLevel"))
				{
					return MsgCenterResult.LicenseControl;
				}
			}
			else if (funcId == 4009 || funcId == 2050 || funcId == 2051)
			{
				if (!licenseInfo.IsModuleEnable("federalSynchronization"))
				{
					return MsgCenterResult.LicenseControl;
				}
			}
			return MsgCenterResult.OperationSuccess;
		}
	}
}
