/*
 * Defines plain models for form metadata held as a key/value list, a set of integer file-strategy
 * codes, and a rich-client control whose protected handlers serve warning and forecast management
 * requests. Each handler reads posted form fields through PageHelper, builds a request object,
 * calls a freshly created WarnForcastService, and stores what the service returns under the
 * "result" key of the dictionary passed in. The handlers share no state, so they can be called in
 * any order.
 */
using System.Collections.Generic;

using Newtonsoft.Json.Linq;

namespace MelvoZa.Website.WebControls
{
    /// <summary>
    /// meta数据模型解析
    /// </summary>
    public class V5MetaDataModel
    {
        public int FormId { get; set; }
        /// <summary>
        /// Not initialized here, so it stays null until a caller assigns a list.
        /// </summary>
        public List<KeyValueModel> KeyValues { get; set; }
    }
    /// <summary>
    /// 键值模型
    /// </summary>
    public class KeyValueModel
    {
        public string id { get; set; }
        public string key { get; set; }
        public string value { get; set; }
    }

    public class FileStrategy
    {
        public FileStrategy()
        {
        }

        /// <summary>
        /// These strategy codes are public static fields rather than constants, so any code can
        /// reassign them while the program runs.
        /// </summary>
        public static int UPVERSION = 1;
        public static int OVERLAYFILE = 2;
        public static int PUBLISH = 3;
    }

    /// <summary>
    /// 预警预测管理
    /// </summary>
    public class WarnForcastManager : RichClientControl
    {
        /// <summary>
        /// 获取列表
        /// </summary>
        /// <param name="result"></param>
        protected void GetList(Dictionary<string, object> result)
        {
            // The integer second arguments make these reads return int; the two values become the
            // page number and the row count on the Page object sent to the service.
            int page = PageHelper.GetFormValue("page",1);
            int pageSize = PageHelper.GetFormValue("rows", 10);
            
            MelvoZa.IAppService.Model.Page pageInfo = new MelvoZa.IAppService.Model.Page();
            pageInfo.page = page;
            pageInfo.rows = pageSize;

            var pagemodel= new MelvoZa.AppService.WarnForcastService().GetPage(pageInfo);

            result["result"] = pagemodel;
        }

        /// <summary>
        /// 启用禁用
        /// </summary>
        /// <param name="result"></param>
        protected void WarnDisable(Dictionary<string, object> result) {

            string id = PageHelper.GetFormValue("Id", "");
            // Enable is read as a bool because its second argument is a bool; both fields go into
            // the request sent to WarnDisable.
            bool enable = PageHelper.GetFormValue("Enable", true);

            MelvoZa.IAppService.Model.WarnDisableDto dto = new MelvoZa.IAppService.Model.WarnDisableDto() { Enable = enable, Id = id };

            var logicResultEntity = new MelvoZa.AppService.WarnForcastService().WarnDisable(dto);

            result["result"] = logicResultEntity;
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="result"></param>
        protected void DeleteWarnForcast(Dictionary<string, object> result)
        {

            string id = PageHelper.GetFormValue("Id", "");

            // The same DTO type is reused for deletion with only Id set, so Enable keeps the bool
            // default false.
            MelvoZa.IAppService.Model.WarnDisableDto dto = new MelvoZa.IAppService.Model.WarnDisableDto() { Id = id };

            var logicResultEntity = new MelvoZa.AppService.WarnForcastService().DeleteWarnForcast(dto) ;

            result["result"] = logicResultEntity;
        }

        /// <summary>
        /// 添加
        /// </summary>
        /// <param name="result"></param>
        protected void AddWarnForcast(Dictionary<string, object> result)
        {

            string entity = PageHelper.GetFormValue("entity", "");
            // The posted entity field carries the whole record as JSON text, which Json.NET turns
            // into the DTO passed to AddWarnForcast.
            var warnforcastEntity = Newtonsoft.Json.JsonConvert.DeserializeObject<MelvoZa.IAppService.Model.WarnForcastDto>(entity);

            var logicResultEntity = new MelvoZa.AppService.WarnForcastService().AddWarnForcast(warnforcastEntity);

            result["result"] = logicResultEntity;
        }

        /// <summary>
        /// 检测是否连接es
        /// </summary>
        /// <param name="result"></param>
        protected void IsConnect(Dictionary<string, object> result)
        {
            // Takes no form input; the result is whatever the service's connection check returns.
            var logicResultEntity = new MelvoZa.AppService.WarnForcastService().IsConnectKibana();

            result["result"] = logicResultEntity;
        }

        /// <summary>
        /// 编辑
        /// </summary>
        /// <param name="result"></param>
        protected void EditWarnForcast(Dictionary<string, object> result)
        {
            string entity= PageHelper.GetFormValue("entity", "");
            // Same JSON path as adding, but the deserialized DTO goes to UpdateWarnForcast
            // instead.
            var warnforcastEntity = Newtonsoft.Json.JsonConvert.DeserializeObject<MelvoZa.IAppService.Model.WarnForcastDto>(entity);
 
            var logicResultEntity = new MelvoZa.AppService.WarnForcastService().UpdateWarnForcast(warnforcastEntity);

            result["result"] = logicResultEntity;
        }
    }
}
