/*
 * Serves the administration screens for the organization tree, and it also handles bulk
 * spreadsheet import and export of users, groups, departments and positions. Import takes several
 * requests. UploadImportFile stores the uploaded workbook under wwwroot/external/temp with a GUID
 * name and redirects to ImportSecond, which passes that name to the page. The Get*Import* actions
 * then parse the file for a preview, and the Import* actions parse it again and send the rows to
 * the matching service. Downloads load an .xls template from Res, can append rows exported from
 * the current tree, write the workbook to a new temp file and stream that file back. Tree, list,
 * move and delete actions take JSON or query models, cut virtual-position IDs down to their first
 * piece and map tree node kinds onto OrganizationType before calling the organization services.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using MelvoZa.Common.Cache;
using MelvoZa.Dto.Org;
using MelvoZa.Dto.Org.Exceptions;
using MelvoZa.WebApiServer.Common;
using MelvoZa.WebApiServer.Models;
using Microsoft.AspNetCore.Mvc;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using MelvoZa.Package.Log;
using System.Data;

namespace MelvoZa.WebApiServer.Areas.Admin.Controllers
{
    /// <summary>
    /// Controller in the Admin area, which is the route prefix the redirect to
    /// ~/Admin/Org/ImportSecond uses. The private helpers below (GetTempFilePath, RemoveCells, the
    /// *FillSheet methods and the Excel readers) serve only the actions of this class. Most actions
    /// turn an OrganizationException into an ActionResultModel whose message is localized through
    /// the current user's string resources.
    /// </summary>
    [Area("Admin")]
    public class OrgController : OrgAdminController
    {
        /// <summary>
        /// Separator embedded in the IDs of virtual-position tree nodes. Children, GetUsers,
        /// GetStrategyUsers, GetSecLevelUsers and both export actions split an incoming ID on it
        /// and keep the first non-empty piece. For example, an ID "p1_vrtpst7" becomes "p1" before
        /// any service lookup. Splitting uses StringSplitOptions.RemoveEmptyEntries, so a leading
        /// separator is dropped rather than producing an empty first piece.
        /// </summary>
        public readonly string[] VIRTUAL_POSITION_ID_SPLITORS = new string[] { "_vrtpst" };

        /// <summary>
        /// Static, so a single cache manager is created once for the controller type and shared by
        /// every request, instead of one per controller instance.
        /// </summary>
        static EDoc2CacheManager userImportModelsCacheManager = new EDoc2CacheManager("userImportModelsCacheManager",false);   

        // GET: Admin/Org
        public ActionResult Index()
        {
            // Both checks are called before any configuration is read, so the view data below is
            // prepared only after they have returned.
            WebUtilities.ValidateSigned(this);
            WebUtilities.ValidateFunctionPermission(WebUtilities.ORGANIZATION_MANAGE_FUNCTION_CODE);

            ViewBag.FunctionCode = WebUtilities.ORGANIZATION_MANAGE_FUNCTION_CODE;

            // 部门范围过滤
            ViewBag.EnableDeptFilter = 0;

            // The advanced organization settings are stored as a JSON string in the instance
            // configuration. The empty default means no settings, and in that case the department
            // filter flag stays 0.
            string orgAdvanced = Website.WebsiteUtility.Instance.SystemManagement.GetInstanceCfgValue("OrgAdvancedConfig", "");

            if (!String.IsNullOrEmpty(orgAdvanced))
            {
                // Only EnabledDepartmentFilter is taken from the deserialized object. A JSON
                // literal null gives a null object and leaves the flag at 0. Malformed JSON makes
                // Json.NET throw, and this action has no handler for it.
                OrgConfigInfo org = JsonConvert.DeserializeObject<OrgConfigInfo>(orgAdvanced);
                if (org != null )
                {
                    ViewBag.EnableDeptFilter = org.EnabledDepartmentFilter;
                }
            }

            // Renders the view named NewIndex instead of the view named after the action.
            return View("NewIndex");
        }

        /// <summary>
        /// Entry page of the user import flow. It checks the user-import function permission, not
        /// the organization-management one that Index checks, and hands that code to the view.
        /// </summary>
        public ActionResult Import()
        {
            WebUtilities.ValidateSigned(this);
            WebUtilities.ValidateFunctionPermission(WebUtilities.USER_IMPORT_FUNCTION_CODE);

            ViewBag.FunctionCode = WebUtilities.USER_IMPORT_FUNCTION_CODE;

            return View();
        }

        /// <summary>
        /// Returns the partial view of the same name with no model and no view data.
        /// </summary>
        public ActionResult OrgImportIndex()
        {
            return PartialView();
        }

        /// <summary>
        /// First step of the import wizard, returned as a partial view with no model.
        /// </summary>
        public ActionResult ImportFirst()
        {
            return PartialView();
        }

        /// <summary>
        /// 上传用户导入的模板文件
        /// </summary>
        /// <returns></returns>
        public ActionResult UploadImportFile()
        {
            // Reads the file posted under the form field txtUploadFileBox, so the upload form must
            // use that field name.
            var upImportFile = Request.Form.Files["txtUploadFileBox"];

            // Every reader and writer in this class builds this same wwwroot/external/temp folder
            // from ContentRootPath. A name produced here is later resolved against it by
            // GetTempFilePath. The folder is created on first use.
            string physicalPath = Path.Combine(WebUtilities.ContentRootPath, string.Format("wwwroot{0}external{1}temp", Path.DirectorySeparatorChar, Path.DirectorySeparatorChar));
            if (!Directory.Exists(physicalPath))
            {
                Directory.CreateDirectory(physicalPath);
            }

            // The stored name is a fresh GUID and never the client's file name; only the extension
            // is carried over, and only .xlsx survives. For example, Users.XLSX is stored as
            // <guid>.xlsx, while users.xls, users.csv or a name without extension all become
            // <guid>.xls.
            string fileName = System.Guid.NewGuid().ToString() + (Path.GetExtension(upImportFile.FileName).ToLower() == ".xlsx" ? ".xlsx" : ".xls");
            string path = Path.Combine(physicalPath, fileName);

            // Copies the upload in chunks instead of loading it whole. The target file is closed
            // before the request stream is disposed at the end of the outer block.
            using (var fileReadStream = upImportFile.OpenReadStream())
            {
                // Rewinds to the start before copying. Setting Position, like reading Length
                // below, needs a seekable upload stream.
                fileReadStream.Position = 0;
                int count = 0;
                byte[] buffer = null;

                using (FileStream fs = new FileStream(path, FileMode.Create))

                {
                    // The chunk size grows with the upload size through GetbufferSizeLength and is
                    // one of 10,240, 102,400 or 1,024,000 bytes.
                    int bufferSize = GetbufferSizeLength(fileReadStream.Length);
                    buffer = new byte[bufferSize];

                    // Read returns 0 only at the end of the stream. Each pass writes exactly the
                    // count bytes just read, so a short final chunk is written as is and is not
                    // padded.
                    while ((count = fileReadStream.Read(buffer, 0, bufferSize)) > 0)
                    {
                        fs.Write(buffer, 0, count);
                    }
                }
            }

            // Only the GUID name goes to the next step. The client sends it back as tempFileName
            // to the preview and import actions, which resolve it inside the temp folder.
            string url = $"~/Admin/Org/ImportSecond?tempFileName={fileName}";

            return Redirect(url);
        }

        public ActionResult ImportSecond()
        {
            // Copies the raw query value into ViewData so the partial view can use the temp file
            // name in later requests of the wizard.
            ViewData["tempFileName"] = Request.Query["tempFileName"];
            return PartialView();
        }

        /// <summary>
        /// Streams the user import template. When fill is "1", the department tree found under the
        /// top position is first appended to the first sheet. Any other value, including null,
        /// returns the stored template unchanged. Both branches use the same download name.
        /// </summary>
        public FileStreamResult DownloadUserImportFile(string fill)
        {
            string mimeType = "application/octet-stream";
            string filePath = Path.Combine(WebUtilities.ContentRootPath, $"Res{Path.DirectorySeparatorChar}UserImportTemplate.xls");
            string fileDownloadName = "UserImportTemplate.xls";

            if (fill == "1")
            {
                HSSFWorkbook hssfworkbook = null;

                using (FileStream file = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    // The whole workbook is loaded into memory here, so the template file is
                    // closed before the sheet is edited and is never written to.
                    hssfworkbook = new HSSFWorkbook(file);
                }

                ISheet sheet = hssfworkbook.GetSheetAt(0);

                // The top position supplies the department whose subtree FillSheet exports into
                // the sheet.
                var topPosition = WebUtilities.PositionService.GetTopPosition();

                FillSheet(sheet, topPosition);

                // 导出文件存储到临时文件
                string physicalPath = Path.Combine(WebUtilities.ContentRootPath, string.Format("wwwroot{0}external{1}temp", Path.DirectorySeparatorChar, Path.DirectorySeparatorChar));
                // Each filled download is written to its own GUID-named .xls file in the temp
                // folder, so concurrent requests do not write to the same file.
                string newFilePath = $"{physicalPath}{Path.DirectorySeparatorChar}{System.Guid.NewGuid().ToString() + ".xls"}";

                string dir = Path.GetDirectoryName(newFilePath);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                // FileMode.Create writes the edited workbook to disk. The file is reopened for
                // reading only after this block has closed it.
                using (FileStream file = new FileStream(newFilePath, FileMode.Create))
                {
                    hssfworkbook.Write(file);
                }

                // The open FileStream is handed to File(), whose result streams it to the
                // response. The client sees the fixed template name, not the GUID name.
                FileStream fileStream = new FileStream(newFilePath, FileMode.Open);
                return File(fileStream, mimeType, fileDownloadName);
            }
            else
            {
                FileStream fileStream = new FileStream(filePath, FileMode.Open);
                return File(fileStream, mimeType, fileDownloadName);
            }
        }

        /// <summary>
        /// Preview of an uploaded user workbook. It parses the rows with GetUserImportModelsByExcel
        /// and returns them as {total, rows}. No paging is applied, so total is simply the number
        /// of kept rows.
        /// </summary>
        public JsonResult GetImportUsers(string tempFileName)
        {
            // A full garbage collection followed by a wait for pending finalizers runs on every
            // preview request, before the workbook is opened.
            GC.Collect();
            GC.WaitForPendingFinalizers();

            var results = GetUserImportModelsByExcel(tempFileName);
            var page = new PageResult<List<UserImportModel>>() { Total = results.Count, Info = results };
            
            return new JsonResult(new { total = page.Total, rows = page.Info });
        }

        /// <summary>
        /// Applies an uploaded user workbook. A row whose code matches an existing user is updated
        /// at once through ChangeInfo. Every other row is queued and created by one ImportUsers
        /// call after the loop. Each row model gets its own importMessage and importResult, and the
        /// response returns the rows with an overall message.
        /// </summary>
        public ActionResult ImportUsers(string tempFileName)
        {
            LogManager.Info("创建用户整体开始时间:" + DateTime.Now.ToString("HH:mm:ss fff"));
            // Counts rows skipped because they repeat the user handled just before them. It is
            // compared with the row count to choose the importRepeat message.
            int repeatCount = 0;
            var result = new ActionResultModel();
            try
            {
                var successCount = 0;
                LogManager.Info("读取excel开始时间:" + DateTime.Now.ToString("HH:mm:ss fff"));
                var userModels = GetUserImportModelsByExcel(tempFileName);
                LogManager.Info("读取excel结束时间:" + DateTime.Now.ToString("HH:mm:ss fff"));
                var operatorId = WebUtilities.CurrentUserId;
                // Holds only the most recently changed or queued user. Duplicates are therefore
                // detected against the previous handled row, not against every earlier row.
                UserInfo lastCreatedOrChangedUser = null;
                long topPersonalMaxFolderSize = 0;
                int topPersonalMaxSize = 0;
                // A non-zero return leaves topPersonalMaxFolderSize at 0, which sends the
                // computation below into its 1024 default.
                var result2 = Website.WebsiteUtility.Instance.SystemManagement.GetInstanceConfig(out var instanceConfig);
                if (result2 == 0)
                {
                    topPersonalMaxFolderSize = instanceConfig.TopPersonalMaxFolderSize;
                }
                // Worked example: a configured size of 2,147,483,648 becomes 2048 after two
                // integer divisions by 1024, while 0 or a negative value gives 1024. A positive
                // value below 1,048,576 divides down to 0.
                if (topPersonalMaxFolderSize <= 0)
                {
                    topPersonalMaxSize = 1024;
                }
                else
                {
                    topPersonalMaxSize = (int)(topPersonalMaxFolderSize / 1024 / 1024);
                }

                // Queued new users are created together after the loop, so their failures are
                // known only from the ImportUsers result dictionary.
                List<UserCreateInfo> users = new List<UserCreateInfo>(); //不存在的用户放在一个集合后续一次性处理
                string succeedDes = WebUtilities.CurrentUserSR.GetString("importSucceed");
                foreach (var user in userModels)
                {
                    DateTime? birthdayTmp = null;
                    DateTime tmpTime;
                    // An empty or unparsable birthday leaves the date null and does not fail the
                    // row. Parsing uses the current culture's date formats.
                    if (DateTime.TryParse(user.birthday, out tmpTime))
                    {
                        birthdayTmp = tmpTime;
                    }

                    // A row without a positive folder size takes the instance default computed
                    // above. For example, 0 becomes 2048 when the configured size is
                    // 2,147,483,648.
                    user.personFolderSize = user.personFolderSize <= 0 ? topPersonalMaxSize : user.personFolderSize;

                    UserInfo userInfo = null;
                    // Only a non-empty code can match an existing user. A row with no code is
                    // always treated as new and queued, whatever its account.
                    if (!string.IsNullOrEmpty(user.code))
                    {
                        userInfo = OrgServiceFactory.UserService.GetUserByCode(user.code);
                    }

                    try
                    {
                        if (userInfo != null)
                        {
                            // The repeat check runs only when the row matches an existing user and
                            // a previous row exists. It matches on code, or on account ignoring
                            // case. A skipped row keeps its parsed import fields, is not counted
                            // as a success and only increments repeatCount.
                            if (lastCreatedOrChangedUser != null)
                            {
                                if (lastCreatedOrChangedUser.Code == userInfo.Code || lastCreatedOrChangedUser.Account.Equals(userInfo.Account, StringComparison.OrdinalIgnoreCase))
                                {
                                    repeatCount++;
                                    continue;
                                }
                            }

                            // The change request starts from the stored user and overwrites the
                            // listed fields with the row's values, so an empty cell is sent as an
                            // empty string. The position list sent holds only the row's main
                            // position, marked Main. The position ID is null when the position
                            // code did not resolve.
                            var editinfo = new UserChangeInfo(userInfo)
                            {
                                Name = user.name,
                                Code = user.code,
                                Email = user.email,
                                Gender = user.gender,
                                Birthday = birthdayTmp,
                                Telephone = user.telephone,
                                Mobile = user.mobile,
                                Fax = user.fax,
                                MainPositionId = user.mainPositionId,
                                MainDid = user.mainDepartmentId,
                                UserPositions = new List<UserPositionDto> {
                                    new UserPositionDto
                                    {
                                        PositionId = user.mainPositionId,
                                        UserId = userInfo.ID,
                                        Main = true
                                    }
                                }
                            };
                            OrgServiceFactory.UserService.ChangeInfo(operatorId, editinfo);
                            // Remembered so that a following row for the same user counts as a
                            // repeat instead of being applied twice.
                            lastCreatedOrChangedUser = userInfo;
                        }
                        else
                        {
                            // Queued users are created with the personal folder enabled and sized
                            // from the row. Their position list holds only the main position ID,
                            // which is null when the sheet's position code did not resolve.
                            users.Add(new UserCreateInfo()
                            {
                                Name = user.name,
                                Account = user.account,
                                Code = user.code,
                                Email = user.email,
                                Gender = user.gender,
                                Birthday = birthdayTmp,
                                Telephone = user.telephone,
                                Mobile = user.mobile,
                                MainPositionId = user.mainPositionId,
                                MainDid = user.mainDepartmentId,
                                MaxFolderSzie = user.personFolderSize,//导入时直接分配空间
                                EnablePersonFolder = true,
                                UserPositions = new List<string> { user.mainPositionId }
                            });

                            // Only Code and Account are set, because those are the only fields the
                            // repeat check reads.
                            lastCreatedOrChangedUser = new UserInfo
                            {
                                Code = user.code,
                                Account = user.account
                            };
                        }

                        // Queued rows count as successes at this point. The count is corrected
                        // after the batch call reports its failures.
                        successCount++;
                        user.importMessage = succeedDes;
                        user.importResult = ActionResultType.succeed;
                    }
                    catch (OrganizationException ex)
                    {
                        // Per-row organization errors are localized through the current user's
                        // resources. An email or mobile conflict gets a dedicated message only
                        // when that field was actually filled in the row. Any other organization
                        // error uses the raw exception message and is also logged.
                        ex.StringResouceProvider = WebUtilities.CurrentUserSR;
                        if (ex is EmailReapeatException && !string.IsNullOrWhiteSpace(user.email))
                        {
                            user.importMessage = string.Format(WebUtilities.CurrentUserSR.GetString("ex_emailReapeat"), ex.Message);
                            user.importResult = ActionResultType.error;
                        }
                        else if (ex is MobileReapeatException && !string.IsNullOrWhiteSpace(user.mobile))
                        {
                            user.importMessage = string.Format(WebUtilities.CurrentUserSR.GetString("ex_mobileReapeat"), ex.Message);
                            user.importResult = ActionResultType.error;
                        }
                        else
                        {
                            user.importMessage = ex.Message;
                            user.importResult = ActionResultType.error;
                            LogManager.Error(ex.Message, ex.ToString());
                        }
                    }
                    catch (ArgumentNullException ex)
                    {
                        // An ArgumentNullException has its message inserted into the unknownError
                        // text. Any other exception gets the plain unknownError text. Both are
                        // logged, and the loop moves on to the next row.
                        user.importMessage = string.Format(WebUtilities.CurrentUserSR.GetString("unknowError"), ex.Message);
                        user.importResult = ActionResultType.error;
                        LogManager.Error(ex.Message, ex.ToString());
                    }
                    catch (Exception ex)
                    {
                        user.importMessage = WebUtilities.CurrentUserSR.GetString("unknowError");
                        user.importResult = ActionResultType.error;
                        LogManager.Error(ex.Message, ex.ToString());
                    }
                }

                // The batch call runs only when at least one row was new.
                if (users.Count > 0)
                {
                    // The result is keyed by account, and entries with a state above 0 are
                    // failures. Subtracting them from successCount leaves the number that really
                    // succeeded. Example: 5 rows with 2 updated and 3 queued give successCount 5;
                    // if one queued account comes back with state 221, the count drops to 4.
                    Dictionary<string, ImportUserInfo> resualt = OrgServiceFactory.UserService.ImportUsers(operatorId, users);
                    successCount -= resualt.Where(x => x.Value.state > 0).Count();
                    foreach (KeyValuePair<string, ImportUserInfo> info in resualt.Where(x => x.Value.state > 0))
                    {
                        // Each failing key is matched to the first row whose account equals it.
                        // State 221 is reported with the email-repeat text and 225 with the
                        // mobile-repeat text. Any other positive state is cast directly to
                        // ActionResultType, and the service's message is shown.
                        var user = userModels.FirstOrDefault(x => x.account == info.Key);
                        if (info.Value.state == 221)
                        {
                            user.importMessage = string.Format(WebUtilities.CurrentUserSR.GetString("ex_emailReapeat"), info.Value.message); ;
                            user.importResult = ActionResultType.error;
                        }
                        else if (info.Value.state == 225)
                        {
                            user.importMessage = string.Format(WebUtilities.CurrentUserSR.GetString("ex_mobileReapeat"), info.Value.message);
                            user.importResult = ActionResultType.error;
                        }
                        else
                        {
                            user.importMessage = info.Value.message;
                            user.importResult = (ActionResultType)info.Value.state;
                        }
                    }
                    
                }

                // The overall result is succeed only when every parsed row counted as a success.
                // It is importRepeat when every row was a skipped repeat, and otherwise the
                // importError text is formatted with the success count. An empty workbook gives 0
                // equal to 0 and reports success.
                if (userModels.Count == successCount)
                {
                    result.message = WebUtilities.CurrentUserSR.GetString("importSucceed");
                    result.result = ActionResultType.succeed;
                }
                else if (repeatCount == userModels.Count)
                {
                    result.message = WebUtilities.CurrentUserSR.GetString("importRepeat");
                }
                else
                {
                    result.message = string.Format(WebUtilities.CurrentUserSR.GetString("importError"), successCount, successCount);
                }
                // Ordering by importResult descending groups the rows by their ActionResultType
                // value, highest value first.
                result.data = userModels.OrderByDescending(x => x.importResult);
            }
            catch (OrganizationException ex)
            {
                // Only an OrganizationException raised outside the per-row handling reaches this
                // handler, for example from parsing or from the batch ImportUsers call. It sets
                // the message but leaves result.data unset, so the client gets no per-row list.
                // Other exception types leave the action.
                ex.StringResouceProvider = WebUtilities.CurrentUserSR;
                if (ex is EmailReapeatException)
                {
                    result.message = string.Format(WebUtilities.CurrentUserSR.GetString("ex_emailReapeat"), ex.Message);
                    result.result = ActionResultType.error;
                }
                else if (ex is MobileReapeatException)
                {
                    result.message = string.Format(WebUtilities.CurrentUserSR.GetString("ex_mobileReapeat"), ex.Message);
                    result.result = ActionResultType.error;
                }

                else
                {
                    result.message = ex.Message;
                    result.result = ActionResultType.error;
                    LogManager.Error("ImportUsers", ex.Message, ex.ToString());
                } 
                }
            // The start and end log lines bracket the whole import, including runs whose
            // OrganizationException was handled above.
            LogManager.Info("创建用户整体结束时间:" + DateTime.Now.ToString("HH:mm:ss fff"));
            return Json(result);
        }
                  

        /// <summary>
        /// Exports the department subtree under the given position's department.
        /// PositionsChildrenMap then appends one row per department to the sheet.
        /// </summary>
        private void FillSheet(ISheet sheet, PositionInfo parentPosition)
        {
            // 导出岗位下的子部门树
            var depts = WebUtilities.DepartmentService.ExportDepartments(parentPosition.DepartmentId);

            // 遍历部门树，填入数据
            DepartmentImportInfo parentDept = depts.Where(x => string.IsNullOrEmpty(x.ParentId)).FirstOrDefault();

            PositionsChildrenMap(sheet, depts);
        }


        /// <summary>
        /// Appends one row per department: column 0 holds the department's name path, and columns 1
        /// and 2 hold the manager position name and code. Paths come from keyValues, which maps
        /// each ID already written to its path. A child listed after its parent gets the parent
        /// path, the platform separator and its own name. For example, HQ followed by Sales under
        /// it gives HQ/Sales on Linux and HQ\Sales on Windows.
        /// </summary>
        private void PositionsChildrenMap(ISheet sheet, IList<DepartmentImportInfo> deptList)
        {
            Dictionary<string, string> keyValues = new Dictionary<string, string>();
            string dept = string.Empty;
            foreach (var position in deptList)
            {
                // A department without ParentId is a root, and its path is just its own name.
                if (string.IsNullOrEmpty(position.ParentId))
                {
                    dept = position.DepartmentName;
                }
                else
                {
                    if (keyValues.ContainsKey(position.ParentId))
                    {
                        dept = $"{keyValues[position.ParentId]}{Path.DirectorySeparatorChar}{position.DepartmentName}";
                    }
                    else
                    {
                        // When the parent has not been written yet, the path is rebuilt from
                        // DepartmentPath split on backslashes. The names of all listed departments
                        // whose ParentId appears among those pieces are joined with the platform
                        // separator, in list order.
                        var ls = position.DepartmentPath.Split('\\').ToList();
                        var rcs = deptList.Where(d => ls.Contains(d.ParentId)).Select(d => d.DepartmentName).ToArray();
                        dept = string.Join(Path.DirectorySeparatorChar, rcs);
                    }
                }

                // Dictionary.Add throws on a repeated key, so each department ID may occur only
                // once in the list.
                keyValues.Add(position.ID, dept);

                // LastRowNum + 1 appends below the last existing row, so the template's header
                // rows stay untouched.
                IRow lastRow = sheet.CreateRow(sheet.LastRowNum + 1);
                ICell cell = lastRow.CreateCell(0);
                cell.SetCellValue(dept);
                ICell cell2 = lastRow.CreateCell(1);
                cell2.SetCellValue(position.ManagerPositionName);
                ICell cell3 = lastRow.CreateCell(2);
                cell3.SetCellValue(position.ManagerPositionCode);
            }
        }

        /// <summary>
        /// Parses a temp workbook into user rows. The name passes through GetTempFilePath, so it
        /// must resolve inside the temp folder. Every column read below must exist in the table,
        /// because the DataRow indexer throws ArgumentException for an unknown column name. Cell
        /// values are trimmed, except the folder size.
        /// </summary>
        private List<UserImportModel> GetUserImportModelsByExcel(string excelName)
        {
            string physicalPath = Path.Combine(WebUtilities.ContentRootPath, string.Format("wwwroot{0}external{1}temp", Path.DirectorySeparatorChar, Path.DirectorySeparatorChar));

            var filePath = GetTempFilePath(physicalPath, excelName);
            var models = new List<UserImportModel>();

            try
            {
                // A null table produces an empty list, which previews as zero rows and imports as
                // a success.
                DataTable dt = ExcelUtility.RenderDataTableFromExcel(filePath);

                if (dt != null)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        var user = new UserImportModel()
                        {
                            name = dr["name"].ToString().Trim(),
                            account = dr["account"].ToString().Trim(),
                            code = dr["code"].ToString().Trim(),
                            email = dr["email"].ToString().Trim(),
                            telephone = dr["telephone"].ToString().Trim(),
                            mobile = dr["mobile"].ToString().Trim(),
                            birthday = dr["birthday"].ToString().Trim()
                        };

                        // Rows with no account, name or code are dropped as blank lines. A row
                        // with any one of them is kept, even if the other two are empty.
                        if (!string.IsNullOrEmpty(user.account) || !string.IsNullOrEmpty(user.name) || !string.IsNullOrEmpty(user.code))
                        {
                            

                            PositionInfo positionTmp = null;
                            string positionCode = dr["positionCode"].ToString().Trim();
                            if (!string.IsNullOrEmpty(positionCode))
                            {
                                // When the position code resolves, the position record supplies
                                // the position ID and name and the department name and ID, and the
                                // sheet's positionName and dept cells are ignored.
                                positionTmp = WebUtilities.PositionService.GetPositionExtByCode(positionCode);
                            }
                            if (positionTmp != null)
                            {
                                user.mainPositionId = positionTmp.ID.Trim();
                                user.mainPositionName = positionTmp.Name.Trim();
                                user.deptName = positionTmp.DepartmentName;
                                user.mainDepartmentId = positionTmp.DepartmentId;

                            }
                            else
                            {
                                // Without a matching position, only the display names from the
                                // sheet are kept. mainPositionId and mainDepartmentId stay unset,
                                // so ImportUsers sends no position and no department ID for such a
                                // row.
                                user.mainPositionName = dr["positionName"].ToString().Trim();
                                user.deptName = dr["dept"].ToString().Trim();
                            }

                            string genderStr = dr["gender"].ToString().Trim();
                            Gender gender = Gender.Unknown;
                            // Gender accepts M or F, or their Chinese counterparts, matched
                            // exactly after trimming. Anything else, including lowercase m or f,
                            // maps to Unknown.
                            switch (genderStr)
                            {
                                case "M":
                                case "男":
                                    gender = Gender.Male;
                                    break;
                                case "F":
                                case "女":
                                    gender = Gender.Female;
                                    break;
                                default:
                                    break;
                            }
                            user.gender = gender;

                            int fsize;
                            // The folder size cell is parsed without trimming. Text that is not an
                            // integer leaves personFolderSize unchanged, and ImportUsers replaces
                            // it with the default when it is not positive.
                            if (int.TryParse(dr["personFolderSize"].ToString(), out fsize))
                            {
                                user.personFolderSize = fsize;
                            }
                            models.Add(user);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return models;
        }




        /// <summary>
        /// Streams the group import template unchanged. Unlike the other templates, it has no fill
        /// option.
        /// </summary>
        public FileStreamResult DownloadGroupImportFile()
        {
            string mimeType = "application/octet-stream";
            string filePath = Path.Combine(WebUtilities.ContentRootPath, $"Res{Path.DirectorySeparatorChar}UserGroupImportTemplate.xls");
            string fileDownloadName = "UserGroupImportTemplate.xls";

            FileStream fileStream = new FileStream(filePath, FileMode.Open);
            return File(fileStream, mimeType, fileDownloadName);
        }

        /// <summary>
        /// Preview of a group workbook in the same shape as the user preview: {total, rows}, with
        /// total equal to the number of kept rows.
        /// </summary>
        public JsonResult GetImportGroup(string tempFileName)
        {
            var results = GetGroupImportModelsByExcel(tempFileName);
            var page = new PageResult<List<GroupImportModel>>() { Total = results.Count, Info = results };
            return new JsonResult(new { total = page.Total, rows = page.Info });
        }

        /// <summary>
        /// Sends all parsed group rows to GroupService.ImportGroups in one call. It then rebuilds
        /// the row list from what the service returns, so the response reflects the service's
        /// per-group results rather than the sheet.
        /// </summary>
        public ActionResult ImportGroup(string tempFileName)
        {
            var successCount = 0;
            var result = new ActionResultModel();

            IList<GroupImportInfo> importList = new List<GroupImportInfo>();
            try
            {
                var userModels = GetGroupImportModelsByExcel(tempFileName);
                foreach (var user in userModels)
                {
                    GroupImportInfo groupImportInfo = new GroupImportInfo()
                    {
                        GroupName = user.name,
                        GroupCode = user.code,
                        Remark = user.remark
                    };
                    importList.Add(groupImportInfo);
                }

                var resultList = WebUtilities.GroupService.ImportGroups(WebUtilities.CurrentUserId, importList);
                // userModels is replaced here. A row the service leaves out of its result
                // disappears from the response and from the success comparison.
                userModels = new List<GroupImportModel>();
                foreach (var info in resultList)
                {
                    GroupImportModel groupImportModel = new GroupImportModel
                    {
                        name = info.GroupName,
                        code = info.GroupCode,
                        remark = info.Remark,
                        importResult = info.Result
                    };
                    // Only Succeed counts as a success and gets the localized success text. Any
                    // other result keeps the service's own message.
                    if (info.Result == ImportExportResult.Succeed)
                    {
                        groupImportModel.importMessage = WebUtilities.CurrentUserSR.GetString("importSucceed");
                        successCount++;
                    }
                    else
                    {
                        groupImportModel.importMessage = info.Message;
                    }

                    userModels.Add(groupImportModel);
                }
                // The group import is a success only when every returned entry is Succeed.
                // Otherwise importGroupError is formatted with the success count. An empty result
                // list counts as success.
                if (userModels.Count == successCount)
                {
                    result.message = WebUtilities.CurrentUserSR.GetString("importSucceed");
                    result.result = ActionResultType.succeed;
                }
                else
                {
                    result.message = string.Format(WebUtilities.CurrentUserSR.GetString("importGroupError"), successCount);
                }
                result.data = userModels.OrderByDescending(x => x.importResult);
            }
            catch (OrganizationException ex)
            {
                // A service-level OrganizationException becomes an error result with its localized
                // message. Any other exception is thrown on to the caller.
                ex.StringResouceProvider = WebUtilities.CurrentUserSR;
                result.message = ex.Message;
                result.result = ActionResultType.error;
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return Json(result);
        }

        /// <summary>
        /// Reads the userGroupName, userGroupCode and remark columns. Rows with an empty group name
        /// are skipped even when code or remark is filled. A missing column makes the DataRow
        /// indexer throw.
        /// </summary>
        private List<GroupImportModel> GetGroupImportModelsByExcel(string excelName)
        {
            string physicalPath = Path.Combine(WebUtilities.ContentRootPath, string.Format("wwwroot{0}external{1}temp", Path.DirectorySeparatorChar, Path.DirectorySeparatorChar));

            var filePath = GetTempFilePath(physicalPath, excelName);
            var models = new List<GroupImportModel>();

            try
            {
                DataTable dt = ExcelUtility.RenderDataTableFromExcel(filePath);
                if (dt != null)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        var group = new GroupImportModel()
                        {
                            name = dr["userGroupName"].ToString().Trim(),
                            code = dr["userGroupCode"].ToString().Trim(),
                            remark = dr["remark"].ToString().Trim()
                        };

                        if (!string.IsNullOrEmpty(group.name))
                        {
                            models.Add(group);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return models;
        }




        /// <summary>
        /// 导出部门
        /// </summary>
        /// <param name="fill"></param>
        /// <returns></returns>
        public FileStreamResult DownloadDepartmentImportFile(string fill)
        {
            // When fill is "1", the department template gets one row per department under the top
            // department; otherwise the stored template is streamed as is. The top is taken from
            // DepartmentService here, while the user template starts from the top position.
            string mimeType = "application/octet-stream";
            string filePath = Path.Combine(WebUtilities.ContentRootPath, $"Res{Path.DirectorySeparatorChar}DepartmentImportTemplate.xls");
            string fileDownloadName = "DepartmentImportTemplate.xls";

            if (fill == "1")
            {
                HSSFWorkbook hssfworkbook;

                using (FileStream file = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    hssfworkbook = new HSSFWorkbook(file);
                }

                ISheet sheet = hssfworkbook.GetSheetAt(0);

                // The top department's ID is the root passed to ExportDepartments inside
                // DepartmentFillSheet.
                var topPosition = WebUtilities.DepartmentService.GetTopDepartment();

                DepartmentFillSheet(sheet, topPosition);

                // 导出文件存储到临时文件
                string physicalPath = Path.Combine(WebUtilities.ContentRootPath, string.Format("wwwroot{0}external{1}temp", Path.DirectorySeparatorChar, Path.DirectorySeparatorChar));
                // A new GUID name for each request, written first and then reopened for streaming,
                // as with the user template.
                string newFilePath = $"{physicalPath}{Path.DirectorySeparatorChar}{System.Guid.NewGuid().ToString() + ".xls"}";

                string dir = Path.GetDirectoryName(newFilePath);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                using (FileStream file = new FileStream(newFilePath, FileMode.Create))
                {
                    hssfworkbook.Write(file);
                }

                FileStream fileStream = new FileStream(newFilePath, FileMode.Open);
                return File(fileStream, mimeType, fileDownloadName);
            }
            else
            {
                FileStream fileStream = new FileStream(filePath, FileMode.Open);
                return File(fileStream, mimeType, fileDownloadName);
            }
        }

        /// <summary>
        /// Preview of a department workbook, returning every kept row with total equal to their
        /// count.
        /// </summary>
        public JsonResult GetImportDepartment(string tempFileName)
        {
            var results = GetDepartmentImportModelsByExcel(tempFileName);
            var page = new PageResult<List<DepartmentImportModel>>() { Total = results.Count, Info = results };

            return new JsonResult(new { total = page.Total, rows = page.Info });
        }

        /// <summary>
        /// Builds one DepartmentImportInfo per parsed row, sends the whole list to
        /// ImportDepartments in one call, and reports the entries the service returns instead of
        /// the sheet rows. The debug log lines bracket the conversion and the service call with
        /// millisecond timestamps.
        /// </summary>
        public ActionResult ImportDepartment(string tempFileName)
        {
            var successCount = 0;
            var result = new ActionResultModel();

            IList<DepartmentImportInfo> importList = new List<DepartmentImportInfo>();
            try
            {
                var userModels = GetDepartmentImportModelsByExcel(tempFileName);
                WebUtilities.Logger.Debug("import department info start " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));
                foreach (var user in userModels)
                {
                    DepartmentImportInfo departmentImportExportInfo = new DepartmentImportInfo
                    {
                        DepartmentName = user.name,
                        DepartmentCode = user.code,
                        ParentCode = user.parentCode,
                        ManagerPositionName = user.managerPositionName,
                        ManagerPositionCode = user.managerPositionCode,
                        Remark = user.remark
                    };
                    importList.Add(departmentImportExportInfo);
                }

                // The service receives the rows in sheet order. Parents are referenced by
                // ParentCode, not by ID, so parent links depend on department codes.
                var resultList = WebUtilities.DepartmentService.ImportDepartments(WebUtilities.CurrentUserId, importList);
                userModels = new List<DepartmentImportModel>();
                foreach (var info in resultList)
                {
                    DepartmentImportModel group = new DepartmentImportModel
                    {
                        name = info.DepartmentName,
                        code = info.DepartmentCode,
                        parentCode = info.ParentCode,
                        managerPositionName = info.ManagerPositionName,
                        managerPositionCode = info.ManagerPositionCode,
                        remark = info.Remark,
                        importResult = info.Result
                    };
                    if (info.Result == ImportExportResult.Succeed)
                    {
                        group.importMessage = WebUtilities.CurrentUserSR.GetString("importSucceed");
                        successCount++;
                    }
                    else
                    {
                        group.importMessage = info.Message;
                    }

                    userModels.Add(group);
                }
                WebUtilities.Logger.Debug("import department info e n d " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));
                // Success only when every returned entry is Succeed. Otherwise
                // importDepartmentError carries the number of successful entries.
                if (userModels.Count == successCount)
                {
                    result.message = WebUtilities.CurrentUserSR.GetString("importSucceed");
                    result.result = ActionResultType.succeed;
                }
                else
                {
                    result.message = string.Format(WebUtilities.CurrentUserSR.GetString("importDepartmentError"), successCount);

                }
                result.data = userModels.OrderByDescending(x => x.importResult);
            }
            catch (OrganizationException ex)
            {
                // Only OrganizationException is handled here; it is reported and also logged with
                // the exception object. Other exceptions leave the action.
                ex.StringResouceProvider = WebUtilities.CurrentUserSR;
                result.message = ex.Message;
                result.result = ActionResultType.error;
                WebUtilities.Logger.Error(ex.Message, ex);
            }

            return Json(result);
        }

        /// <summary>
        /// Reads the department columns by header name. Rows without a department name are skipped.
        /// </summary>
        private List<DepartmentImportModel> GetDepartmentImportModelsByExcel(string excelName)
        {
            string physicalPath = Path.Combine(WebUtilities.ContentRootPath, string.Format("wwwroot{0}external{1}temp", Path.DirectorySeparatorChar, Path.DirectorySeparatorChar));

            var filePath = GetTempFilePath(physicalPath, excelName);
            var models = new List<DepartmentImportModel>();

            try
            {
                DataTable dt = ExcelUtility.RenderDataTableFromExcel(filePath);
                if (dt != null)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        var department = new DepartmentImportModel()
                        {
                            name = dr["departmentName"].ToString().Trim(),
                            code = dr["departmentCode"].ToString().Trim(),
                            parentCode = dr["parentDepartmentCode"].ToString().Trim(),
                            managerPositionName = dr["managerPositionName"].ToString().Trim(),
                            managerPositionCode = dr["managerPositionCode"].ToString().Trim(),
                            remark = dr["remark"].ToString().Trim()
                        };

                        if (!string.IsNullOrEmpty(department.name))
                        {
                            // A blank manager position name defaults to the department name
                            // followed by GetDeptManagerPosName, so every kept row has a manager
                            // position name. For example, a department Sales gets Sales followed
                            // by that suffix.
                            if (string.IsNullOrEmpty(department.managerPositionName))
                            {
                                department.managerPositionName = department.name + WebUtilities.GetDeptManagerPosName;
                            }
                            models.Add(department);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return models;
        }

        /// <summary>
        /// Appends five cells per exported department, in this order: name, code, parent code,
        /// manager position name, manager position code. Rows go below the last existing row.
        /// </summary>
        private void DepartmentFillSheet(ISheet sheet, DepartmentInfo topDepartment)
        {
            // 导出部门下的子部门树
            var depts = WebUtilities.DepartmentService.ExportDepartments(topDepartment.ID);

            foreach (var dept in depts)
            {
                IRow lastRow = sheet.CreateRow(sheet.LastRowNum + 1);
                ICell cell = lastRow.CreateCell(0);
                cell.SetCellValue(dept.DepartmentName);
                ICell cell2 = lastRow.CreateCell(1);
                cell2.SetCellValue(dept.DepartmentCode);
                ICell cell3 = lastRow.CreateCell(2);
                cell3.SetCellValue(dept.ParentCode);
                ICell cell4 = lastRow.CreateCell(3);
                cell4.SetCellValue(dept.ManagerPositionName);
                ICell cell5 = lastRow.CreateCell(4);
                cell5.SetCellValue(dept.ManagerPositionCode);
            }
        }



        /// <summary>
        /// Chooses a copy buffer from the file size. The thresholds multiply 1024 by 1000, so the
        /// limits are 5,120,000 and 512,000 bytes. Examples: 6,000,000 bytes gives 1,024,000;
        /// 600,000 gives 102,400; 400,000 gives 10,240. A file of exactly 512,000 bytes still gets
        /// 10,240.
        /// </summary>
        private int GetbufferSizeLength(long fileLength)
        {
            if (fileLength > 1024 * 1000 * 5)//文件大小大于5M，缓存区设置为1M
            {
                return 1024 * 1000;
            }

            if (fileLength > 1024 * 500)//文件大于500KB小于5M,缓存区设置为100KB
            {
                return 1024 * 100;
            }

            return 1024 * 10;//文件不大于500KB,缓存区设置为10KB
        }

        /// <summary>
        /// Resolves a client-supplied temp file name against the temp folder and throws
        /// ArgumentException for a result outside it. The base gets exactly one trailing separator,
        /// so the prefix test cannot match a sibling folder such as temp2. With base
        /// /app/wwwroot/external/temp/, a.xls passes, while ../x.xls resolves to
        /// /app/wwwroot/external/x.xls and throws. An absolute name is returned unchanged by
        /// Path.Combine, so it fails unless it lies inside the base.
        /// </summary>
        private static string GetTempFilePath(string physicalPath, string fileName)
        {
            string basePath = Path.GetFullPath(physicalPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(Path.Combine(basePath, fileName));
            // The comparison is ordinal, so a path differing from the base only in letter case
            // counts as outside.
            if (!fullPath.StartsWith(basePath, StringComparison.Ordinal))
            {
                throw new ArgumentException("Invalid temp file name.", nameof(fileName));
            }
            return fullPath;
        }



        /// <summary>
        /// 导出岗位  
        /// </summary>
        /// <param name="fill"></param>
        /// <returns></returns>
        public FileStreamResult DownloadPositionImportFile(string fill)
        {
            // Position template download. When fill is "1", every position exported under the top
            // position is appended; any other value returns the stored file.
            string mimeType = "application/octet-stream";
            string filePath = Path.Combine(WebUtilities.ContentRootPath, $"Res{Path.DirectorySeparatorChar}PositionImportTemplate.xls");
            string fileDownloadName = "PositionImportTemplate.xls";

            if (fill == "1")
            {
                HSSFWorkbook hssfworkbook;

                using (FileStream file = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    hssfworkbook = new HSSFWorkbook(file);
                }

                ISheet sheet = hssfworkbook.GetSheetAt(0);

                // The top position's ID is the root passed to ExportPositions in
                // PositionFillSheet.
                var topPosition = WebUtilities.PositionService.GetTopPosition();

                PositionFillSheet(sheet, topPosition);

                // 导出文件存储到临时文件
                string physicalPath = Path.Combine(WebUtilities.ContentRootPath, string.Format("wwwroot{0}external{1}temp", Path.DirectorySeparatorChar, Path.DirectorySeparatorChar));
                // GUID-named temp copy, one per request, which is streamed back under the fixed
                // template name.
                string newFilePath = $"{physicalPath}{Path.DirectorySeparatorChar}{System.Guid.NewGuid().ToString() + ".xls"}";

                string dir = Path.GetDirectoryName(newFilePath);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                using (FileStream file = new FileStream(newFilePath, FileMode.Create))
                {
                    hssfworkbook.Write(file);
                }

                FileStream fileStream = new FileStream(newFilePath, FileMode.Open);
                return File(fileStream, mimeType, fileDownloadName);
            }
            else
            {
                FileStream fileStream = new FileStream(filePath, FileMode.Open);
                return File(fileStream, mimeType, fileDownloadName);
            }
        }

        /// <summary>
        /// Preview of a position workbook: all kept rows, with total equal to their count.
        /// </summary>
        public JsonResult GetImportPosition(string tempFileName)
        {
            var results = GetPositionImportModelsByExcel(tempFileName);
            var page = new PageResult<List<PositionImportModel>>() { Total = results.Count, Info = results };
            return new JsonResult(new { total = page.Total, rows = page.Info });
        }

        /// <summary>
        /// Same flow as ImportDepartment, for positions. It makes one ImportPositions call with
        /// name, code, parent code and remark, then reports and counts the entries returned.
        /// </summary>
        public ActionResult ImportPosition(string tempFileName)
        {
            var successCount = 0;
            var result = new ActionResultModel();

            IList<PositionImportInfo> importList = new List<PositionImportInfo>();
            try
            {
                var userModels = GetPositionImportModelsByExcel(tempFileName);
                foreach (var user in userModels)
                {
                    importList.Add(new PositionImportInfo
                    {
                        PositionName = user.name,
                        PositionCode = user.code,
                        ParentCode = user.parentCode,
                        Remark = user.remark
                    });
                }

                // Parent positions are referenced by ParentCode, so parent links depend on codes
                // present in the sheet or already stored.
                var resultList = WebUtilities.PositionService.ImportPositions(WebUtilities.CurrentUserId, importList);
                userModels = new List<PositionImportModel>();
                foreach (var info in resultList)
                {
                    PositionImportModel group = new PositionImportModel
                    {
                        name = info.PositionName,
                        code = info.PositionCode,
                        parentCode = info.ParentCode,
                        remark = info.Remark,
                        importResult = info.Result
                    };
                    if (info.Result == ImportExportResult.Succeed)
                    {
                        group.importMessage = WebUtilities.CurrentUserSR.GetString("importSucceed");
                        successCount++;
                    }
                    else
                    {
                        group.importMessage = info.Message;
                    }

                    userModels.Add(group);
                }
                // Success only when every returned entry is Succeed. Otherwise importPositionError
                // is formatted with the success count.
                if (userModels.Count == successCount)
                {
                    result.message = WebUtilities.CurrentUserSR.GetString("importSucceed");
                    result.result = ActionResultType.succeed;
                }
                else
                {
                    result.message = string.Format(WebUtilities.CurrentUserSR.GetString("importPositionError"), successCount);

                }
                result.data = userModels.OrderByDescending(x => x.importResult);
            }
            catch (OrganizationException ex)
            {
                // The OrganizationException is reported without logging. Other exceptions leave
                // the action.
                ex.StringResouceProvider = WebUtilities.CurrentUserSR;
                result.message = ex.Message;
                result.result = ActionResultType.error;
            }

            return Json(result);
        }

        /// <summary>
        /// Reads the positionName, positionCode, parentPositionCode and remark columns. Rows
        /// without a position name are dropped.
        /// </summary>
        private List<PositionImportModel> GetPositionImportModelsByExcel(string excelName)
        {
            string physicalPath = Path.Combine(WebUtilities.ContentRootPath, string.Format("wwwroot{0}external{1}temp", Path.DirectorySeparatorChar, Path.DirectorySeparatorChar));

            var filePath = GetTempFilePath(physicalPath, excelName);
            var models = new List<PositionImportModel>();

            try
            {
                DataTable dt = ExcelUtility.RenderDataTableFromExcel(filePath);
                if (dt != null)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        var position = new PositionImportModel()
                        {
                            name = dr["positionName"].ToString().Trim(),
                            code = dr["positionCode"].ToString().Trim(),
                            parentCode = dr["parentPositionCode"].ToString().Trim(),
                            remark = dr["remark"].ToString().Trim()
                        };

                        if (!string.IsNullOrEmpty(position.name))
                        {
                            models.Add(position);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return models;
        }

        /// <summary>
        /// Appends the name, code and parent code of each position exported under the top
        /// position's ID, one row per position.
        /// </summary>
        private void PositionFillSheet(ISheet sheet, PositionInfo topPosition)
        {
            // 导出岗位下的子岗位树
            var depts = WebUtilities.PositionService.ExportPositions(topPosition.ID);

            foreach (var dept in depts)
            {
                IRow lastRow = sheet.CreateRow(sheet.LastRowNum + 1);
                ICell cell = lastRow.CreateCell(0);
                cell.SetCellValue(dept.PositionName);
                ICell cell2 = lastRow.CreateCell(1);
                cell2.SetCellValue(dept.PositionCode);
                ICell cell3 = lastRow.CreateCell(2);
                cell3.SetCellValue(dept.ParentCode);
            }
        }




        public ActionResult OrgManage()
        {
            // Only sign-in is checked here. This view gets no function permission check of its
            // own, but it receives the organization-management function code.
            WebUtilities.ValidateSigned(this);

            ViewBag.FunctionCode = WebUtilities.ORGANIZATION_MANAGE_FUNCTION_CODE;

            ViewData["isAdmin"] = 0;
            // isAdmin is 1 only for the Admin role. Every other role keeps 0.
            if (WebUtilities.CurrentUserInfo.Role == UserRole.Admin)
            {
                ViewData["isAdmin"] = 1;
            }

            long topPersonalMaxFolderSize = 0;
            int PersonalMaxFolderSize = 0;

            var result = Website.WebsiteUtility.Instance.SystemManagement.GetInstanceConfig(out var instanceConfig);
            if (result == 0)
            {
                topPersonalMaxFolderSize = instanceConfig.TopPersonalMaxFolderSize;
            }

            // Same derivation as in ImportUsers. A configured size that cannot be read or is not
            // positive gives 1024. Otherwise the size is divided by 1024 twice, so 5,368,709,120
            // gives 5120.
            if (topPersonalMaxFolderSize <= 0)
            {

                PersonalMaxFolderSize = 1024;
            }
            else
            {
                PersonalMaxFolderSize = (int)(topPersonalMaxFolderSize / 1024 / 1024);
            }

            // 二步认证
            int IsGaConValidata = 0;
            LoginStrategyInfo loginStrategy;
            Website.WebsiteUtility.Instance.SystemManagement.GetLoginStrategy(out loginStrategy);
            // IsGaConValidata is 1 only when two-factor validation is enabled and its type is
            // GoogleAuthenticationApp. Any other type leaves it at 0.
            if (loginStrategy.EnableValidateTwoFactor && loginStrategy.EnableValidateTwoFactorType == EnableValidateTwoFactorEnum.GoogleAuthenticationApp)
            {
                IsGaConValidata = 1;
            }

            ViewData["PersonalMaxFolderSize"] = PersonalMaxFolderSize;
            ViewData["IsGaConValidata"] = IsGaConValidata;

            return PartialView();
        }

        /// <summary>
        /// Returns the root of the organization tree, filtered and filled according to a user's
        /// permissions, in a one-element list. When filtering returns null, the list is empty.
        /// </summary>
        public JsonResult OrgTree()
        {
            string userId = WebUtilities.CurrentUserId;

            // With a non-blank seclevelset query value on a SecretEdition instance, the tree is
            // filtered for the administrator's ID instead of the caller's. Without SecretEdition,
            // the parameter has no effect.
            if (!string.IsNullOrWhiteSpace(Request.Query["seclevelset"]) && Website.WebsiteUtility.Instance.InstanceConfiguration.SecretEdition)
            {
                userId = WebUtilities.UserService.GetAdministrator().ID;
            }

            var root = WebUtilities.OrganizationService.GetRoot(false);

            var filteredAndFilled = WebUtilities.OrganizationService.FiltrateAndFillByPermission(userId, root);
            List<OrganizationModel> models = new List<OrganizationModel>();
            if (filteredAndFilled != null)
            {
                // The root's OrganizationType is cast to the tree node kind by its numeric value.
                var model = new OrganizationModel(filteredAndFilled, (OrganizationTreeNodeType)filteredAndFilled.OrganizationType);
                models.Add(model);
            }
            return Json(models);
        }





        //层级式加载子项
        public JsonResult Children(string json)
        {
            // Loads one tree level on demand. The JSON node carries orgId and orgType; the node is
            // fetched, filtered by permission and wrapped in an OrganizationModel, whose children
            // are returned. Errors come back as an ActionResultModel object instead of a children
            // array, so callers must tell the two shapes apart.
            try
            {
                string userId = WebUtilities.CurrentUserId;

                if (!string.IsNullOrWhiteSpace(Request.Query["seclevelset"]) && Website.WebsiteUtility.Instance.InstanceConfiguration.SecretEdition)
                {
                    userId = WebUtilities.UserService.GetAdministrator().ID;
                }

                // A null, empty or malformed body fails here or on the next property access. The
                // general handler below logs it and answers with an error result.
                var node = JsonConvert.DeserializeObject<OrgTreeNodeModel>(json);

                var orgId = node.orgId;

                var orgType = node.orgType;

                switch (orgType)
                {
                    case OrganizationTreeNodeType.VirtualPosition:
                    case OrganizationTreeNodeType.VirtualPositionChildPosition:
                    case OrganizationTreeNodeType.VirtualPositionChildDepartment:
                        // Cuts a virtual ID at the separator and keeps the first non-empty piece.
                        // An ID made only of separators yields no pieces, and the [0] access then
                        // throws; the general handler catches it.
                        orgId = orgId.Split(VIRTUAL_POSITION_ID_SPLITORS, StringSplitOptions.RemoveEmptyEntries)[0];
                        break;
                }

                // Node kinds are cast onto OrganizationType by numeric value. The two virtual
                // child kinds are remapped to Position and Department, while VirtualPosition
                // itself is cast as is.
                OrganizationType queryType = (OrganizationType)orgType;

                if (orgType == OrganizationTreeNodeType.VirtualPositionChildPosition)
                {
                    queryType = OrganizationType.Position;
                }
                else if (orgType == OrganizationTreeNodeType.VirtualPositionChildDepartment)
                {
                    queryType = OrganizationType.Department;
                }

                var org = WebUtilities.OrganizationService.GetOrganizationInfo(orgId, queryType, false);

                var filteredAndFilled = WebUtilities.OrganizationService.FiltrateAndFillByPermission(userId, org);

                // The model is built with the original tree node kind, not the remapped query
                // type, so virtual nodes keep their kind in the response.
                var model = new OrganizationModel(filteredAndFilled, orgType);
                return Json(model.children);
            }
            catch (OrganizationException ex)
            {
                var result = new ActionResultModel();
                ex.StringResouceProvider = (WebUtilities.CurrentUserSR);
                result.message = (ex.Message);
                result.result = (ActionResultType.error);
                return Json(result);
            }
            catch (Exception ex)
            {
                var result = new ActionResultModel();
                // Unexpected errors are logged with the raw JSON body and answered with the fixed
                // message error.
                LogManager.Error("获取组织子级出错:", $"msg:{ex}|json:{json}");
                result.message = "error";
                result.result = (ActionResultType.error);
                return Json(result);
            }
        }

        /// <summary>
        /// Recursively loads the permitted children of a node for the current user and attaches
        /// them to orgInfo. It then descends into each child using that child's own ID and type, so
        /// the whole subtree is filled.
        /// </summary>
        private void GetChildrenByOrgId(string orgId, ref OrganizationInfo orgInfo)
        {
            var org = WebUtilities.OrganizationService.GetOrganizationInfo(orgId, orgInfo.OrganizationType, false);
            var filteredAndFilled = WebUtilities.OrganizationService.FiltrateAndFillByPermission(WebUtilities.CurrentUserId, org);
            if (filteredAndFilled != null && filteredAndFilled.Children != null)
            {
                // orgInfo receives the filtered child list itself. Each element of that list is
                // then expanded by the recursive call.
                orgInfo.Children = filteredAndFilled.Children;

                for (int i = 0; i < filteredAndFilled.Children.Count; i++)
                {
                    var current = filteredAndFilled.Children[i];
                    GetChildrenByOrgId(current.ID, ref current);
                }
            }
        }


        //加载用户
        public JsonResult GetUsers(UserQueryModel model, OrganizationTreeNodeType orgType)
        {
            // Returns one page of users under a node as {total, rows}. A null model returns total
            // 0 and no rows. The search text is lowercased, virtual IDs are cut at the separator,
            // and node kinds are mapped as in Children. Administrators are hidden, external users
            // are shown and IsLike is set.
            try
            {
                var users = new List<UserDictionaryModel>();
                int total = 0;
                if (model != null)
                {
                    if (!string.IsNullOrEmpty(model.content))
                    {
                        model.content = model.content.ToLower();
                    }

                    switch (orgType)
                    {
                        case OrganizationTreeNodeType.VirtualPosition:
                        case OrganizationTreeNodeType.VirtualPositionChildPosition:
                        case OrganizationTreeNodeType.VirtualPositionChildDepartment:
                            model.orgId = model.orgId.Split(VIRTUAL_POSITION_ID_SPLITORS, StringSplitOptions.RemoveEmptyEntries)[0];
                            break;
                    }

                    OrganizationType queryType = (OrganizationType)orgType;

                    if (orgType == OrganizationTreeNodeType.VirtualPositionChildPosition)
                    {
                        queryType = OrganizationType.Position;
                    }
                    else if (orgType == OrganizationTreeNodeType.VirtualPositionChildDepartment)
                    {
                        queryType = OrganizationType.Department;
                    }

                    // Any order value other than the exact string asc, including null, sorts
                    // descending.
                    var orgModel = new OrgQueryInfo()
                    {
                        OrgId = model.orgId,
                        OrgType = queryType,
                        IsChild = model.isChild,
                        HideAdmin = true,
                        IsLike = true,
                        DisplayExternalUser = true,
                        SearchContent = model.content,
                        OrderBy = model.OrderBy,
                        Descending = (model.order != "asc")
                    };
                    // When the request gives no sort field, the current user's first grid view
                    // supplies one. Its SortBy is copied into model.sort, OrderBy is read again
                    // from model.OrderBy, and the direction comes from the view. Without a grid
                    // view, the request's own values stand.
                    if (string.IsNullOrEmpty(model.sort))
                    {
                        var gridView = WebUtilities.GridViewService.GetFirstOrDefaultGridView(WebUtilities.CurrentUserId);//获取第一个视图
                        if (gridView != null)
                        {
                            model.sort = gridView.SortBy;
                            orgModel.OrderBy = model.OrderBy;
                            orgModel.Descending = (gridView.SortDirection == SortDirection.Desc);
                        }
                    }
                    var results = OrgServiceFactory.UserService.GetUserInfos(orgModel, model.page, model.rows);

                    total = results.Total;

                    if (results.Info != null)
                    {
                        // Position-name and department-name orders are applied again in memory to
                        // the returned page. They therefore order rows within that page only, not
                        // across pages. For descending, the ascending result is sorted again in
                        // reverse key order.
                        if (orgModel.OrderBy == OrganizationOrder.ByPositionName)
                        {
                            results.Info = results.Info.OrderBy(x => x.MainPositionName).ToList();
                            if (orgModel.Descending)
                            {
                                results.Info = results.Info.OrderByDescending(x => x.MainPositionName).ToList();
                            }
                        }
                        else if (orgModel.OrderBy == OrganizationOrder.ByDepartmentName)
                        {
                            results.Info = results.Info.OrderBy(x => x.MainDepartmentName).ToList();

                            if (orgModel.Descending)
                            {
                                results.Info = results.Info.OrderByDescending(x => x.MainDepartmentName).ToList();
                            }
                        }
                        // Each returned UserInfo is mapped to a UserDictionaryModel for the grid.
                        users = results.Info.Select(x => new UserDictionaryModel(x)).ToList();
                    }
                }
                return new JsonResult(new { total, rows = users });
            }
            catch (OrganizationException ex)
            {
                var result = new ActionResultModel();
                ex.StringResouceProvider = (WebUtilities.CurrentUserSR);
                result.message = (ex.Message);
                result.result = (ActionResultType.error);
                return Json(result);
            }
        }

        /// <summary>
        /// 获取用户密级设置表信息
        /// </summary>
        /// <param name="model"></param>
        /// <param name="orgType"></param>
        /// <returns></returns>
        public JsonResult GetStrategyUsers(UserQueryModel model, OrganizationTreeNodeType orgType)
        {
            // Builds the query the same way as GetUsers. The page comes from GetStrategyUserInfos
            // and is mapped with MapUserStrategy, without any in-memory re-sort.
            try
            {
                var users = new List<UserDictionaryModel>();
                int total = 0;
                if (model != null)
                {
                    if (!string.IsNullOrEmpty(model.content))
                    {
                        model.content = model.content.ToLower();
                    }

                    switch (orgType)
                    {
                        case OrganizationTreeNodeType.VirtualPosition:
                        case OrganizationTreeNodeType.VirtualPositionChildPosition:
                        case OrganizationTreeNodeType.VirtualPositionChildDepartment:
                            model.orgId = model.orgId.Split(VIRTUAL_POSITION_ID_SPLITORS, StringSplitOptions.RemoveEmptyEntries)[0];
                            break;
                    }

                    OrganizationType queryType = (OrganizationType)orgType;

                    if (orgType == OrganizationTreeNodeType.VirtualPositionChildPosition)
                    {
                        queryType = OrganizationType.Position;
                    }
                    else if (orgType == OrganizationTreeNodeType.VirtualPositionChildDepartment)
                    {
                        queryType = OrganizationType.Department;
                    }

                    // The search text is lowercased first and then URL-decoded. Percent escapes
                    // and plus signs become characters, so a%20b and a+b both become "a b".
                    var orgModel = new OrgQueryInfo()
                    {
                        OrgId = model.orgId,
                        OrgType = queryType,
                        IsChild = model.isChild,
                        HideAdmin = true,
                        IsLike = true,
                        DisplayExternalUser = true,
                        SearchContent = System.Web.HttpUtility.UrlDecode(model.content),
                        OrderBy = model.OrderBy,
                        Descending = (model.order != "asc")
                    };
                    if (string.IsNullOrEmpty(model.sort))
                    {
                        var gridView = WebUtilities.GridViewService.GetFirstOrDefaultGridView(WebUtilities.CurrentUserId);//获取第一个视图
                        if (gridView != null)
                        {
                            model.sort = gridView.SortBy;
                            orgModel.OrderBy = model.OrderBy;
                            orgModel.Descending = (gridView.SortDirection == SortDirection.Desc);
                        }
                    }
                    var results = OrgServiceFactory.UserService.GetStrategyUserInfos(orgModel, model.page, model.rows);

                    total = results.Total;

                    if (results.Info != null)
                    {
                        users = results.Info.Select(x => UserDictionaryModel.MapUserStrategy(x)).ToList();
                    }
                }
                return new JsonResult(new { total, rows = users });
            }
            catch (OrganizationException ex)
            {
                var result = new ActionResultModel();
                ex.StringResouceProvider = (WebUtilities.CurrentUserSR);
                result.message = (ex.Message);
                result.result = (ActionResultType.error);
                return Json(result);
            }
        }

        /// <summary>
        /// 获取用户管理中密级设置表信息
        /// </summary>
        /// <param name="model"></param>
        /// <param name="orgType"></param>
        /// <returns></returns>
        public JsonResult GetSecLevelUsers(UserQueryModel model, OrganizationTreeNodeType orgType)
        {
            // Security-level user list for user management. It works like GetUsers, except that an
            // empty orgId defaults to the top department, and the results come from
            // GetSecLevelUserInfos mapped with MapUserSecLevel.
            try
            {
                var users = new List<UserDictionaryModel>();

                int total = 0;
                if (model != null)
                {
                    if(string.IsNullOrEmpty(model.orgId))
                    {
                        // The top department is looked up with the current token. The other top
                        // lookups in this class take no argument.
                        var top = WebUtilities.DepartmentService.GetTopDepartment(WebUtilities.CurrentToken);
                        model.orgId = top.ID;
                    }

                    if (!string.IsNullOrEmpty(model.content))
                    {
                        model.content = model.content.ToLower();
                    }

                    switch (orgType)
                    {
                        case OrganizationTreeNodeType.VirtualPosition:
                        case OrganizationTreeNodeType.VirtualPositionChildPosition:
                        case OrganizationTreeNodeType.VirtualPositionChildDepartment:
                            model.orgId = model.orgId.Split(VIRTUAL_POSITION_ID_SPLITORS, StringSplitOptions.RemoveEmptyEntries)[0];
                            break;
                    }

                    OrganizationType queryType = (OrganizationType)orgType;

                    if (orgType == OrganizationTreeNodeType.VirtualPositionChildPosition)
                    {
                        queryType = OrganizationType.Position;
                    }
                    else if (orgType == OrganizationTreeNodeType.VirtualPositionChildDepartment)
                    {
                        queryType = OrganizationType.Department;
                    }

                    var orgModel = new OrgQueryInfo()
                    {
                        OrgId = model.orgId,
                        OrgType = queryType,
                        IsChild = model.isChild,
                        HideAdmin = true,
                        IsLike = true,
                        DisplayExternalUser = true,
                        SearchContent = model.content,
                        OrderBy = model.OrderBy,
                        Descending = (model.order != "asc")
                    };
                    if (string.IsNullOrEmpty(model.sort))
                    {
                        var gridView = WebUtilities.GridViewService.GetFirstOrDefaultGridView(WebUtilities.CurrentUserId);//获取第一个视图
                        if (gridView != null)
                        {
                            model.sort = gridView.SortBy;
                            orgModel.OrderBy = model.OrderBy;
                            orgModel.Descending = (gridView.SortDirection == SortDirection.Desc);
                        }
                    }
                    var results = OrgServiceFactory.UserService.GetSecLevelUserInfos(orgModel, model.page, model.rows);

                    total = results.Total;

                    if (results.Info != null)
                    {
                        users = results.Info.Select(x => UserDictionaryModel.MapUserSecLevel(x)).ToList();
                    }
                }
                return new JsonResult(new { total, rows = users });
            }
            catch (OrganizationException ex)
            {
                var result = new ActionResultModel();
                ex.StringResouceProvider = (WebUtilities.CurrentUserSR);
                result.message = (ex.Message);
                result.result = (ActionResultType.error);
                return Json(result);
            }
        }

        //删除
        public JsonResult Delete(string json)
        {
            // Deletes the department or position named in the JSON body. The null check on orgId
            // sits inside the try, but only OrganizationException is caught, so the
            // ArgumentNullException leaves the action. Any other orgType deletes nothing and still
            // reports deleteSucceed.
            var deletedOrg = new OrgDeletedResult();
            var result = new ActionResultModel();
            // The body is deserialized before the try, so a malformed body throws out of the
            // action without a JSON error result.
            var node = JsonConvert.DeserializeObject<OrgMoveModel>(json);
            var id = node.orgId;
            try
            {
                if (id == null)
                    throw new ArgumentNullException("orgId");
                switch (node.orgType)
                {
                    case OrganizationType.Department:
                        var dept = WebUtilities.DepartmentService.GetDepartmentById(id);
                        WebUtilities.DepartmentService.DeleteDepartmentById(WebUtilities.CurrentUserId, id);
                        break;
                    case OrganizationType.Position:
                        var pos = WebUtilities.PositionService.GetPositionById(id);
                        // Leader positions are read before the position is deleted and returned as
                        // OrganizationModel entries. For a position, the positions list sent back
                        // is empty.
                        var leaders = WebUtilities.PositionService.GetLeaderPositions(id);
                        if (leaders != null)
                        {
                            deletedOrg.leaders = leaders.Select(x => new OrganizationModel(x.ID, x.Name, OrganizationType.Position)).ToList();
                        }
                        deletedOrg.positions = new List<PositionStrongModel>();
                        WebUtilities.PositionService.DeletePositionById(WebUtilities.CurrentUserId, id);
                        break;
                    default:
                        break;
                }
                result.data = deletedOrg;
                result.message = (WebUtilities.CurrentUserSR.GetString("deleteSucceed"));
            }
            catch (OrganizationException ex)
            {
                ex.StringResouceProvider = (WebUtilities.CurrentUserSR);
                result.message = (ex.Message);
                result.result = (ActionResultType.error);
            }
            return Json(result);
        }

        //组织上移
        public JsonResult MoveUp(string json)
        {
            // Calls MoveUp on the department or position service, chosen by type, for the current
            // user. Other types change nothing but still return setupSucceed.
            var node = JsonConvert.DeserializeObject<OrgMoveModel>(json);
            var result = new ActionResultModel();
            try
            {
                switch (node.orgType)
                {
                    case OrganizationType.Department:
                        WebUtilities.DepartmentService.MoveUp(WebUtilities.CurrentUserId, node.orgId);
                        break;
                    case OrganizationType.Position:
                        WebUtilities.PositionService.MoveUp(WebUtilities.CurrentUserId, node.orgId);
                        break;
                    default:
                        break;
                }
                result.message = (WebUtilities.CurrentUserSR.GetString("setupSucceed"));
            }
            catch (OrganizationException ex)
            {
                ex.StringResouceProvider = (WebUtilities.CurrentUserSR);
                result.message = (ex.Message);
                result.result = (ActionResultType.error);
            }
            return Json(result);
        }

        //组织下移
        public JsonResult MoveDown(string json)
        {
            // Mirror of MoveUp, using each service's MoveDown. Unknown types still report
            // setupSucceed.
            var node = JsonConvert.DeserializeObject<OrgMoveModel>(json);
            var result = new ActionResultModel();
            try
            {
                switch (node.orgType)
                {
                    case OrganizationType.Department:
                        WebUtilities.DepartmentService.MoveDown(WebUtilities.CurrentUserId, node.orgId);
                        break;
                    case OrganizationType.Position:
                        WebUtilities.PositionService.MoveDown(WebUtilities.CurrentUserId, node.orgId);
                        break;
                    default:
                        break;
                }
                result.message = (WebUtilities.CurrentUserSR.GetString("setupSucceed"));
            }
            catch (OrganizationException ex)
            {
                ex.StringResouceProvider = (WebUtilities.CurrentUserSR);
                result.message = (ex.Message);
                result.result = (ActionResultType.error);
            }
            return Json(result);
        }


        //导出用户
        public ActionResult ExportUsers1(string json)
        {
            // Exports the users under a node into the user export template. Template columns are
            // hidden for fields missing from the current user's first grid view, in one pass
            // before the rows are written and one after. A body that deserializes to null raises
            // OrganizationException, so the caller gets JSON instead of a file.
            try
            {
                var model = JsonConvert.DeserializeObject<UserQueryModel>(json);
                if(model == null)
                {
                    throw new OrganizationException("UserQueryModel is null");
                }

                switch (model.orgType)
                {
                    case OrganizationTreeNodeType.VirtualPosition:
                    case OrganizationTreeNodeType.VirtualPositionChildPosition:
                    case OrganizationTreeNodeType.VirtualPositionChildDepartment:
                        model.orgId = model.orgId.Split(VIRTUAL_POSITION_ID_SPLITORS, StringSplitOptions.RemoveEmptyEntries)[0];
                        break;
                }

                OrganizationType queryType = (OrganizationType)model.orgType;

                if (model.orgType == OrganizationTreeNodeType.VirtualPositionChildPosition)
                {
                    queryType = OrganizationType.Position;
                }
                else if (model.orgType == OrganizationTreeNodeType.VirtualPositionChildDepartment)
                {
                    queryType = OrganizationType.Department;
                }

                string mimeType = "application/octet-stream";
                string filePath = Path.Combine(WebUtilities.ContentRootPath, $"Res{Path.DirectorySeparatorChar}UserExportTemplate.xls");

                //set file name
                string name = "UserInfo.xls";

                HSSFWorkbook hssfworkbook;
                using (FileStream file = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    hssfworkbook = new HSSFWorkbook(file);
                }
                HSSFSheet sheet = hssfworkbook.GetSheetAt(0) as HSSFSheet;
                // cell count
                var row0 = sheet.GetRow(0);
                // LastCellNum is one past the last header cell index, so the loop unhides every
                // header column. For example, 15 header cells give indexes 0 to 14.
                var count = row0.LastCellNum;
                // 客户自定义视图中默认列
                var gridView = WebUtilities.GridViewService.GetFirstOrDefaultGridView(WebUtilities.CurrentUserId);//获取第一个视图
                // Fields lists the field names of the grid view. A view field missing from this
                // list gets its template column hidden.
                var columns = gridView.Fields;

                var viewModels = WebUtilities.UserViewModels;
                for (short i = 0; i < count; i++)
                {
                    sheet.SetColumnHidden(i, false);
                }
                // Maps view fields to template header text: mainDepartmentName to dept,
                // mainPositionName to positionName, genderName to gender and
                // TopPersonalMaxFolderSize to personFolderSize; the rest use the same name. Hidden
                // columns still receive data, because only their visibility changes.
                foreach (var viewModel in viewModels)
                {
                    if (!columns.Contains(viewModel.field))
                    {
                        switch (viewModel.field)
                        {
                            case "mainDepartmentName":
                                RemoveCells(ref sheet, ref row0, "dept");
                                break;
                            case "mainPositionName":
                                RemoveCells(ref sheet, ref row0, "positionName");
                                break;
                            case "groupNames":
                                RemoveCells(ref sheet, ref row0, "groupNames");
                                break;
                            case "statusName":
                                RemoveCells(ref sheet, ref row0, "statusName");
                                break;
                            case "genderName":
                                RemoveCells(ref sheet, ref row0, "gender");
                                break;
                            case "email":
                                RemoveCells(ref sheet, ref row0, "email");
                                break;
                            case "telephone":
                                RemoveCells(ref sheet, ref row0, "telephone");
                                break;
                            case "mobile":
                                RemoveCells(ref sheet, ref row0, "mobile");
                                break;
                            case "fax":
                                RemoveCells(ref sheet, ref row0, "fax");
                                break;
                            case "birthday":
                                RemoveCells(ref sheet, ref row0, "birthday");
                                break;
                            case "TopPersonalMaxFolderSize":
                                RemoveCells(ref sheet, ref row0, "personFolderSize");
                                break;
                            case "expirationDate":
                                RemoveCells(ref sheet, ref row0, "expirationDate");
                                break;
                            default:
                                break;
                        }
                    }
                }

                ISheet worksheet2 = sheet;
                var orgModel = new OrgQueryInfo()
                {
                    OrgId = model.orgId,
                    OrgType = queryType,
                    IsChild = model.isChild,
                    HideAdmin = true,
                    IsLike = true,
                    DisplayExternalUser = true,
                    SearchContent = model.content,
                    OrderBy = model.OrderBy,
                    Descending = (model.order != "asc")
                };

                // Requests page 1 with 65535 users. Together with the header row, this stays
                // within the 65536-row limit of the .xls format that HSSFWorkbook writes.
                var users = WebUtilities.UserService.GetUserInfos(orgModel, 1, 65535);

                // Codes come from two maps built from the position and department trees under the
                // top position. ToDictionary throws on a repeated ID, so each ID must be unique in
                // its export.
                var rootDepartment = WebUtilities.PositionService.GetTopPosition();
                var allPositions = WebUtilities.PositionService.ExportPositions(rootDepartment.ID).ToDictionary(x => x.ID, x => x.PositionCode);

                var allDepartments = WebUtilities.DepartmentService.ExportDepartments(rootDepartment.DepartmentId).ToDictionary(x => x.ID, x => x.DepartmentCode);

                foreach (var userInfo in users.Info)
                {
                    IRow lastRow = worksheet2.CreateRow(worksheet2.LastRowNum + 1);
                    string departCode = "";
                    // A department ID missing from the map leaves departCode null instead of
                    // failing, so column 0 stays empty.
                    allDepartments.TryGetValue(userInfo.MainDepartmentId, out departCode);
                    ICell cell = lastRow.CreateCell(0);
                    cell.SetCellValue(departCode);
                    ICell cell2 = lastRow.CreateCell(1);
                    cell2.SetCellValue(userInfo.MainPositionName);
                    ICell cell3 = lastRow.CreateCell(2);
                    // The position code is read with the indexer. Every non-empty MainPositionId
                    // must therefore be a key of allPositions, or KeyNotFoundException is thrown,
                    // which the OrganizationException handler does not catch.
                    cell3.SetCellValue(string.IsNullOrEmpty(userInfo.MainPositionId) ? "" : allPositions[userInfo.MainPositionId]);

                    ICell cell4 = lastRow.CreateCell(3);
                    cell4.SetCellValue(userInfo.Name);
                    ICell cell5 = lastRow.CreateCell(4);
                    cell5.SetCellValue(userInfo.Account);
                    ICell cell6 = lastRow.CreateCell(5);
                    cell6.SetCellValue(userInfo.Code);
                    ICell cell7 = lastRow.CreateCell(6);
                    cell7.SetCellValue(GetStatusName(userInfo.Status));
                    ICell cell8 = lastRow.CreateCell(7);
                    cell8.SetCellValue(GetGenderName(userInfo.Gender));
                    ICell cell9 = lastRow.CreateCell(8);
                    cell9.SetCellValue(userInfo.Email);
                    ICell cell10 = lastRow.CreateCell(9);
                    cell10.SetCellValue(userInfo.Telephone);
                    ICell cell11 = lastRow.CreateCell(10);
                    cell11.SetCellValue(userInfo.Mobile);
                    ICell cell14 = lastRow.CreateCell(11);
                    cell14.SetCellValue(userInfo.Fax ?? "");
                    ICell cell12 = lastRow.CreateCell(12);
                    // Dates are written as text in the current culture's DateTime format, not as
                    // Excel date cells.
                    cell12.SetCellValue(userInfo.Birthday.HasValue ? userInfo.Birthday.ToString() : "");
                    ICell cell15 = lastRow.CreateCell(13);
                    cell15.SetCellValue(userInfo.ExpirationDate.HasValue ? userInfo.ExpirationDate.ToString() : "");

                    ICell cell16 = lastRow.CreateCell(14);
                    cell16.SetCellValue(userInfo.MaxFolderSzie);
                }

                // Second hiding pass, run after the data rows are in place. It reads the first
                // grid view again and hides the same mapped columns.
                var grid = WebUtilities.GridViewService.GetFirstOrDefaultGridView(WebUtilities.CurrentUserId);//获取第一个视图

                var fields = grid.Fields;
                foreach (var viewModel in viewModels)
                {
                    if (!fields.Contains(viewModel.field))
                    {
                        switch (viewModel.field)
                        {
                            case "mainDepartmentName":
                                RemoveCells(ref sheet, ref row0, "dept");
                                break;
                            case "mainPositionName":
                                RemoveCells(ref sheet, ref row0, "positionName");
                                break;
                            case "groupNames":
                                RemoveCells(ref sheet, ref row0, "groupNames");
                                break;
                            case "statusName":
                                RemoveCells(ref sheet, ref row0, "statusName");
                                break;
                            case "genderName":
                                RemoveCells(ref sheet, ref row0, "gender");
                                break;
                            case "email":
                                RemoveCells(ref sheet, ref row0, "email");
                                break;
                            case "telephone":
                                RemoveCells(ref sheet, ref row0, "telephone");
                                break;
                            case "mobile":
                                RemoveCells(ref sheet, ref row0, "mobile");
                                break;
                            case "fax":
                                RemoveCells(ref sheet, ref row0, "fax");
                                break;
                            case "birthday":
                                RemoveCells(ref sheet, ref row0, "birthday");
                                break;
                            case "TopPersonalMaxFolderSize":
                                RemoveCells(ref sheet, ref row0, "personFolderSize");
                                break;
                            case "expirationDate":
                                RemoveCells(ref sheet, ref row0, "expirationDate");
                                break;
                            default:
                                break;
                        }
                    }
                }


                //物理路径
                string physicalPath = Path.Combine(WebUtilities.ContentRootPath, string.Format("wwwroot{0}external{1}temp", Path.DirectorySeparatorChar, Path.DirectorySeparatorChar));

                // The export is written to a GUID-named temp file, then reopened and streamed.
                string newFilePath = $"{physicalPath}{Path.DirectorySeparatorChar}{System.Guid.NewGuid().ToString() + ".xls"}";

                string dir = Path.GetDirectoryName(newFilePath);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                using (FileStream file = new FileStream(newFilePath, FileMode.Create))
                {
                    hssfworkbook.Write(file);
                }

                FileStream fileStream = new FileStream(newFilePath, FileMode.Open);
                // The download is always named UserInfo.xls, whatever the GUID name on disk.
                return File(fileStream, mimeType, name);
            }
            catch (OrganizationException ex)
            {
                var result = new ActionResultModel();
                ex.StringResouceProvider = (WebUtilities.CurrentUserSR);
                result.message = (ex.Message);
                result.result = (ActionResultType.error);
                return Json(result);
            }
        }


        //导出用户
        public ActionResult ExportUsers(string json)
        {
            // Same export as ExportUsers1, except that the column hiding runs once, after the user
            // rows are written. Errors follow the same path: a null model or a service
            // OrganizationException returns a JSON error instead of a file.
            try
            {
                var model = JsonConvert.DeserializeObject<UserQueryModel>(json);
                if (model == null)
                {
                    throw new OrganizationException("UserQueryModel is null");
                }

                switch (model.orgType)
                {
                    case OrganizationTreeNodeType.VirtualPosition:
                    case OrganizationTreeNodeType.VirtualPositionChildPosition:
                    case OrganizationTreeNodeType.VirtualPositionChildDepartment:
                        model.orgId = model.orgId.Split(VIRTUAL_POSITION_ID_SPLITORS, StringSplitOptions.RemoveEmptyEntries)[0];
                        break;
                }

                OrganizationType queryType = (OrganizationType)model.orgType;

                if (model.orgType == OrganizationTreeNodeType.VirtualPositionChildPosition)
                {
                    queryType = OrganizationType.Position;
                }
                else if (model.orgType == OrganizationTreeNodeType.VirtualPositionChildDepartment)
                {
                    queryType = OrganizationType.Department;
                }

                string mimeType = "application/octet-stream";
                string filePath = Path.Combine(WebUtilities.ContentRootPath, $"Res{Path.DirectorySeparatorChar}UserExportTemplate.xls");

                //set file name
                string name = "UserInfo.xls";

                NPOI.HSSF.UserModel.HSSFWorkbook hssfworkbook = null;
                NPOI.HSSF.UserModel.HSSFSheet sheet;
                using (System.IO.FileStream file = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    hssfworkbook = new NPOI.HSSF.UserModel.HSSFWorkbook(file);
                }

                sheet = hssfworkbook.GetSheetAt(0) as NPOI.HSSF.UserModel.HSSFSheet;
                var row0 = sheet.GetRow(0);
                var count = row0.LastCellNum;

                // 获取需要导出的列
                var viewModels = WebUtilities.UserViewModels;

                //将所有列先还原
                for (short i = 0; i < count; i++)
                {
                    // Clears every hidden flag from the template first, so only the current view
                    // decides which columns end up hidden.
                    sheet.SetColumnHidden(i, false);
                }

                var orgModel = new OrgQueryInfo()
                {
                    OrgId = model.orgId,
                    OrgType = queryType,
                    IsChild = model.isChild,
                    HideAdmin = true,
                    IsLike = true,
                    DisplayExternalUser = true,
                    SearchContent = model.content,
                    OrderBy = model.OrderBy,
                    Descending = (model.order != "asc")
                };

                // One page of up to 65535 users, which together with the header fits the 65536-row
                // limit of an .xls sheet.
                var users = WebUtilities.UserService.GetUserInfos(orgModel, 1, 65535);

                var rootDepartment = WebUtilities.PositionService.GetTopPosition();
                var allPositions = WebUtilities.PositionService.ExportPositions(rootDepartment.ID).ToDictionary(x => x.ID, x => x.PositionCode);

                var allDepartments = WebUtilities.DepartmentService.ExportDepartments(rootDepartment.DepartmentId).ToDictionary(x => x.ID, x => x.DepartmentCode);

                foreach (var userInfo in users.Info)
                {
                    IRow lastRow = sheet.CreateRow(sheet.LastRowNum + 1);
                    string departCode = "";
                    allDepartments.TryGetValue(userInfo.MainDepartmentId, out departCode);
                    ICell cell = lastRow.CreateCell(0);
                    cell.SetCellValue(departCode);
                    ICell cell2 = lastRow.CreateCell(1);
                    cell2.SetCellValue(userInfo.MainPositionName);
                    ICell cell3 = lastRow.CreateCell(2);
                    // Every non-empty MainPositionId must be present in allPositions, because the
                    // indexer throws for a missing key.
                    cell3.SetCellValue(string.IsNullOrEmpty(userInfo.MainPositionId) ? "" : allPositions[userInfo.MainPositionId]);

                    ICell cell4 = lastRow.CreateCell(3);
                    cell4.SetCellValue(userInfo.Name);
                    ICell cell5 = lastRow.CreateCell(4);
                    cell5.SetCellValue(userInfo.Account);
                    ICell cell6 = lastRow.CreateCell(5);
                    cell6.SetCellValue(userInfo.Code);
                    ICell cell7 = lastRow.CreateCell(6);
                    cell7.SetCellValue(GetStatusName(userInfo.Status));
                    ICell cell8 = lastRow.CreateCell(7);
                    cell8.SetCellValue(GetGenderName(userInfo.Gender));
                    ICell cell9 = lastRow.CreateCell(8);
                    cell9.SetCellValue(userInfo.Email);
                    ICell cell10 = lastRow.CreateCell(9);
                    cell10.SetCellValue(userInfo.Telephone);
                    ICell cell11 = lastRow.CreateCell(10);
                    cell11.SetCellValue(userInfo.Mobile);
                    ICell cell14 = lastRow.CreateCell(11);
                    cell14.SetCellValue(userInfo.Fax ?? "");
                    ICell cell12 = lastRow.CreateCell(12);
                    cell12.SetCellValue(userInfo.Birthday.HasValue ? userInfo.Birthday.ToString() : "");
                    ICell cell15 = lastRow.CreateCell(13);
                    cell15.SetCellValue(userInfo.ExpirationDate.HasValue ? userInfo.ExpirationDate.ToString() : "");

                    ICell cell16 = lastRow.CreateCell(14);
                    cell16.SetCellValue(userInfo.MaxFolderSzie);
                }

                var grid = WebUtilities.GridViewService.GetFirstOrDefaultGridView(WebUtilities.CurrentUserId);//获取第一个视图

                // The current user must have a grid view. Its Fields decide which mapped template
                // columns are hidden in the written file.
                var fields = grid.Fields;
                foreach (var viewModel in viewModels)
                {
                    if (!fields.Contains(viewModel.field))
                    {
                        switch (viewModel.field)
                        {
                            case "mainDepartmentName":
                                RemoveCells(ref sheet, ref row0, "dept");
                                break;
                            case "mainPositionName":
                                RemoveCells(ref sheet, ref row0, "positionName");
                                break;
                            case "groupNames":
                                RemoveCells(ref sheet, ref row0, "groupNames");
                                break;
                            case "statusName":
                                RemoveCells(ref sheet, ref row0, "statusName");
                                break;
                            case "genderName":
                                RemoveCells(ref sheet, ref row0, "gender");
                                break;
                            case "email":
                                RemoveCells(ref sheet, ref row0, "email");
                                break;
                            case "telephone":
                                RemoveCells(ref sheet, ref row0, "telephone");
                                break;
                            case "mobile":
                                RemoveCells(ref sheet, ref row0, "mobile");
                                break;
                            case "fax":
                                RemoveCells(ref sheet, ref row0, "fax");
                                break;
                            case "birthday":
                                RemoveCells(ref sheet, ref row0, "birthday");
                                break;
                            case "TopPersonalMaxFolderSize":
                                RemoveCells(ref sheet, ref row0, "personFolderSize");
                                break;
                            case "expirationDate":
                                RemoveCells(ref sheet, ref row0, "expirationDate");
                                break;
                            default:
                                break;
                        }
                    }
                }
                //物理路径
                string physicalPath = Path.Combine(WebUtilities.ContentRootPath, string.Format("wwwroot{0}external{1}temp", Path.DirectorySeparatorChar, Path.DirectorySeparatorChar));

                string newFilePath = $"{physicalPath}{Path.DirectorySeparatorChar}{System.Guid.NewGuid().ToString() + ".xls"}";

                string dir = Path.GetDirectoryName(newFilePath);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                using (FileStream file = new FileStream(newFilePath, FileMode.Create))
                {
                    hssfworkbook.Write(file);
                }

                FileStream fileStream = new FileStream(newFilePath, FileMode.Open);
                return File(fileStream, mimeType, name);
            }
            catch (OrganizationException ex)
            {
                var result = new ActionResultModel();
                ex.StringResouceProvider = (WebUtilities.CurrentUserSR);
                result.message = (ex.Message);
                result.result = (ActionResultType.error);
                return Json(result);
            }
        }




        /// <summary>
        /// Maps a user status to its localized label. Statuses other than Lock, Logoff and Normal
        /// give an empty cell.
        /// </summary>
        private static string GetStatusName(UserStatus status)
        {
            switch (status)
            {
                case UserStatus.Lock:
                    return WebUtilities.CurrentUserSR.GetString("user_status_lock");
                case UserStatus.Logoff:
                    return WebUtilities.CurrentUserSR.GetString("user_status_logoff");
                case UserStatus.Normal:
                    return WebUtilities.CurrentUserSR.GetString("user_status_normal");
                default:
                    return "";
            }
        }

        /// <summary>
        /// Localized gender label. Values other than Male, Unknown and Female give an empty string.
        /// </summary>
        private static string GetGenderName(Gender gender)
        {
            switch (gender)
            {
                case Gender.Male:
                    return WebUtilities.CurrentUserSR.GetString("user_gender_man");
                case Gender.Unknown:
                    return WebUtilities.CurrentUserSR.GetString("user_gender_unkown");
                case Gender.Female:
                    return WebUtilities.CurrentUserSR.GetString("user_gender_woman");
                default:
                    return "";
            }
        }

        /// <summary>
        /// Hides, rather than deletes, the first column whose header text equals cellName exactly
        /// and case-sensitively. Missing or blank header cells are skipped, and when no header
        /// matches the sheet is unchanged. The ref parameters are never reassigned.
        /// </summary>
        private void RemoveCells(ref NPOI.HSSF.UserModel.HSSFSheet sheet, ref NPOI.SS.UserModel.IRow headRow, string cellName)
        {
            short count = headRow.LastCellNum;

            for (short i = 0; i < count; i++)
            {
                // RETURN_BLANK_AS_NULL makes blank or absent header cells come back as null, so
                // they are skipped before their text is read.
                var cell = headRow.GetCell(i, NPOI.SS.UserModel.MissingCellPolicy.RETURN_BLANK_AS_NULL);
                if (cell != null && cellName.Equals(cell.StringCellValue))
                {
                    sheet.SetColumnHidden(i, true);
                    break;
                }

            }
        }

        /// <summary>
        /// Builds a backslash-separated name path for the first department whose trimmed name
        /// equals deptName, adding its ancestors in front by parent code. Example: A (code 1), B
        /// (code 2, parent 1) and C (parent 2) give A\B\C for C. An unknown name returns deptName
        /// unchanged.
        /// </summary>
        private string GetDeptNamePath(IList<DepartmentImportInfo> departments, string deptName)
        {
            string deptNamePath = deptName;
            foreach (var y in departments)
            {
                if (y.DepartmentName.Trim() == deptName.Trim())
                {
                    if (y.ParentCode.Trim() != "")
                    {
                        GetParentDeptNamePath(departments, y.ParentCode, ref deptNamePath);
                    }
                    break;
                }

            }
            return deptNamePath;
        }

        /// <summary>
        /// Looks up a department's name path by ID and fills the given map on first use. When the
        /// map is empty, every department under the top department is added, with a path built from
        /// its parent's entry, so later calls with the same map reuse it. An empty deptId or an
        /// unknown ID returns an empty string.
        /// </summary>
        private string GetDeptNamePath(Dictionary<string, string> keyValues, string deptId)
        {
            string deptName;
            if (string.IsNullOrEmpty(deptId))
            {
                return "";
            }
            if (keyValues == null || keyValues.Count == 0)
            {
                var top = WebUtilities.DepartmentService.GetTopDepartment();
                var departments = WebUtilities.DepartmentService.ExportDepartments(top.ID);

                deptName = string.Empty;
                departments.ToList().ForEach(x =>
                {
                    if (string.IsNullOrEmpty(x.ParentId))
                    {
                        deptName = x.DepartmentName;
                    }
                    else
                    {
                        if (keyValues.ContainsKey(x.ParentId))
                        {
                            deptName = $"{keyValues[x.ParentId]}{Path.DirectorySeparatorChar}{x.DepartmentName}";
                        }
                    }
                    keyValues.Add(x.ID, deptName);
                });
            }

            if (keyValues.ContainsKey(deptId))
            {
                return keyValues[deptId];
            }
            return "";
        }

        /// <summary>
        /// Walks up by parent code, putting each matching department's name and a backslash in
        /// front of the path. The loop does not stop at a match, so every department with that code
        /// is added.
        /// </summary>
        private void GetParentDeptNamePath(IList<DepartmentImportInfo> departments, string deptCode, ref string deptNamePath)
        {
            foreach (var y in departments)
            {
                if (y.DepartmentCode.Trim() == deptCode.Trim())
                {
                    deptNamePath = y.DepartmentName + "\\" + deptNamePath;
                    if (y.ParentCode.Trim() != "")
                    {
                        GetParentDeptNamePath(departments, y.ParentCode, ref deptNamePath);
                    }
                }
            }

        }

        /// <summary>
        /// 导出登录报表
        /// </summary>
        /// <returns></returns>
        public ActionResult ExportLogin()
        {
            // Builds the login report from query parameters. An unparsable date defaults to
            // DateTime.MinValue and an unparsable integer to 0, so a missing type or istype means
            // value 0 of AggereateType and of LoginStatus.
            DateTime begTime;
            DateTime.TryParse(Request.Query["begTime"], out begTime);
            DateTime endTime;
            DateTime.TryParse(Request.Query["endTime"], out endTime);
            int type;
            int.TryParse(Request.Query["type"], out type);
            int isType;
            int.TryParse(Request.Query["istype"], out isType);
            string[] departmentIds = null;
            if (!string.IsNullOrEmpty(Request.Query["DepartmentIds"]))
            {
                // DepartmentIds is a comma-separated list. When it is absent or empty, the
                // department filter stays null.
                departmentIds = Request.Query["DepartmentIds"].ToString().Split(',');
            }

            string mimeType = "application/octet-stream";
            string filePath = Path.Combine(WebUtilities.ContentRootPath, $"Res{Path.DirectorySeparatorChar}UserLoginExportTemplate.xls");
            // The download name starts with the local time formatted yyyyMMddHHmmss, so repeated
            // exports get distinct names down to the second.
            string fileDownloadName = DateTime.Now.ToString("yyyyMMddHHmmss") + "_登录报表.xls";

            HSSFWorkbook hssfworkbook = null;
            using (FileStream file = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                hssfworkbook = new HSSFWorkbook(file);
            }

            ISheet sheet = hssfworkbook.GetSheetAt(0);

            var context = new SelectContext
            {
                Asc = true,
                BeginDateTime = begTime,
                EndDateTime = endTime,
                Type = (AggereateType)type,
                DepartmentId = departmentIds,
                isTrue = (LoginStatus)isType
            };

            var statistics = WebUtilities.AutomaticStatisticsLoginService.ExportAutomaticStatisticsLogin(context);
            if (statistics == null)
            {
                // A null statistics list ends the request with an empty response instead of a
                // file.
                return new EmptyResult();
            }

            // Rows are written in ascending createTime order, whatever order the service returned.
            statistics = statistics.OrderBy(x => x.createTime).ToList();

            foreach (var item in statistics)
            {
                // Each statistics entry triggers two more lookups, one for its login record and
                // one for its user, so the export makes two service calls per row.
                var loginInfo = WebUtilities.AutomaticStatisticsLoginService.GetLoginstatisticsInfo(item.id);
                var user = WebUtilities.UserService.GetUserById(item.userid);

                IRow lastRow = sheet.CreateRow(sheet.LastRowNum + 1);
                ICell cell = lastRow.CreateCell(0);
                cell.SetCellValue(user.Name);
                ICell cell2 = lastRow.CreateCell(1);
                // A loginStatus of 0 is written as logged in. Any other value is written as not
                // logged in and gets a zero date text in the login time column instead of
                // loginDateTime.
                string loginState = loginInfo.loginStatus == 0 ? "登录" : "未登录";
                cell2.SetCellValue(loginState);
                ICell cell3 = lastRow.CreateCell(2);
                cell3.SetCellValue(user.MainDepartmentName);
                ICell cell4 = lastRow.CreateCell(3);
                cell4.SetCellValue(loginInfo.createTime.ToString("yyyy-MM-dd HH:mm:ss"));
                ICell cell5 = lastRow.CreateCell(4);
                if (loginState == "登录")
                {
                    cell5.SetCellValue(loginInfo.loginDateTime.ToString("yyyy-MM-dd HH:mm:ss"));
                }
                else
                {
                    cell5.SetCellValue("0000-00-00 00:00:00");
                }
            }

            // 导出文件存储到临时文件
            string newFilePath = Path.Combine(WebUtilities.ContentRootPath, $"Temp{Path.DirectorySeparatorChar}{System.Guid.NewGuid().ToString() + ".xls"}");

            // This report is written under ContentRootPath/Temp, not the wwwroot/external/temp
            // folder that the import and the other export actions use. The folder is created when
            // missing.
            string dir = Path.GetDirectoryName(newFilePath);
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            using (FileStream file = new FileStream(newFilePath, FileMode.Create))
            {
                hssfworkbook.Write(file);
            }

            FileStream fileStream = new FileStream(newFilePath, FileMode.Open);
            return File(fileStream, mimeType, fileDownloadName);
        }
    }
}
