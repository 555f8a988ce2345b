/*
 * Serves organisation-management actions: each protected handler reads its arguments from the
 * posted form, parses them, calls WebsiteUtility.Instance.OrgnizationManagement or
 * OrgServiceFactory.UserService, and writes its answer into the result dictionary passed in by the
 * caller. One handler reads the query string instead, and the user search reads through
 * PageHelper. Most handlers put the service's integer status under "result", compare it with
 * ResultState.Succeed, and add changed or reloaded records as dictionaries built by GetUserDict,
 * ToUserDict, GetDepartmentDict, GetUserGroupDict or GetMemberDict. When a required integer fails
 * to parse, most handlers return at once and leave result untouched. Handlers that change several
 * records call the service once per record, and nothing here reverts earlier calls when a later
 * one fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Dto.Org;

namespace MelvoZa.Website.WebControls
{
    /// <summary>
    /// 组织机构相关操作控制器
    /// <para>行为标识：<b>OrgnizationManager</b></para>
    /// </summary>
    public partial class OrgnizationManager : RichClientControl
    {

        #region 与岗位相关操作
        
        /// <summary>
        /// 取得岗位下的用户
        /// </summary>
        protected void GetPagedUsersInPosition(Dictionary<string, object> result)
        {
            // Both positionId and pageNum must parse; on failure the handler writes only result =
            // 7 and returns, so no paging fields are sent.
            int positionId;
            if (!int.TryParse((string)Context.Request.Form["positionId"], out positionId))
            {
                result["result"] = 7;
                return;
            }

            int pageNum;
            if (!int.TryParse((string)Context.Request.Form["pageNum"], out pageNum))
            {
                result["result"] = 7;
                return;
            }
            
            int totalCount,pageSize;
            List<UserInfo> pageUsers;
            // The service fills pageSize, totalCount and pageUsers through out arguments, and
            // users is added only when it returns 0. The status itself is never copied into
            // result, so a failed call shows up only as a missing users key beside the echoed
            // paging values.
            if(WebsiteUtility.Instance.OrgnizationManagement.GetPagedUserinfoInPosition(WebsiteUtility.CurrentUserToken,positionId,pageNum,out pageSize,out totalCount, out pageUsers, false)==0)
            {
                List<Dictionary<string,object>> users=pageUsers.Select(GetUserDict).ToList();
				result["users"] = users;
            }
            
            // Written on success and failure alike: pageNum and positionId echo the parsed
            // request, while pageSize and totalCount are the service's out values.
            result["pageNum"] = pageNum;
            result["pageSize"] = pageSize;
            result["totalCount"] = totalCount;
            result["positionId"] = positionId;
        }

        #endregion

        #region 与部门操作相关


        /// <summary>
        /// 通过部门ID取得某一部门
        /// </summary>
        protected void GetSpecificDepartmentByDepartmentId(Dictionary<string, object> result)
        {
            int depthId;

            // This handler reads deptId from the query string rather than the form. A missing or
            // non-integer id returns with nothing written.
            if (!int.TryParse((string)Context.Request.Query["deptId"], out depthId)) return;

            DepartmentInfo dept;

            // The lookup takes no user token. On failure its status goes under result; on success
            // only department is written and result is left unset.
            int res=  WebsiteUtility.Instance.OrgnizationManagement.GetDepartmentByIdentityId(depthId, out dept);
            if (res != (int) ResultState.Succeed)
            {
                result["result"] = res;
                return;
            }
          
            result["department"] = GetDepartmentDict(dept);
        }

        /// <summary>
        /// 创建一个不属于通用类的部门
        /// </summary>
        protected void InsertDepartment(Dictionary<string, object> result)
        {            
            var requestValueConllection = Context.Request.Form;
           
            string parentDepartmentId = (string)requestValueConllection["ParentDeptId"];
            string departmentName = (string)requestValueConllection["name"];
            string departmentCode = (string)requestValueConllection["code"];
            string departmentRemark = (string)requestValueConllection["remark"];
            string level = (string)requestValueConllection["level"];

            int parentDepartmentDepartmentId;
            // Parent id and level are required. Code and remark are passed on as received, and the
            // name is normalised below.
            if (!int.TryParse(parentDepartmentId, out parentDepartmentDepartmentId)) return;

            int level1;
            if (!int.TryParse(level, out level1)) return;

            // Every '#' in the name becomes '&', so "R#D" is stored as "R&D"; a null or empty name
            // is sent as an empty string.
            departmentName = string.IsNullOrEmpty(departmentName) ? "" : departmentName.Replace("#", "&");
            
            int state,departmentId,outValue;

            // On success the service returns the new department's id in departmentId, which the
            // reload below depends on.
            state = WebsiteUtility.Instance.OrgnizationManagement.CreateDepartment(WebsiteUtility.CurrentUserToken,
                parentDepartmentDepartmentId,
                departmentName,
                departmentCode,
                level1,
                departmentRemark, out departmentId, out outValue);

            result["result"] = state;
            // After a successful create the department is reloaded by its new id so the response
            // carries the stored record. The reload's status is not checked, so dept goes to
            // GetDepartmentDict whatever that lookup returned.
            if (state == (int) ResultState.Succeed)
            {                
                
                DepartmentInfo dept;
                WebsiteUtility.Instance.OrgnizationManagement.GetDepartmentByIdentityId(departmentId, out dept);

                result["department"] = GetDepartmentDict(dept);
            }
        }

        /// <summary>
        /// 修改编辑部门信息
        /// </summary>
        protected void UpdateDepartment(Dictionary<string, object> result)
        {
            var requestValueConllection = Context.Request.Form;
            string parentDepartmentId = (string)requestValueConllection["parentDeptId"];
            string departmentId = (string)requestValueConllection["deptId"];
            string departmentName = (string)requestValueConllection["name"];
            string departmentCode = (string)requestValueConllection["code"];
            string departmentRemark = (string)requestValueConllection["remark"];
            string level = (string)requestValueConllection["level"];
            string sortOrder = (string)requestValueConllection["sortOrder"];

            // Same '#' to '&' replacement as InsertDepartment, but here a null name stays null
            // instead of becoming an empty string.
            if (!string.IsNullOrEmpty(departmentName))
                departmentName = departmentName.Replace("#", "&");

            int parentDep;
            int dep;
            int lv;
            int sort;


            // All four integers, including sortOrder, must parse; if any fails the handler returns
            // without a result entry.
            if (!int.TryParse(parentDepartmentId, out parentDep))return;

            if (!int.TryParse(departmentId, out dep)) return;

            if (!int.TryParse(level, out lv)) return;

            if (!int.TryParse(sortOrder, out sort)) return;

            // One call updates name, code, level, remark, sort order and parent together; only its
            // status is returned, not the updated record.
            int state =
                WebsiteUtility.Instance.OrgnizationManagement.ChangeDepartmentAndParentDept(WebsiteUtility.CurrentUserToken,
                    parentDep,
                    dep,
                    departmentName,
                    departmentCode,
                    lv,
                    departmentRemark,
                    sort);
            result["result"] = state;
        }

       

        /// <summary>
        /// 根据部门Id删除部门
        /// </summary>        
        /// <param name="result"></param>
        protected void DeleteDepartment(Dictionary<string, object> result)
        {
            int deptId;
            // A missing or non-integer deptId returns silently; otherwise the delete status is
            // passed straight through.
            if (!int.TryParse((string)Context.Request.Form["deptId"], out deptId)) return;
            int state = WebsiteUtility.Instance.OrgnizationManagement.DeleteDepartment(WebsiteUtility.CurrentUserToken, deptId);

            result["result"] = state;
        }

        /// <summary>
        /// 根据部门Code删除部门
        /// </summary>        
        /// <param name="result"></param>
        protected void DeleteDepartmentByCode(Dictionary<string, object> result)
        {
            string dCode = (string)Context.Request.Form["dCode"];
            // deptId starts at 0 and is filled by reference. The lookup's own return value is
            // ignored, and a deptId still 0 afterwards is treated as no department having that
            // code, reported as result -1.
            int deptId = 0;
            WebsiteUtility.Instance.OrgnizationManagement.GetDepartmentByCode(WebsiteUtility.CurrentUserToken, dCode, ref deptId);
            if (deptId == 0)
            {
                result["result"] = -1;
                return;
            }
            int state = WebsiteUtility.Instance.OrgnizationManagement.DeleteDepartment(WebsiteUtility.CurrentUserToken, deptId);

            result["result"] = state;
        }

        /// <summary>
        /// 取得子部门
        /// </summary>
        /// <param name="result"></param>
        protected void GetChildDepartments(Dictionary<string, object> result)
        {
            string dCode = (string)Context.Request.Form["dCode"];
            // state starts at -1, so a code that matches no department (deptId left at 0) reports
            // -1 without GetChildDepartments being called.
            int state = -1;
            List<DepartmentInfo> depts;
            int deptId = 0;
            WebsiteUtility.Instance.OrgnizationManagement.GetDepartmentByCode(WebsiteUtility.CurrentUserToken, dCode, ref deptId);
            if (deptId != 0)
            {
                // The department id comes before the token here, the reverse of most service calls
                // in this file. depts is read only when the status equals Succeed.
                state = WebsiteUtility.Instance.OrgnizationManagement.GetChildDepartments(deptId,
                    WebsiteUtility.CurrentUserToken, out depts);
                if (state == (int) ResultState.Succeed)
                {
                    List<Dictionary<string, object>> results = new List<Dictionary<string, object>>();

                    foreach (var dept in depts)
                    {
                        results.Add(GetDepartmentDict(dept));
                    }

                    result["depts"] = results;
                }
            }
            result["result"] = state;
        }

        /// <summary>
        /// 修改父级部门
        /// </summary>
        protected void ChangeParentDepartment(Dictionary<string, object> result)
        {
            var requestValueConllection = Context.Request.Form;
            string departmentId = (string)requestValueConllection["departmentId"];
            string newParentDepartmentId = (string)requestValueConllection["newParentDepartmentId"];

            int departmentIdValue;
            int newParentDepartmentIdValue;

            // Both ids must parse. On success the two ids are echoed under department, and the
            // status is written in every case.
            if (!int.TryParse(departmentId, out departmentIdValue)) return;

            if (!int.TryParse(newParentDepartmentId, out newParentDepartmentIdValue)) return;

            int state = WebsiteUtility.Instance.OrgnizationManagement.ChangeParentDepartment(WebsiteUtility.CurrentUserToken, departmentIdValue, newParentDepartmentIdValue);
            if (state == (int) ResultState.Succeed)
            {
                Dictionary<string, object> dept = new Dictionary<string, object>();

                dept["departmentId"] = departmentIdValue;
                dept["newParentDepartmentId"] = newParentDepartmentIdValue;

                result["department"] = dept;
            }
            result["result"] = state;
        }

        /// <summary>
        /// 将指定的部门与相邻部门交换排序
        /// </summary>
        /// <param name="result"></param>
        protected void changeSortOrderForTwosomeDeptNode(Dictionary<string, object> result)
        {
            var requestValueConllection = Context.Request.Form;
            string currentNdDeptId = (string)requestValueConllection["currentNdDeptId"];
            string siblingDeptId = (string)requestValueConllection["siblingNdDeptId"];
            string currentNdSortOrder = (string)requestValueConllection["currentNdSortOrder"];
            string siblingNdSortOrder = (string)requestValueConllection["siblingNdSortOrder"];

            Int32 currentNdDeptIdValue;
            Int32 siblingDeptIdValue;
            Int32 currentNdSortOrderValue;
            Int32 siblingNdSortOrderValue;

            // All four values must parse. The sort orders come from the request, not from the
            // stored records, so the swap uses whatever values the client sent.
            if (!int.TryParse(currentNdDeptId, out currentNdDeptIdValue)) return;

            if (!Int32.TryParse(currentNdSortOrder, out currentNdSortOrderValue)) return;

            if (!int.TryParse(siblingDeptId, out siblingDeptIdValue)) return;

            if (!int.TryParse(siblingNdSortOrder, out siblingNdSortOrderValue)) return;

            


            int state;
            DepartmentInfo currentDept;
            // Both departments are loaded first so that ChangeDepartment can be given their
            // existing Name, Code and Remark and only the sort order changes. If either lookup
            // fails, the handler ends with that status.
            state = WebsiteUtility.Instance.OrgnizationManagement.GetDepartmentByIdentityId(currentNdDeptIdValue, out currentDept);
            if (state != (int) ResultState.Succeed)
            {
                result["result"] = state;
                return;
            }


            DepartmentInfo siblingDept;
            state = WebsiteUtility.Instance.OrgnizationManagement.GetDepartmentByIdentityId(siblingDeptIdValue, out siblingDept);
            if (state != (int) ResultState.Succeed)
            {
                result["result"] = state;
                return;
            }


            // The swap: the current department takes the sibling's sort order and the sibling
            // takes the current one's. With currentNdSortOrder 3 and siblingNdSortOrder 4, the
            // current department is saved with 4 and the sibling with 3.
            state = WebsiteUtility.Instance.OrgnizationManagement.ChangeDepartment(WebsiteUtility.CurrentUserToken,
                currentNdDeptIdValue, currentDept.Name, currentDept.Code, currentDept.Remark, siblingNdSortOrderValue);
            if (state != (int)ResultState.Succeed)
            {
                result["result"] = state;
                return;
            }


            state = WebsiteUtility.Instance.OrgnizationManagement.ChangeDepartment(WebsiteUtility.CurrentUserToken,
                siblingDeptIdValue, siblingDept.Name, siblingDept.Code, siblingDept.Remark, currentNdSortOrderValue);
            // The echoed dept entry already holds the swapped values: currentNdSortOrder carries
            // the sibling's old order, and siblingNdSortOrder the current one's.
            if (state==(int)ResultState.Succeed)
            {
                Dictionary<string, object> dept = new Dictionary<string, object>();

                dept["currentNdDeptId"] = currentNdDeptIdValue;
                dept["siblingNdDeptId"] = siblingDeptIdValue;

                dept["currentNdSortOrder"] = siblingNdSortOrderValue;
                dept["siblingNdSortOrder"] = currentNdSortOrderValue;

                result["dept"] = dept;

            }
            // If the first update succeeded and this second one failed, the handler returns this
            // status while the first department keeps its new order.
            if (state != (int) ResultState.Succeed)
            {
                result["result"] = state;
                return;
            }


            List<DepartmentInfo> depts;
            // On success the whole level is re-read by listing every child of the current
            // department's parent. The final result is the status of this listing, not of the
            // updates, so a failed listing reports failure even though both orders were saved.
            state = WebsiteUtility.Instance.OrgnizationManagement.GetChildDepartments(currentDept.ParentIdentityId,
                WebsiteUtility.CurrentUserToken, out depts);
            if (state == (int)ResultState.Succeed)
            {
                List<Dictionary<string, object>> results = new List<Dictionary<string, object>>();

                foreach (var dept in depts)
                {
                    results.Add(GetDepartmentDict(dept));
                }

                result["depts"] = results;
            }
            result["result"] = state;
        }

        #endregion

        #region 与用户相关操作


        /// <summary>
        /// 分页取得指定用户列表
        /// </summary>
        protected void SearchUserListPaged(Dictionary<string, object> result)
        {          
            // Every argument is read through PageHelper.GetRequestValue, and each OrgWhereInfo
            // filter is set only when its argument is non-empty, leaving the others at their
            // defaults.
            string userToken = WebsiteUtility.CurrentUserToken;           
            string dataFilter = PageHelper.GetRequestValue("dataFileter");
     
	    OrgWhereInfo sUserInfo = new OrgWhereInfo();
            if (!string.IsNullOrEmpty(PageHelper.GetRequestValue("deptIds")))
            {
              
                // Each comma list becomes an integer array through Convert.ToInt32. That call
                // throws on any element that is not an integer string, such as the empty middle
                // entry in "1,,2", so the whole request fails instead of skipping the entry.
                // groupIds and positionIds below follow the same rule.
                string[] aryDeptIds = PageHelper.GetRequestValue("deptIds").Split(new char[1] { ',' });
                int[] aryDeptIdsInt = new int[aryDeptIds.Length];
                for (int i = 0; i < aryDeptIds.Length; i++)
                {
                    aryDeptIdsInt[i] = Convert.ToInt32(aryDeptIds[i]);
                }
                sUserInfo.DeptIds = aryDeptIdsInt;
            }

            if (!string.IsNullOrEmpty(PageHelper.GetRequestValue("groupIds")))
            {
             
                string[] aryDeptIds = PageHelper.GetRequestValue("groupIds").Split(new char[1] { ',' });
                int[] aryDeptIdsInt = new int[aryDeptIds.Length];
                for (int i = 0; i < aryDeptIds.Length; i++)
                {
                    aryDeptIdsInt[i] = Convert.ToInt32(aryDeptIds[i]);
                }
                sUserInfo.GroupIds = aryDeptIdsInt;
            }
            if (!string.IsNullOrEmpty(PageHelper.GetRequestValue("positionIds")))
            {
                
                string[] aryDeptIds = PageHelper.GetRequestValue("positionIds").Split(new char[1] { ',' });
                int[] aryDeptIdsInt = new int[aryDeptIds.Length];
                for (int i = 0; i < aryDeptIds.Length; i++)
                {
                    aryDeptIdsInt[i] = Convert.ToInt32(aryDeptIds[i]);
                }
                sUserInfo.PositionIds = aryDeptIdsInt;
            }
            if (!string.IsNullOrEmpty(PageHelper.GetRequestValue("account")))
            {
                sUserInfo.Account = PageHelper.GetRequestValue("account");
            }
            if (!string.IsNullOrEmpty(PageHelper.GetRequestValue("realName")))
            {                
               sUserInfo.RealName = PageHelper.GetRequestValue("realName");
            }
            if (!string.IsNullOrEmpty(PageHelper.GetRequestValue("searchContent")))
            {
               
                sUserInfo.SearchContent = PageHelper.GetRequestValue("searchContent");
            }
            if (!string.IsNullOrEmpty(PageHelper.GetRequestValue("allowTypes")))
            {                
                // allowTypes stays a string array, and its entries are not checked here.
                sUserInfo.AllowTypes = PageHelper.GetRequestValue("allowTypes").Split(new char[1] { ',' });
            }
            if (!string.IsNullOrEmpty(PageHelper.GetRequestValue("isChild")))
            {
                
                // bool.Parse accepts only true or false, in any letter case and with surrounding
                // spaces; a value such as 1 or yes throws. The same holds for isLike, isStartWith,
                // descending, hideAdmin and displayExternalUser.
                sUserInfo.IsChild = bool.Parse(PageHelper.GetRequestValue("isChild"));
            }
            if (!string.IsNullOrEmpty(PageHelper.GetRequestValue("isLike")))
            {
             
                sUserInfo.IsLike = bool.Parse(PageHelper.GetRequestValue("isLike"));
            }
            if (!string.IsNullOrEmpty(PageHelper.GetRequestValue("isStartWith")))
            {
                
                sUserInfo.IsStartWith = bool.Parse(PageHelper.GetRequestValue("isStartWith"));
            }
            if (!string.IsNullOrEmpty(PageHelper.GetRequestValue("orderBy")))
            {
            
                sUserInfo.OrderBy = PageHelper.GetRequestValue("orderBy");
            }
            if (!string.IsNullOrEmpty(PageHelper.GetRequestValue("descending")))
            {
                sUserInfo.Descending = bool.Parse(PageHelper.GetRequestValue("descending"));
            }

            if (!string.IsNullOrEmpty(PageHelper.GetRequestValue("hideAdmin")))
            {
                sUserInfo.HideAdmin = bool.Parse(PageHelper.GetRequestValue("hideAdmin"));
            }

            if (!string.IsNullOrEmpty(PageHelper.GetRequestValue("displayExternalUser")))
            {
                sUserInfo.DisplayExternalUser = bool.Parse(PageHelper.GetRequestValue("displayExternalUser"));
            }

            int pageNum;
            // Paging falls back to page 1 and 10 rows when the values are absent or not integers,
            // so this handler never exits early on bad paging input.
            if (!int.TryParse(PageHelper.GetRequestValue("pageNum"), out pageNum)) pageNum = 1;

            
            string pSize = PageHelper.GetRequestValue("pageSize");
            int pageSize = 0;
            if (!int.TryParse(pSize, out pageSize)) pageSize = 10;
            PageResult<IList<UserInfo>> pageResult;
            // Rows, page size, page count and total all come back inside pageResult.
            int state = WebsiteUtility.Instance.OrgnizationManagement.SearchUserListPaged(userToken,
                pageNum,
                pageSize,                
                sUserInfo,
                out pageResult);

            List<Dictionary<string, object>> ul =
                    new List<Dictionary<string, object>>();
            // When the search fails or pageResult is null, the user list is empty. A null
            // pageResult reports the requested page size and zero counts.
            if (state == (int)ResultState.Succeed && pageResult != null) 
                ul = pageResult.Info.Select(GetUserDict).ToList();
           
            // Every key is written on both success and failure.
            result["userlist"] = ul;
            result["result"] = state;
            result["pageSize"] = pageResult != null ? (object)pageResult.PageSize : pageSize;
            result["pageNum"] = pageNum;
            result["pageCount"] = pageResult != null ? (object)pageResult.PageCount : 0;
            result["totalCount"] = pageResult != null ? (object)pageResult.Total : 0;
        }

        /// <summary>
        /// 按照用户真实名字分页搜索用户
        /// </summary>      
        protected void SearchUserByName(Dictionary<string, object> result)
        {              
            string userToken = WebsiteUtility.CurrentUserToken;
            int pageNum;
            // Only pageNum is required. A missing or non-integer pageSize or deptId is passed to
            // the service as 0.
            if (!int.TryParse((string)Context.Request.Form["pageNum"], out pageNum)) return;

            string pSize = (string)Context.Request.Form["pageSize"];
            int pageSize = 0;
            if (!int.TryParse(pSize, out pageSize)) pageSize = 0;

            string dtId = (string)Context.Request.Form["deptId"];
            int deptId = 0;
            if (!int.TryParse(dtId, out deptId)) deptId = 0;
           
            string name = (string)Context.Request.Form["name"];

            int totalCount;
            int pageCount;

            

            IList < UserInfo > UserList;
            // pageSize is passed both as an input and as an out argument, so after the call it
            // holds the size the service reports rather than the requested one.
            int state = WebsiteUtility.Instance.OrgnizationManagement.NewSearchUserByName(userToken, deptId, name,
                pageNum, pageSize, out pageSize,
                out pageCount, out totalCount,
                out UserList);

            // UserList is converted with ToUserDict whatever the status, so this line expects the
            // service to supply a list even when the search fails.
            var ul = UserList.Select(ToUserDict).ToList();            
            result["userlist"] = ul;
            result["result"] = state;
            result["pageSize"] = pageSize;
            result["pageNum"] = pageNum;
            result["pageCount"] = pageCount;
            result["totalCount"] = totalCount;
        }

        /// <summary>
        /// 搜索全部用户
        /// </summary>      
        protected void LoadAllUser(Dictionary<string, object> result)
        {
           
            string userToken = WebsiteUtility.CurrentUserToken;

            int pageNum;
            // Same paging rules as SearchUserByName, without the department and name filters.
            if (!int.TryParse((string)Context.Request.Form["pageNum"], out pageNum)) return;

            string pSize = (string)Context.Request.Form["pageSize"];
            int pageSize = 0;
            if (!int.TryParse(pSize, out pageSize)) pageSize = 0;


            int totalCount;
            int pageCount;

            List<UserInfo> userList;

            // As in SearchUserByName, pageSize goes in as the request value and comes back as the
            // service's value.
            int state = WebsiteUtility.Instance.OrgnizationManagement.GetAllUser(userToken, pageNum, pageSize,
                out pageSize,
                out pageCount, out totalCount, 
                out userList);

            // Converted regardless of state, using GetUserDict rather than the ToUserDict used by
            // SearchUserByName.
            var userDicts = userList.Select(GetUserDict).ToList();
            result["userlist"] = userDicts;
            result["result"] = state;
            result["pageSize"] = pageSize;
            result["pageNum"] = pageNum;
            result["pageCount"] = pageCount;
            result["totalCount"] = totalCount;
        }

        /// <summary>
        /// 通过用户ID来加载用户信息
        /// </summary>
        protected void LoadUser(Dictionary<string, object> result)
        {
            int userid;
            // A missing or non-integer userId returns silently.
            if (!int.TryParse((string)Context.Request.Form["userId"], out userid)) return;

            // The user is read through OrgServiceFactory.UserService with no user token; a null
            // return is reported as result 203.
            UserInfo user = OrgServiceFactory.UserService.GetUserByIdentityId(userid, true);

            if (user != null)
            {
                result["user"] = GetUserDict(user);                
                result["result"] = (int) ResultState.Succeed;
            }
            else
            {
                result["result"] = 203;
            }
        }

        /// <summary>
        /// 新增用户
        /// </summary>
        protected void InsertUser(Dictionary<string, object> result)
        {
            var requestValueConllection = Context.Request.Form;
            string departmentId = (string)requestValueConllection["departmentId"];
            string genderStr = (string)requestValueConllection["gender"];
            string loginName = (string)requestValueConllection["loginName"];
            string userRealName = (string)requestValueConllection["userRealName"];
            string userCode = (string)requestValueConllection["userCode"];
            string email = (string)requestValueConllection["email"];
            string telephone = (string)requestValueConllection["telephone"];
            string mobile = (string)requestValueConllection["mobile"];
            string secuQuestion = (string)requestValueConllection["secuQuestion"];
            string secuAnswer = (string)requestValueConllection["secuAnswer"];
            string expiredTime = (string)requestValueConllection["expiredTime"];
            string birthday = (string)requestValueConllection["birthday"];
            string maxFolderSizeValue_MB = (string)requestValueConllection["folderMaxSize"];
            string faxNumber = (string)requestValueConllection["faxNumber"];

            // The new user always gets the instance's configured default password; no password is
            // read from the request.
            InstanceConfigInfo iConfigInfo = WebsiteUtility.InstanceConfig;
                 int departmentId1, gender;
            string loginName1 = loginName;
            string password = iConfigInfo.DefaultUserPassword;
            string userRealName1 = userRealName;
            string userCode1 = userCode;
            string email1 = email;
            string telephone1 = telephone;
            string mobile1 = mobile;
            string secuQuestion1 = secuQuestion;
            string secuAnswer1 = secuAnswer;
            // folderMaxSize is given in megabytes and stored in bytes: "5" becomes 5 × 1024 × 1024
            // = 5242880, and an empty value means 0. A non-numeric value makes Convert.ToInt64
            // throw, and because this runs before the departmentId check it throws even when the
            // department id is also invalid.
            long maxFolderSize = string.IsNullOrEmpty(maxFolderSizeValue_MB) ? 0 : Convert.ToInt64(maxFolderSizeValue_MB) * 1024 * 1024;

            // Only the department id is required. gender defaults to 1 when it is missing or
            // non-numeric.
            if (!int.TryParse(departmentId, out departmentId1)) return;

            if (!int.TryParse(genderStr, out gender)) gender = 1;


            DateTime expTime;
            DateTime birthday1;
            // Missing or unparsable dates are sent as DateTime.MinValue.Date instead of failing
            // the request.
            if (!DateTime.TryParse(expiredTime, out expTime)) expTime = DateTime.MinValue.Date;

            if (!DateTime.TryParse(birthday, out birthday1)) birthday1 = DateTime.MinValue.Date;

            int state;
            int userId;

            state = WebsiteUtility.Instance.OrgnizationManagement.CreateUser(WebsiteUtility.CurrentUserToken,
                       departmentId1, loginName1, password, userRealName1, userCode1, expTime, email1, gender, birthday1,
                       telephone1, mobile1, secuQuestion1, secuAnswer1, maxFolderSize,out userId);
            // On success the new user is reloaded and converted with ToUserDict; if that lookup
            // returns null, only the status is sent.
            if (state == (int)ResultState.Succeed)
            {
                UserInfo user = OrgServiceFactory.UserService.GetUserByIdentityId(userId, true);
                if (user != null) result["user"] = ToUserDict(user);
            }
           result["result"] = state;
        }

        /// <summary>
        /// 修改用户
        /// </summary>       
        protected void UpdateUser(Dictionary<string, object> result)
        {
            var requestValueConllection = Context.Request.Form;
            string id = (string)requestValueConllection["id"];
            string realName = (string)requestValueConllection["userRealName"];
            string email = (string)requestValueConllection["email"];
            string genderStr = (string)requestValueConllection["gender"];
            string birthday = (string)requestValueConllection["birthday"];
            string telephone = (string)requestValueConllection["telephone"];
            string mobile = (string)requestValueConllection["mobile"];
            string face = (string)requestValueConllection["face"];
            string sortOrderStr = (string)requestValueConllection["sortOrder"];
            string userCode = (string)requestValueConllection["userCode"];
            string epxiredTime = (string)requestValueConllection["expiredTime"];
            string maxFolderSizeValue_MB = (string)requestValueConllection["folderMaxSize"];
            string faxNumber = (string)requestValueConllection["faxNumber"];
            // Same megabyte-to-byte conversion as InsertUser. It runs before id is parsed, so a
            // non-numeric folderMaxSize throws even when the id is invalid.
            long maxFolderSize = string.IsNullOrEmpty(maxFolderSizeValue_MB) ? 0 : Convert.ToInt64(maxFolderSizeValue_MB) * 1024 * 1024;
            int id1;
            // id and sortOrder must parse; dates and gender fall back as in InsertUser.
            if (!int.TryParse(id, out id1)) return;

           
            int sortOrder;
            if (!int.TryParse(sortOrderStr, out sortOrder)) return;

            DateTime bDay;
            if (!DateTime.TryParse(birthday, out bDay)) bDay = DateTime.MinValue.Date;


            DateTime expTime;
            if (!DateTime.TryParse(epxiredTime, out expTime)) expTime = DateTime.MinValue.Date;


         
            int gender;
            if (!int.TryParse(genderStr, out gender)) gender = 1;

            // state starts as Succeed, so when IsUserExisted returns false nothing is changed and
            // the client still receives success.
            int state = (int)ResultState.Succeed;
            if (OrgServiceFactory.UserService.IsUserExisted(id1))
            {
                state = WebsiteUtility.Instance.OrgnizationManagement.AdminChangeUserInfo(WebsiteUtility.CurrentUserToken, 
                    id1, realName, userCode,expTime, email, gender, bDay, telephone, mobile, sortOrder,maxFolderSize);
            }
            result["result"] = state;
        }

        /// <summary>
        /// 重置用户密码
        /// </summary>    
        /// <param name="result"></param>
        protected void ResetUserPassword(Dictionary<string, object> result)
        {
            // userIds is required, because Split is called on it directly. Split always yields at
            // least one element, so the length check passes whenever Split returns.
            string userIds = (string)Context.Request.Form["userIds"];
            string[] users = userIds.Split(new char[1] { ',' });
            string failedUserIds = "";

            int userId;

            int state = (int)ResultState.Succeed;
            if (users != null && users.Length > 0)
            {
                foreach (string item in users)
                {
                    // Each entry is trimmed and parsed, and entries that are not integers are
                    // skipped without being reported. A failed reset adds the untrimmed entry plus
                    // a comma, building strings such as "4,9,".
                    if (int.TryParse(item.Trim(), out userId))
                    {
                        state = WebsiteUtility.Instance.OrgnizationManagement.ResetUserPassword(WebsiteUtility.CurrentUserToken,
                            userId);

                        if (state != (int) ResultState.Succeed)
                            failedUserIds = failedUserIds + item + ",";
                    }
                }
            }
          

            // result holds only the status of the last reset attempted. For userIds "1,2" where 1
            // fails and 2 succeeds, result is Succeed and failedUserIds is "1,", so partial
            // failure shows only in failedUserIds.
            result["result"] = state;
            result["userIds"] = userIds;
            result["failedUserIds"] = failedUserIds;
        }


        /// <summary>
        /// 删除用户
        /// </summary>        
        /// <param name="result"></param>        
        protected void DeleteUser(Dictionary<string, object> result)
        {
          
            string userIds = (string)Context.Request.Form["userIds"];
            // As in ResetUserPassword, userIds must be present for Split, and the resulting array
            // is never empty.
            string[] users = userIds.Split(new char[1] { ',' });
            
            string failedUserIds = "";
            int state = (int)ResultState.Succeed;

            if (users != null && users.Length > 0)
            {
                // The raw, untrimmed entries are passed as strings to Logoffs together with the
                // current user's ID. Its outcome is not inspected: result is always Succeed, and
                // failedUserIds is set to the whole input string.
                OrgServiceFactory.UserService.Logoffs(WebsiteUtility.CurrentUserInfo.ID, new List<string>(users));
                failedUserIds = userIds;
            }
            result["result"] = state;
            result["userIds"] = userIds;
            result["failedUserIds"] = failedUserIds;
        }

        #endregion 与组织机构相关操作结束

        #region 与用户操作相关

        /// <summary>
        /// 将当前的用户与下级进行上下移动，目的就是把排序改变
        /// </summary>
        protected void changeSortOrderForTwosomeUserRow(Dictionary<string, object> result)
        {
            var requestValueConllection = Context.Request.Form;
            string userIdsValue = (string)requestValueConllection["userIds"];
            string sortOrders = (string)requestValueConllection["sortOrders"];            
            char[] c = new char[1] { ',' };
            // userIds and sortOrders are parallel comma lists, with entry i of sortOrders as the
            // new order for entry i of userIds. sortOrders needs at least as many entries as
            // userIds, or indexing it throws. With userIds "5,6" and sortOrders "2,1", user 5 is
            // saved with order 2 and user 6 with order 1.
            string[] userIds = userIdsValue.Split(c);
            string[] sortOrderArray = sortOrders.Split(c);
            string userId;
            int uId;
            int sOrder;
            int step = 0;
            int length = userIds.Length;

            // state stays -1 when no pair parses or no listed user exists, so such a request
            // reports -1.
            int state = -1;
            for (step = 0; step < length; step++)
            {
                userId = userIds[step];
                var sortOrder=sortOrderArray[step];
                
                
                // Pairs where either value is not an integer, or whose user is not found, are
                // skipped silently.
                if (int.TryParse(userId, out uId) && int.TryParse(sortOrder, out sOrder))
                {
                    UserInfo user = OrgServiceFactory.UserService.GetUserByIdentityId(uId);
                    if (user != null)
                    {

                        // The user's stored name, email, gender, birthday, telephone and mobile
                        // are passed back unchanged so that only the sort order differs, with an
                        // empty string in the slot after mobile. Reading Birthday.Value throws for
                        // a user whose birthday has no value.
                        state = WebsiteUtility.Instance.OrgnizationManagement.ChangeUserInfo(WebsiteUtility.CurrentUserToken,
                            uId, user.Name, user.Email, (int)user.Gender, user.Birthday.Value, user.Telephone, user.Mobile,"", sOrder);
                        // The loop stops at the first failed update and returns its status; users
                        // updated before it keep their new order.
                        if (state != (int)ResultState.Succeed)
                        {
                            result["result"] = state;
                            return;
                        }
                    }                   
                }
                
            }
            result["result"] = state;
        }

        #endregion 与用户有关的操作结束! 

        #region 与群组相关操作

        /// <summary>
        /// 新增用户组
        /// </summary>
        protected void InsertUserGroup(Dictionary<string, object> result)
        {
            var requestValueConllection = Context.Request.Form;
            string parentUserGroupId = (string)requestValueConllection["parentUserGroupId"];
            string name = (string)requestValueConllection["name"];

            string remark = (string)requestValueConllection["remark"];
            int parentUserGroupIdValue;
            // Only the parent id is required; name and remark are passed as received.
            if (!int.TryParse(parentUserGroupId, out parentUserGroupIdValue)) return;
            int userGroupIdentityId;
            int state = WebsiteUtility.Instance.OrgnizationManagement.CreateUserGroup(WebsiteUtility.CurrentUserToken,
                0, parentUserGroupIdValue, name,remark,
                out userGroupIdentityId);

            result["result"] = state;
            // After a successful create the group is reloaded by its new id for the response; the
            // reload's status is not checked.
            if (state == (int) ResultState.Succeed)
            {
                GroupInfo userGroup;
                WebsiteUtility.Instance.OrgnizationManagement.GetUserGroupById(WebsiteUtility.CurrentUserToken,
                    userGroupIdentityId, out userGroup);
                result["userGroup"] = GetUserGroupDict(userGroup);
            }
        }

        /// <summary>
        /// 修改个人群组
        /// </summary>
        /// <param name="result"></param>
        protected void UpdateUserGroup(Dictionary<string, object> result)
        {
            var requestValueConllection = Context.Request.Form;
            string name = (string)requestValueConllection["name"];                     
            string remark = (string)requestValueConllection["remark"];
            string userGroupIdValue = (string)requestValueConllection["userGroupId"];
            string parentUserGroupValue = (string)requestValueConllection["parentUserGroupId"];
            int userGroupIdValue1;
            // Both the group id and its parent id must parse. The parent goes to ChangeUserGroup
            // with the name and remark, and only the status is returned.
            if (!int.TryParse(userGroupIdValue, out userGroupIdValue1)) return;
            int parentUserGroupValue1;
            if (!int.TryParse(parentUserGroupValue, out parentUserGroupValue1)) return;
            int state = WebsiteUtility.Instance.OrgnizationManagement.ChangeUserGroup(WebsiteUtility.CurrentUserToken,
                userGroupIdValue1,
                name,remark, parentUserGroupValue1);
            result["result"] = state;
        }

        /// <summary>
        /// 删除个人群组
        /// </summary>        
        /// <param name="result"></param>
        protected void DeleteUserGroup(Dictionary<string, object> result)
        {           
            int userGroupValue;
            if (!int.TryParse((string)Context.Request.Form["userGroupId"], out userGroupValue)) return;

            int state =
                 WebsiteUtility.Instance.OrgnizationManagement.DeleteUserGroup(WebsiteUtility.CurrentUserToken,
                 userGroupValue);

            // The id is echoed only on success, so its presence in the response marks a completed
            // delete.
            if (state ==(int) ResultState.Succeed)
            {
                result["userGroupId"] = userGroupValue;
            }
            result["result"] = state;
        }

        /// <summary>
        /// 更改群组的父级群组
        /// </summary>
        protected void UpdateParentForUserGroup(Dictionary<string, object> result)
        {
            var requestValueConllection = Context.Request.Form;
            string orginalparentUserGroupId = (string)requestValueConllection["oldParentUserGroupId"];
            string newParentUserGroupId = (string)requestValueConllection["newParentUserGroupId"];
            string userGroupId = (string)requestValueConllection["UserGroupId"];

            int orginalparentUserGroupId1;
            // The old parent id must parse even though it is not sent to the service; it is only
            // echoed in the response along with the new parent and the group id.
            if (!int.TryParse(orginalparentUserGroupId, out orginalparentUserGroupId1)) return;
            int newParentUserGroupId1;
            if (!int.TryParse(newParentUserGroupId, out newParentUserGroupId1)) return;
            int userGroupId1;
            if (!int.TryParse(userGroupId, out userGroupId1)) return;
            int state =
                WebsiteUtility.Instance.OrgnizationManagement.ChangeParentUserGroup(WebsiteUtility.CurrentUserToken,
                userGroupId1,
                newParentUserGroupId1);
            if (state == (int) ResultState.Succeed)
            {
                Dictionary<string, object> userGroup = new Dictionary<string, object>();
                userGroup["oldParentUserGroupId"] = orginalparentUserGroupId1;
                userGroup["newParentUserGroupId"] = newParentUserGroupId1;
                userGroup["UserGroupId"] = userGroupId1;
                result["userGroup"] = userGroup;
            }
            result["result"] = state;
        }

        /// <summary>
        /// 为用户群组中的人员变更人员
        /// </summary>
        protected void UpdateUserInUserGroup(Dictionary<string, object> result)
        {
            var requestValueConllection = Context.Request.Form;
            string userGroupId = (string)requestValueConllection["UserGroupId"];
            string newUserIds = (string)requestValueConllection["NewUserIds"];
            string orginalUserIds = (string)requestValueConllection["OldUserIds"];
            string newParentGroupIds = (string)requestValueConllection["NewGroupIds"];
            string originalParentGroupIds = (string)requestValueConllection["OldGroupIds"];
            
            int userGroupValue;
            if (!int.TryParse(userGroupId, out userGroupValue)) return;

            char[] c = new char[] { ',' };
            // All four lists must be present, since Split is called on each without a null check.
            // An empty field splits into one empty entry that fails to parse, giving an empty
            // list, and non-integer entries are dropped, so "3,,x,5" yields 3 and 5.
            string[] newUserIdArr = newUserIds.Split(c);            
            string[] oldUserIdArr = orginalUserIds.Split(c);            
            string[] newParentGroupIdArr = newParentGroupIds.Split(c);            
            string[] oldParentGroupIdArr = originalParentGroupIds.Split(c);            

            List<int> addUserIdList = new List<int>();
            List<int> removeUserIdList = new List<int>();
            List<int> addParentGroupIdList = new List<int>();
            List<int> removeParentGroupIdList = new List<int>();

            int index = 0;
            int length = 0;
            index = 0;
            length = newUserIdArr.Length;
            int uId;
            //组装真实的用户id
            for (; index < length; index++)
            {
                if (int.TryParse(newUserIdArr[index], out uId))
                {                  
                        addUserIdList.Add(uId);
                }
            }
            index = 0;
            length = oldUserIdArr.Length;
            int id;
            for (; index < length; index++)
            {
                if (int.TryParse(oldUserIdArr[index], out id))
                {                    
                        removeUserIdList.Add(id);                    
                }
            }
            index = 0;
            length = newParentGroupIdArr.Length;
            int gId;
            for (; index < length; index++)
            {
                if (int.TryParse(newParentGroupIdArr[index], out gId))
                {
                    addParentGroupIdList.Add(gId);                    
                }
            }
            index = 0;
            length = oldParentGroupIdArr.Length;
            int uGId;
            for (; index < length; index++)
            {
                if (int.TryParse(oldParentGroupIdArr[index], out uGId))
                {
                    removeParentGroupIdList.Add(uGId);                    
                }
            }
            // Both variables use Int32.MinValue as a sentinel: userGroupIdValue keeps it unless a
            // removal or an addition succeeds, and state keeps it only when neither call is made.
            int userGroupIdValue = Int32.MinValue;
            int state = Int32.MinValue;

            // Removals run before additions. A user id present in both lists therefore ends up in
            // the group. A request that removes only groups still makes the call.
            if (removeUserIdList.Count > 0 || removeParentGroupIdList.Count > 0)
            {
                state = WebsiteUtility.Instance.OrgnizationManagement.RemoveUsersFromUserGroup(WebsiteUtility.CurrentUserToken,
                    userGroupValue,
                    removeUserIdList,
                    removeParentGroupIdList);
                if (state == (int) ResultState.Succeed)
                {
                    userGroupIdValue = userGroupValue;
                    
                }
            }

            // Added parent group ids are sent along with the added users. A request that adds only
            // groups still makes the call.
            if (addUserIdList.Count > 0 || addParentGroupIdList.Count > 0)
            {
                state = WebsiteUtility.Instance.OrgnizationManagement.AddUsersIntoUserGroup(WebsiteUtility.CurrentUserToken,
                    userGroupValue,
                    addUserIdList,
                    addParentGroupIdList);
                if (state == (int) ResultState.Succeed)
                {
                    userGroupIdValue = userGroupValue;

                }
            }

            // When at least one change succeeded, the members are rebuilt into one list under
            // users: direct users through ToUserDict, then child groups through GetMemberDict.
            // Each read overwrites state, so the reported result is that of GetChildUserGroups,
            // not of the membership changes.
            if (userGroupIdValue != Int32.MinValue)
            {

            
                result["UserGroupId"] = userGroupIdValue;
                List<Dictionary<string, object>> members = new List<Dictionary<string, object>>();

                List<UserInfo> userInfos;
                state = WebsiteUtility.Instance.OrgnizationManagement.GetChildUsersInUserGroup(userGroupValue, out userInfos);
                if (state == (int) ResultState.Succeed)
                {
                    members.AddRange(userInfos.Select(ToUserDict));
                }

                List<GroupInfo> groups;
                // Child groups are fetched with the current user's token, while the user read
                // above takes none.
                state = WebsiteUtility.Instance.OrgnizationManagement.GetChildUserGroups(WebsiteUtility.CurrentUserToken, userGroupValue, out groups);
                if (state == (int) ResultState.Succeed)
                {
                    foreach (var lGroup in groups)
                    {
                        members.Add(GetMemberDict(lGroup));
                    }
                }
                result["users"] = members;
            }

            // A request with no parseable ids in any list makes no call and is reported as
            // Succeed. If both changes were attempted and both failed, the addition's status is
            // reported.
            if (state == Int32.MinValue) state = (int) ResultState.Succeed;

            result["result"] = state;
        }

        #endregion
    }
}
