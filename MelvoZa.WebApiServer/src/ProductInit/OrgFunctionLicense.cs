/*
 * Decides, per product type, whether a function code appears on that product's fixed list of
 * administration functions. IsModuleEnable lower-cases the product type and picks the ERMS, EDRMS
 * or InWriter list; other types have no list. It passes the list to ModuleEnable, which searches
 * the comma-terminated string for the name. ProductInfoInit.UpdateFunction calls it for each child
 * function and grants the new admin group only those for which it returns false, plus any under
 * func_code_inbiz_manage.
 */
using System;
using System.Linq;
using System.Text;
using MelvoZa.Dto.Org;

namespace MelvoZa.WebApiServer.ProductInit
{
    /// <summary>
    /// 功能模块授权
    /// </summary>
    public static class OrgFunctionLicense
    {
        /// <summary>
        /// The ERMS list, rebuilt on every call; each entry, including the last, ends with a comma
        /// because ModuleEnable looks for the function name followed by a comma.
        /// </summary>
        private static string GetErmsEnable()
        {
            StringBuilder sb_ErmsEnable = new StringBuilder();
            sb_ErmsEnable.Append("pi_admin_doc_DocumentTemplate,");
            sb_ErmsEnable.Append("pi_admin_allshare,");
            sb_ErmsEnable.Append("pi_admin_sys_publicshmanage,");
            sb_ErmsEnable.Append("pi_admin_notify_manager,");
            sb_ErmsEnable.Append("pi_admin_sys_meta_name,");
            sb_ErmsEnable.Append("pi_admin_alllock,");
            sb_ErmsEnable.Append("pi_admin_purge_name,");
            sb_ErmsEnable.Append("pi_admin_smartlabel-management,");
            sb_ErmsEnable.Append("pi_admin_doc_ocrtype_name,");
            sb_ErmsEnable.Append("pi_admin_doc_ocrtask_name,");
            sb_ErmsEnable.Append("pi_admin_uploadManager,");
            sb_ErmsEnable.Append("pi_admin_index_fix_name,");
            sb_ErmsEnable.Append("pi_admin_sys_localControl,");
            sb_ErmsEnable.Append("pi_admin_scan_acquisition_strategy_name,");
            sb_ErmsEnable.Append("pi_admin_scan_collection_record_name,");
            sb_ErmsEnable.Append("ActivitiProcessManage,");
            sb_ErmsEnable.Append("ActivitiProcessMonitorManage,");
            sb_ErmsEnable.Append("pi_admin_formManagement,");
            sb_ErmsEnable.Append("pi_admin_log_optquery,");
            sb_ErmsEnable.Append("pi_admin_log_logdump,");
            sb_ErmsEnable.Append("pi_admin_fileStatistics_name,");
            sb_ErmsEnable.Append("pi_admin_directoryList_name,");
            sb_ErmsEnable.Append("pi_admin_rpt_userpersonalize,");
            sb_ErmsEnable.Append("pi_admin_user_operation_name,");
            sb_ErmsEnable.Append("pi_admin_sys_previewbtnsetting,");
            sb_ErmsEnable.Append("pi_admin_user_perm_name,");
            sb_ErmsEnable.Append("pi_admin_rpt_folderpermissions,");
            sb_ErmsEnable.Append("pi_admin_rpt_folderperm_second,");
            sb_ErmsEnable.Append("pi_admin_ui_manNavigation,");
            sb_ErmsEnable.Append("pi_admin_ui_subnavigation,");
            sb_ErmsEnable.Append("pi_admin_ui_infobar,");
            sb_ErmsEnable.Append("pi_admin_default_docview_name,");
            sb_ErmsEnable.Append("pi_admin_sys_upgradeManage,");
            sb_ErmsEnable.Append("pi_admin_sys_seclevel_name,");
            sb_ErmsEnable.Append("pi_admin_sharedPermissionScope,");
            sb_ErmsEnable.Append("pi_admin_sys_device_name,");
            sb_ErmsEnable.Append("pi_admin_isolation-area,");
            sb_ErmsEnable.Append("pi_admin_sensitive-word-filter,");
            sb_ErmsEnable.Append("pi_admin_sys_multicontrolManage,");
            sb_ErmsEnable.Append("pi_admin_iIntelligentConfig,");

            sb_ErmsEnable.Append("pi_admin_sys_speedLimit_name,");
            sb_ErmsEnable.Append("pi_admin_Personal-strategy,");
            sb_ErmsEnable.Append("pi_admin_virtualDiskSettings,");
            sb_ErmsEnable.Append("pi_admin_inWriterPermissionSettings,");
            sb_ErmsEnable.Append("pi_admin_rpt_filepermissions,");
            sb_ErmsEnable.Append("system_config_searchmanage,");
            sb_ErmsEnable.Append("pi_admin_org_teammanage,");
            sb_ErmsEnable.Append("pi_admin_userassignment,");
            sb_ErmsEnable.Append("pi_admin_secyrity_setting_name,");
            sb_ErmsEnable.Append("pi_admin_sys_basic_name,");
            sb_ErmsEnable.Append("pi_admin_sys_template_name,");
            sb_ErmsEnable.Append("pi_admin_sys_cronTask_name,");
            sb_ErmsEnable.Append("pi_admin_functionPerm,");
            return sb_ErmsEnable.ToString();
        }

        /// <summary>
        /// The EDRMS list has five entries, and every one of them also appears in the ERMS list.
        /// </summary>
        private static string EdrmsEnable()
        {
            StringBuilder sb_ErmsEnable = new StringBuilder();
            sb_ErmsEnable.Append("ActivitiProcessManage,");
            sb_ErmsEnable.Append("ActivitiProcessMonitorManage,");
            sb_ErmsEnable.Append("pi_admin_formManagement,");
            sb_ErmsEnable.Append("pi_admin_iIntelligentConfig,");
            sb_ErmsEnable.Append("pi_admin_functionPerm,");
            return sb_ErmsEnable.ToString();
        }
        /// <summary>
        /// The InWriter list shares entries such as ActivitiProcessManage with the other lists and
        /// adds collection, schema sync and security-domain functions that the ERMS list lacks.
        /// </summary>
        private static string InWriterEnable()
        {
            StringBuilder sb_ErmsEnable = new StringBuilder();
            sb_ErmsEnable.Append("pi_admin_sys_meta_name,");
            sb_ErmsEnable.Append("pi_admin_schema_ftoPlan_name,");
            sb_ErmsEnable.Append("pi_admin_schema_unionSync_name,");
            sb_ErmsEnable.Append("pi_admin_schema_syncServer_name,");
            sb_ErmsEnable.Append("pi_admin_schema_regionSync_name,");
            sb_ErmsEnable.Append("pi_admin_schema_regionalManagement_name,");
            sb_ErmsEnable.Append("pi_admin_sys_localControl,");
            sb_ErmsEnable.Append("pi_admin_scan_acquisition_strategy_name,");
            sb_ErmsEnable.Append("pi_admin_scan_collection_record_name,");
            sb_ErmsEnable.Append("pi_admin_collectionapplication,");
            sb_ErmsEnable.Append("pi_admin_collectiondatasource,");
            sb_ErmsEnable.Append("pi_admin_collectiondataset,");
            sb_ErmsEnable.Append("pi_admin_collectionstrategy,");
            sb_ErmsEnable.Append("pi_admin_collectionrecord,");
            sb_ErmsEnable.Append("MyApp,");
            sb_ErmsEnable.Append("ContentManage,");
            sb_ErmsEnable.Append("ActivitiProcessManage,");
            sb_ErmsEnable.Append("ActivitiProcessMonitorManage,");
            sb_ErmsEnable.Append("pi_admin_formManagement,");
            sb_ErmsEnable.Append("pi_admin_systemManagement,");
            sb_ErmsEnable.Append("pi_admin_wfCrt_name,");
            sb_ErmsEnable.Append("pi_admin_process_monitoring_name,");
            sb_ErmsEnable.Append("MobileSiteManage,");
            sb_ErmsEnable.Append("pi_admin_iIntelligentConfig,");
            sb_ErmsEnable.Append("pi_admin_smartlabel-management,");
            sb_ErmsEnable.Append("pi_admin_doc_ocrtype_name,");
            sb_ErmsEnable.Append("pi_admin_log_logdump,");
            sb_ErmsEnable.Append("pi_admin_doc_ocrtask_name,");
            sb_ErmsEnable.Append("pi_admin_sys_device_name,");
            sb_ErmsEnable.Append("pi_admin_secyrity_setting_name,");
            sb_ErmsEnable.Append("pi_admin_isolation-area,");
            sb_ErmsEnable.Append("pi_admin_sensitive-word-filter,");
            sb_ErmsEnable.Append("pi_admin_sys_multicontrolManage,");
            sb_ErmsEnable.Append("pi_admin_security_domain_name,");
            sb_ErmsEnable.Append("pi_admin_security_domainstrategy_name,");
            sb_ErmsEnable.Append("pi_admin_security_domainloginstrategy_name,");
            sb_ErmsEnable.Append("pi_admin_security_domain_management,");
            sb_ErmsEnable.Append("pi_admin_sys_cronTask_name,");
            sb_ErmsEnable.Append("pi_admin_virtualDiskSettings,");
            return sb_ErmsEnable.ToString();
        }

        /// <summary>
        /// 函数是否需要执行
        /// false   需要执行的
        /// true    无需执行的
        /// </summary>
        /// <param name="productType">节点系统类型</param>
        /// <param name="funcId">方法函数</param>
        public static bool IsModuleEnable(string productType, string funcId)
        {
            // result stays false for the listed products without a list and for any product type
            // matched by no case; in UpdateFunction a true result keeps the function from being
            // granted to the new group unless it sits under func_code_inbiz_manage.
            bool result = false;
            // Lower-casing makes the match case-insensitive, e.g. "ERMS" hits the "erms" case; a
            // null productType throws here.
            switch (productType.ToLower())
            {
                // These products have no list, so every function returns false and UpdateFunction
                // grants all of them to the admin group.
                case "indrive":
                case "melvoza":
                case "udc":
                case "fex":
                case "iso":
                case "km":
                case "insight":
                    result = false;
                    break;
                case "edrms":
                    // Example: ("edrms", "pi_admin_formManagement") finds
                    // "pi_admin_formManagement," in the EDRMS list and returns true, while
                    // ("erms", "MyApp") returns false because MyApp appears only in the InWriter
                    // list.
                    result = ModuleEnable(funcId, EdrmsEnable());
                    break;
                case "erms":
                    result = ModuleEnable(funcId, GetErmsEnable());
                    break;
                case "inwriter":
                    result = ModuleEnable(funcId, InWriterEnable());
                    break;
            }

            return result;
        }


        /// <summary>
        /// Returns true when the function name plus a trailing comma occurs anywhere in the list
        /// string; a null or empty list yields false.
        /// </summary>
        private static bool ModuleEnable(string moduleName, string _enabledModules)
        {
            if (string.IsNullOrEmpty(_enabledModules))
                return false;
            // Appending the comma stops a name from matching a listed entry that merely begins
            // with it, e.g. "pi_admin_sys_meta" does not match "pi_admin_sys_meta_name,".
            if (_enabledModules.IndexOf(moduleName + ",") != -1)
                return true;
            return false;
        }
    }
}
