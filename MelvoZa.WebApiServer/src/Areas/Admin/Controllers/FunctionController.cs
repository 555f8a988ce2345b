/*
 * Serves the admin area's menu (function) endpoints: reading the menu tree, managing custom menu
 * entries, and reading and writing which members hold which permission on each function. Each
 * action calls WebUtilities.FunctionService, maps the returned infos into web models, and returns
 * a view or a Json result. Several actions first call ValidateSigned, and some also call
 * ValidateFunctionPermission with the function-setup code. Write actions take a JSON string,
 * deserialize it with Newtonsoft, call the service, and turn an OrganizationException into an
 * error result. For that error, the message comes from the current user's string resources.
 * ExportFunction also writes the exported tree into a JSON file built from a template.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using Newtonsoft.Json;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json.Linq;
using MelvoZa.Dto.Org;
using MelvoZa.Dto.Org.Exceptions;
using MelvoZa.WebApiServer.Models;
using System.Text.RegularExpressions;
using MelvoZa.WebApiServer.Common;

namespace MelvoZa.WebApiServer.Areas.Admin.Controllers
{
    /// <summary>
    /// 菜单管理
    /// </summary>
    [Area("Admin")]
    public class FunctionController : OrgAdminController
    {
        public FunctionController() : base() { }

        public ActionResult Index()
        {
            WebUtilities.Logger.Error("LoadFunction>>111");
            // Sign-in is checked first, then the function-setup permission. ViewBag.FunctionCode
            // is set only after both calls return, so the view is built only past those checks.
            WebUtilities.ValidateSigned(this);
            WebUtilities.ValidateFunctionPermission(WebUtilities.FUNCTION_SETUP_FUNCTION_CODE);
            ViewBag.FunctionCode = WebUtilities.FUNCTION_SETUP_FUNCTION_CODE;

            WebUtilities.Logger.Error("LoadFunction>>222");
            var _functionInfos = WebUtilities.FunctionService.GetTopFunctionInfos();
            WebUtilities.Logger.Error("LoadFunction>>333");
            // PLINQ does not keep source order, so the OrderBy on sort gives the view a fixed
            // order. For example, categories with sort 3, 1, 2 come back as 1, 2, 3, whichever
            // thread finishes first.
            var models = _functionInfos.AsParallel().Select(x => new FunctionCategoryModel(x)).OrderBy(x => x.sort).ToList();
            WebUtilities.Logger.Error("LoadFunction>>444");
            return View(models);
        }

        /// <summary>
        /// 查询菜单权限json
        /// </summary>
        /// <returns></returns>
        public ActionResult IndexJson()
        {
            WebUtilities.ValidateSigned(this);
            WebUtilities.ValidateFunctionPermission(WebUtilities.FUNCTION_SETUP_FUNCTION_CODE);
            ViewBag.FunctionCode = WebUtilities.FUNCTION_SETUP_FUNCTION_CODE;
            var _functionInfos = WebUtilities.FunctionService.GetTopFunctionInfos();
            // Unlike Index, no sort is applied here, so the models keep the order in which
            // GetTopFunctionInfos returns them.
            var models = _functionInfos.Select(x => new FunctionCategoryModel(x)).ToList();
            return Json(models);
        }

        /// <summary>
        /// 查询顶层菜单
        /// </summary>
        /// <returns></returns>
        public ActionResult TopFunction()
        {
            WebUtilities.ValidateSigned(this);
            // This action checks sign-in only; it does not call ValidateFunctionPermission.
            var infos = WebUtilities.FunctionService.GetTopFunctionInfos();
            var _datas = infos.Select(x => new TopFunctionModel(x)).ToList();
            return Json(_datas);
        }

        public ActionResult TopMenuList()
        {
            WebUtilities.ValidateSigned(this);
            // This uses the same model mapping as TopFunction, but the source is GetTopMenuList
            // instead of GetTopFunctionInfos.
            var infos = WebUtilities.FunctionService.GetTopMenuList();
            var _datas = infos.Select(x => new TopFunctionModel(x)).ToList();
            return Json(_datas);
        }

        /// <summary>
        /// 加载自定义菜单
        /// </summary>
        /// <returns></returns>
        public ActionResult CustomFunction()
        {
            WebUtilities.ValidateSigned(this);
            // No service call is made. The response is always a one-element list holding a
            // placeholder node whose id is the custom-function code.
            var _datas = new List<TopFunctionModel>() { new TopFunctionModel() { id = OrgApiConst.FUNC_CODE_CUSTOM} };
            return Json(_datas);
        }

        /// <summary>
        /// 查询当前用户所用菜单
        /// </summary>
        /// <returns></returns>
        public ActionResult Navagation()
        {
            WebUtilities.ValidateSigned(this);
            // This uses the variant that includes custom entries, mapped into FunctionDataModel
            // with its children.
            var infos = WebUtilities.FunctionService.GetTopFunctionInfosIncludeCustom();
            var _datas = infos.Select(x => new FunctionDataModel(x)).ToList();
            return Json(_datas);
        }

        /// <summary>
        /// 如果当前用户不是Leader则隐藏团体菜单
        /// </summary>
        /// <returns></returns>
        public ActionResult OverNavagation()
        {
            WebUtilities.ValidateSigned(this);
            var infos = WebUtilities.FunctionService.GetTopFunctionInfosIncludeCustom();
            var _datas = infos.Select(x => new FunctionDataModel(x)).ToList();
            // For any role other than leaders, the team function is removed from the children of
            // each top-level node. For example, children [A, TEAM, B] become [A, B]. Only direct
            // children are filtered, so a team node nested deeper would stay.
            if (WebUtilities.CurrentUserInfo.Role != OrgApiConst.ROLE_LEADERS)
            {
                if (_datas != null && _datas.Any())
                {
                    foreach (var item in _datas)
                    {
                        item.children.RemoveAll(s => s.id == WebUtilities.TEAM_FUNCTION_CODE);
                    }
                }
            }
            return Json(_datas);
        }


        public ActionResult GetNagationInfo()
        {
            WebUtilities.ValidateSigned(this);
            // The service result goes back to the caller unchanged, with no mapping into a web
            // model.
            var _datas = WebUtilities.FunctionService.GetNagationInfo();
            return Json(_datas);
        }

        /// <summary>
        /// 删除自定义菜单
        /// </summary>
        /// <param name="functionId"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult DeleteCustomFunction(String functionId)
        {
            WebUtilities.ValidateSigned(this);
            WebUtilities.ValidateFunctionPermission(WebUtilities.FUNCTION_SETUP_FUNCTION_CODE);
            ViewBag.FunctionCode = WebUtilities.FUNCTION_SETUP_FUNCTION_CODE;
            var _result = new ActionResultModel();
            // The result starts as an error and flips to succeeded only when the service returns
            // true. A null or empty functionId returns an error without calling the service.
            _result.result = ActionResultType.error;
            if (!string.IsNullOrEmpty(functionId))
            {
                // The first argument is passed as string.Empty; only functionId identifies what is
                // deleted.
                var flag = WebUtilities.FunctionService.DeleteCustomNavigation(string.Empty, functionId);
                if (flag)
                {
                    _result.result = ActionResultType.succeed;
                }
            }
            return Json(_result);
        }

        /// <summary>
        /// 批量更新菜单
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult UpdateFunction(String json)
        {
            // Only the message is set on success. The result field keeps whatever
            // ActionResultModel starts with, and the catch block sets it to error.
            var _result = new ActionResultModel();
            try
            {
                var models = JsonConvert.DeserializeObject<List<MemberFunctionWebApiModel>>(json);
                // Rows are grouped by functionId, and SetFunctionMembers is called once per
                // distinct function with that function's rows. For example, rows (F1,m1), (F2,m2),
                // (F1,m3) give one call for F1 with [m1, m3] and one for F2 with [m2]. If json
                // deserializes to null, Select throws ArgumentNullException, which the
                // OrganizationException catch below does not handle.
                models.Select(x => x.functionId).Distinct().ToList().ForEach(f =>
                {
                    WebUtilities.FunctionService.SetFunctionMembers(WebUtilities.CurrentUserId, f, models.Where(x => x.functionId == f).Select(x =>
                         new MemberFunctionInfo()
                         {
                             MemberId = x.memberId,
                             MemberType = x.memberType,
                             PermissionValue = x.permValue
                         }).ToList());
                });
              
                _result.message = WebUtilities.CurrentUserSR.GetString("updateSucceed");
            }
            catch (OrganizationException ex)
            {
                // The user's string-resource provider is attached to the exception before its
                // Message is read into the result.
                ex.StringResouceProvider = WebUtilities.CurrentUserSR;
                _result.message = ex.Message;
                _result.result = ActionResultType.error;
            }
            return Json(_result);
        }

        /// <summary>
        /// 保存菜单及权限
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult SaveFunction(string json)
        {
            var _result = new ActionResultModel();
            try
            {
                // A null json makes ToString throw a NullReferenceException. The general catch at
                // the end of this method reports it as an error.
                var model = JsonConvert.DeserializeObject<FunctionWebApiModel>(json.ToString());
                if (model != null)
                {
                    //验证父级菜单是否存在
                    if (model.parentId == "0")
                    {
                        // A parentId of "0" is treated as "no parent" and turned into null, so the
                        // function is saved at the top level.
                        model.parentId = null;
                    }
                    // Only a non-null parent id is looked up. An unknown parent returns an error
                    // right away, before anything is saved.
                    if (model.parentId != null)
                    {
                        var parentNode = WebUtilities.FunctionService.GetFunctionInfoById(model.parentId);
                        if (parentNode == null)
                        {
                            _result.result = ActionResultType.error;
                            _result.message = "未知的父级菜单！";
                            return Json(_result);
                        }
                    }
                    if (string.IsNullOrWhiteSpace(model.id))
                    {
                        // A new id is generated only when none was sent. The same id is then used
                        // both to save the function and to grant the member permission below.
                        model.id = WebUtilities.GetNewGuid();
                    }
                    var info = new FunctionCreateInfo()
                    {
                        ID = model.id,
                        Command = model.command,
                        IconClass = model.iconClass,
                        Name = model.name,
                        Url = model.functionUrl,
                        Target = model.target,
                        func_name_cn = model.func_name_cn,
                        func_name_en = model.func_name_en,
                        func_name_ja = model.func_name_ja,
                        func_name_tw = model.func_name_tw,
                        ParentId = model.parentId
                    };
                    // Only after a successful save is the current user granted Use permission on
                    // this function, as an admin member. A failed save skips the grant and marks
                    // the result as an error.
                    var flag = WebUtilities.FunctionService.SaveFunction(info);
                    if (flag)
                    {
                        WebUtilities.FunctionService.SetFunctionMembers(WebUtilities.CurrentUserId, model.id,
                          new List<MemberFunctionInfo>()
                          {  new MemberFunctionInfo()
                           {
                               MemberId=WebUtilities.CurrentUserId,
                               MemberType= OrgApiConst.MemberType_Admin,
                               PermissionValue=FunctionPermission.Use
                           }});
                    }
                    else
                    {
                        _result.result = ActionResultType.error;
                    }
                    // The message is cleared on both branches, so a failed save returns an error
                    // result with an empty message.
                    _result.message = "";
                }
            }
            catch (OrganizationException ex)
            {
                ex.StringResouceProvider = WebUtilities.CurrentUserSR;
                _result.message = ex.Message;
                _result.result = ActionResultType.error;
            }
            catch (Exception ex)
            {
                // Any other exception, such as the NullReferenceException from a null json, is
                // also turned into an error result with its raw message.
                _result.message = ex.Message;
                _result.result = ActionResultType.error;
            }
            return Json(_result);
        }

        [HttpGet]
        public ActionResult ExportFunction()
        {
            WebUtilities.ValidateSigned(this);
            WebUtilities.ValidateFunctionPermission(WebUtilities.FUNCTION_SETUP_FUNCTION_CODE);
            ViewBag.FunctionCode = WebUtilities.FUNCTION_SETUP_FUNCTION_CODE;
            var _functionInfos = WebUtilities.FunctionService.GetTopFunctionInfosIncludeCustom();
            var data = _functionInfos.Select(x => new ExportFunctionModel(x)).ToList();
            // The Json result is built before the file is written. Any failure in
            // GenarateInitModel is logged there and does not change the response.
            var _result = Json(data);
            GenarateInitModel(data);
            return _result;
        }

        /// <summary>
        /// Reads the template ORG_INIT.JSON from the ExportModel folder under the app base
        /// directory. It puts the serialized export data in place of the placeholder and writes the
        /// result to a _config folder under a sibling directory path. If the template is missing,
        /// nothing happens.
        /// </summary>
        private void GenarateInitModel(List<ExportFunctionModel> data)
        {

            try
            {
                var dataJson = JsonConvert.SerializeObject(data);
                var curPath = System.AppDomain.CurrentDomain.BaseDirectory;

                // The output folder comes from the base directory with one directory name swapped
                // for another, plus _config\. If that name is not in the path, Replace leaves it
                // as is, and the file goes under the base directory's own _config folder.
                var genPath = System.IO.Path.Combine(curPath.Replace("Jalravo.Organization.Web", "Jalravo.Organization.Tools"), @"_config\");
                // Both paths end with a backslash from the Combine argument, because the file name
                // is joined to them by plain string concatenation further down.
                var strInitTemplatePath = System.IO.Path.Combine(curPath, @"ExportModel\");
                //最新后台脚本
                var strInitPath = @"ORG_INIT.JSON";

                // If the template file does not exist, the method returns without writing anything
                // and without logging.
                if (System.IO.File.Exists(strInitTemplatePath + strInitPath))
                {

                    System.IO.StreamReader sr = new System.IO.StreamReader(strInitTemplatePath + strInitPath, System.Text.Encoding.UTF8);
                    //读取初始化模板文件
                    string strJSConfig = sr.ReadToEnd();
                    sr.Close();
                    // The match ignores case and Replace swaps every occurrence. For example, a
                    // template text of {_FunctionModel_} becomes {Functions:[...]} with the
                    // serialized export list inside.
                    Regex regex = new Regex("_FunctionModel_", RegexOptions.IgnoreCase);
                    //替换新的菜单数据变量 强制转到init文件
                    string strNewInitJS = regex.Replace(strJSConfig, $@"Functions:{dataJson}");
                    // The false argument overwrites any existing file instead of appending. A
                    // missing output folder throws, and the catch below logs it.
                    System.IO.StreamWriter sw = new System.IO.StreamWriter(genPath + strInitPath, false, System.Text.Encoding.UTF8);
                    //写入初始化数据
                    sw.Write(strNewInitJS);
                    //写入结束替换文件
                    sw.Flush();
                    sw.Close();
                }
            }
            catch (Exception ex)
            {
                // Every exception is logged and swallowed, so the export endpoint still returns
                // its data.
                LogHelper.WriteError("初始化后台导航脚本出错", ex);
            }
        }

        /// <summary>
        /// 批量删除菜单权限
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult DeleteFunction(string json)
        {
            var _result = new ActionResultModel();
            try
            {
                // Each row is deleted with its own service call. If one throws, the rows already
                // deleted stay deleted and the rest are skipped.
                var models = JsonConvert.DeserializeObject<List<MemberFunctionWebApiModel>>(json);
                models.ForEach(x =>
                {
                    WebUtilities.FunctionService.DeleteMember(WebUtilities.CurrentUserId, x.functionId, x.memberId, x.memberType);
                });

                _result.message = WebUtilities.CurrentUserSR.GetString("deleteSucceed");
            }
            catch (OrganizationException ex)
            {
                ex.StringResouceProvider = WebUtilities.CurrentUserSR;
                _result.message = ex.Message;
                _result.result = ActionResultType.error;
            }
            return Json(_result);

        }


        /// <summary>
        /// 查询子权限节点
        /// </summary>
        /// <param name="functionId"></param>
        /// <returns></returns>
        public ActionResult Children(String functionId)
        {
            // The functionId is passed straight to the service without any check, and the result
            // is turned into a list for serialization.
            var list = WebUtilities.FunctionService.GetChildren(functionId).ToList();
            return Json(list);
        }

        /// <summary>
        /// 查询权限会员列表
        /// </summary>
        /// <returns></returns>
        public ActionResult Memebers()
        {
            var data = new List<MemberWebApiModel>();
            var members = WebUtilities.FunctionService.GetFunctionMembers();
            // A null or empty member list leaves data as an empty list, so the grid still gets a
            // valid DojoDataModel.
            if (members != null && members.Count > 0)
            {
                // The stored MemberType value is cast to the MemberType enum for the response.
                data = members.Select(x => new MemberWebApiModel()
                {
                    id = x.MemberId,
                    name = x.MemberName,
                    memberType = (MemberType)x.MemberType
                }).ToList();
            }
            return Json(new DojoDataModel(data));
        }


        /// <summary>
        /// 查询功能权限表数据
        /// </summary>
        /// <param name="functionId"></param>
        /// <returns></returns>
        public ActionResult Permissions(String functionId)
        {
            // This GET overload takes only functionId. The model names memberId and memberName as
            // the grid's identifier and label fields.
            var info = WebUtilities.FunctionService.GetMemberFunction(functionId);
            var data = info.Select(x => new MemberFunctionWebApiModel(x)).ToList();
            return Json(new DojoDataModel("memberId", "memberName", data));
        }



        /// <summary>
        /// 更新菜单权限
        /// </summary>
        /// <param name="permsJson"></param>
        /// <param name="functionId"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult Permissions(String permsJson, String functionId)
        {
            var _result = new ActionResultModel();
            try
            {
                // Every row is saved under the functionId parameter; each row's own functionId is
                // not used here.
                var permModels = JsonConvert.DeserializeObject<List<MemberFunctionWebApiModel>>(permsJson);
                // A null or empty list skips the service call, but the response still reports
                // saveSucceed.
                if (permModels != null && permModels.Count > 0)
                {
                    WebUtilities.FunctionService.SetFunctionMembers(WebUtilities.CurrentUserId, functionId, permModels.Select(x =>
                        new MemberFunctionInfo()
                        {
                            MemberId = x.memberId,
                            MemberType = x.memberType,
                            PermissionValue = x.permValue
                        }).ToList());
                }

                _result.message = WebUtilities.CurrentUserSR.GetString("saveSucceed");
            }
            catch (OrganizationException ex)
            {
                ex.StringResouceProvider = WebUtilities.CurrentUserSR;
                _result.message = ex.Message;
                _result.result = ActionResultType.error;
            }
            return Json(_result);
        }


        /// <summary>
        /// 批量更新权限角色表
        /// </summary>
        /// <param name="permsJson"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult MemberPermissions(String permsJson)
        {
            var _result = new ActionResultModel();
            try
            {
                var permModels = JsonConvert.DeserializeObject<List<MemberFunctionWebApiModel>>(permsJson);
                if (permModels != null && permModels.Count > 0)
                {
                    //获得所有功能的ID
                    var functionIds = permModels.Select(x => x.functionId).Distinct().ToList();

                    functionIds.ForEach(f =>
                    {
                        WebUtilities.FunctionService.SetFunctionMembers(WebUtilities.CurrentUserId, f, permModels.Where(x => x.functionId == f).Select(x =>
                             new MemberFunctionInfo()
                             {
                                 MemberId = x.memberId,
                                 MemberType = x.memberType,
                                 PermissionValue = x.permValue
                             }).ToList());
                    });

                }

                _result.message = WebUtilities.CurrentUserSR.GetString("setupSucceed");
            }
            catch (OrganizationException ex)
            {
                ex.StringResouceProvider = WebUtilities.CurrentUserSR;
                _result.message = ex.Message;
                _result.result = ActionResultType.error;
            }
            return Json(_result);
        }


        /// <summary>
        /// 添加会员权限
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult AddMember(string json)
        {
            var _result = new ActionResultModel();
            try
            {
                var models = JsonConvert.DeserializeObject<List<MemberWebApiModel>>(json);
                if (models != null && models.Count > 0)
                {
                    // All new members go to the service in one call, each starting with permission
                    // None until it is set elsewhere.
                    WebUtilities.FunctionService.AddRoleFunction(WebUtilities.CurrentUserId, models.Select(x =>
                      new MemberFunctionInfo()
                      {
                          MemberId = x.id,
                          MemberType = x.memberType,
                          PermissionValue = FunctionPermission.None
                      }).ToList());
                }

                _result.message = WebUtilities.CurrentUserSR.GetString("addSucceed");
            }
            catch (OrganizationException ex)
            {
                ex.StringResouceProvider = WebUtilities.CurrentUserSR;
                _result.message = ex.Message;
                _result.result = ActionResultType.error;
            }
            return Json(_result);
        }


        /// <summary>
        /// 删除会员权限
        /// </summary>
        /// <param name="memberId"></param>
        /// <param name="memberType"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult DeleteMember(string memberId, MemberType memberType)
        {
            var _result = new ActionResultModel();
            try
            {
                // This is the three-argument DeleteMember overload. No function id is given, so
                // the call is keyed by the member alone.
                WebUtilities.FunctionService.DeleteMember(WebUtilities.CurrentUserId, memberId, memberType);
                _result.message = WebUtilities.CurrentUserSR.GetString("deleteSucceed");
            }
            catch (OrganizationException ex)
            {
                ex.StringResouceProvider = WebUtilities.CurrentUserSR;
                _result.message = ex.Message;
                _result.result = ActionResultType.error;
            }
            return Json(_result);
        }

        /// <summary>
        /// 批量删除会员及功能
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult DeleteFunctionMember(string json)
        {
            var _result = new ActionResultModel();
            try
            {
                // The steps are the same as DeleteFunction: one service call per row, and a later
                // failure leaves earlier deletions in place.
                var models = JsonConvert.DeserializeObject<List<MemberFunctionWebApiModel>>(json);
                models.ForEach(x =>
                {
                    WebUtilities.FunctionService.DeleteMember(WebUtilities.CurrentUserId, x.functionId, x.memberId, x.memberType);
                });

                _result.message = WebUtilities.CurrentUserSR.GetString("deleteSucceed");
            }
            catch (OrganizationException ex)
            {
                ex.StringResouceProvider = WebUtilities.CurrentUserSR;
                _result.message = ex.Message;
                _result.result = ActionResultType.error;
            }
            return Json(_result);
        }


        /// <summary>
        /// 查询指定功能权限表数据
        /// </summary>
        /// <param name="memberId"></param>
        /// <param name="memberType"></param>
        /// <returns></returns>
        public ActionResult MemberFunctions(String memberId, MemberType memberType)
        {
            // Functions are first ordered by ParentId, so each of the two lists built below keeps
            // that order before the final sort.
            var allFunctions = WebUtilities.FunctionService.GetAllFunction().OrderBy(x => x.ParentId).ToList();
            var models = new List<FunctionPermissionModel>();
            // Functions that have no permission record for this member are held here with None and
            // added after all the functions that do have a record.
            var functionPermQueue = new System.Collections.Concurrent.ConcurrentQueue<FunctionPermissionModel>();
            allFunctions.ForEach(x =>
            {
                // This makes one lookup per function, so the number of service calls grows with
                // the number of functions.
                var _info = WebUtilities.FunctionService.GetMemberFunction(memberId, memberType, x.ID);
                if (_info != null)
                {
                    //禁止将团队菜单的权限赋予其他人
                    if (WebUtilities.CurrentUserInfo.Role == OrgApiConst.ROLE_LEADERS || x.ID != WebUtilities.TEAM_FUNCTION_CODE)
                    {
                        models.Add(new FunctionPermissionModel(x, _info.PermissionValue));
                    }
                }
                else
                {
                    functionPermQueue.Enqueue(new FunctionPermissionModel(x, FunctionPermission.None));
                }
            });

            FunctionPermissionModel _dModel;
            // Draining the queue after the loop puts every unassigned function after all the
            // assigned ones in models.
            while (functionPermQueue.TryDequeue(out _dModel))
            {
                if (_dModel != null)
                {
                    models.Add(_dModel);
                }
            }
            // OrderBy is a stable sort, so rows with the same parentName keep their earlier order.
            // For example, assigned A, unassigned B and assigned C under parent P come out as A,
            // C, B, because the assigned rows were added first.
            models = models.OrderBy(x => x.parentName).ToList();
            return Json(new DojoDataModel(models));
        }

    }
}
