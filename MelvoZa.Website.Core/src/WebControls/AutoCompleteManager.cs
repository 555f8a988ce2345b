/*
 * Builds autocomplete suggestions from a typed term. It searches users, then groups, then
 * departments, then positions, and stops at a stage once ten matches are collected. Results from
 * all stages share one list, deduplicated by id. Each entry becomes a dictionary whose value
 * encodes the id and a kind code: 1 user, 8 group, 2 department, 4 position. The department and
 * position stages walk the organization tree recursively from its top node with a case-insensitive
 * substring match.
 */
using MelvoZa.Document;
using MelvoZa.Dto;


using MelvoZa.Dto.Org;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;


namespace MelvoZa.Website.WebControls
{
    public class AutoCompleteManager : RichClientControl
    {
        void GetUsers(System.Collections.Generic.Dictionary<string, object> result)
		{
			result["autoCompleteList"] = GetUserQuery((string)Context.Request.Form["key"]);
			result["result"] = 0;
		}
		/// <summary>
		/// Within a stage, the loop can add up to eleven entries before count exceeds maxCount.
		/// UsersToString then keeps only the first ten of the combined list. For example, seven
		/// users leave three open slots, so the group stage runs and the list may reach ten or more
		/// before returning.
		/// </summary>
		public List<Dictionary<string, object>> GetUserQuery(string term) 
		{
			int maxCount = 10;
			List<AcUserInfo> list = new List<AcUserInfo>();
			var queryInfo = new OrgQueryInfo();
			queryInfo.SearchContent = term;
			// Users must start with the term, be enabled, and not be admins. The service is asked
			// for at most 20, which are then sorted by name.
			queryInfo.IsStartWith = true;
			queryInfo.IsChild = true;
			queryInfo.HideAdmin = true;
			queryInfo.Status = UserStatus.Enabled;
			var userList = OrgServiceFactory.UserService.SearchByName(queryInfo, 0, 20).ToList();
			var count = 0;
			if (userList != null)
			{
				foreach (var user in userList.OrderBy(p => p.Name))
				{
					if (count > maxCount)
					{
						break;
					}
					if (!ExistInResult(list, user.IdentityId.ToString()))
					{
						list.Add(new AcUserInfo { Id = user.IdentityId.ToString(), Name = user.Name , Type = 1});
						count++;
					}
				}
				// This early return skips the later stages, so groups appear only when fewer than
				// ten users matched.
				if (list.Count >= maxCount)
				{
					return UsersToString(list);
				}
			}
			var groupList = OrgServiceFactory.GroupService.SearchByName(term).ToList();
			if (groupList != null)
			{
				var userGroupList = groupList.OrderBy(p => p.Name);
				count = 0;
				foreach (var group in userGroupList)
				{
					if (count > maxCount)
					{
						break;
					}
					if (!ExistInResult(list, group.IdentityId.ToString()))
					{
						list.Add(new AcUserInfo { Id = group.IdentityId.ToString(), Name = group.Name, Type = 8});
						count++;
					}

				}
				if (list.Count >= maxCount)
				{
					return UsersToString(list);
				}
			}
			DepartmentInfo topDepartmentInfo;
			WebsiteUtility.Instance.OrgnizationManagement.GetTopDepartmentInfo(WebsiteUtility.CurrentUserToken, out topDepartmentInfo);
			List<DepartmentInfo> childrenDeparts = new List<DepartmentInfo>();
			// The term is lowercased here because the recursive match lowercases only the names. A
			// null term throws at this point.
			GetChildrenDepartments(topDepartmentInfo, childrenDeparts, term.ToLower());
			if (childrenDeparts != null)
			{
				var userDeptList = childrenDeparts.OrderBy(p => p.Name);
				count = 0;
				foreach (var dept in userDeptList)
				{
					if (count > maxCount)
					{
						break;
					}
					if (!ExistInResult(list, dept.IdentityId.ToString()))
					{
						list.Add(new AcUserInfo { Id = dept.IdentityId.ToString(), Name = dept.Name, Type = 2});
						count++;
					}

				}
				if (list.Count >= maxCount)
				{
					return UsersToString(list);
				}
			}

			PositionInfo topPosition;
			WebsiteUtility.Instance.OrgnizationManagement.GetTopPositionInfo(WebsiteUtility.CurrentUserToken, out topPosition);
			List<PositionInfo> childrenPositions = new List<PositionInfo>();
			GetChildrenPositions(topPosition, childrenPositions, term.ToLower());
			if (childrenPositions != null)
			{
				var positionList = childrenPositions.OrderBy(p => p.Name);
				count = 0;
				foreach (var position in positionList)
				{
					if (count > maxCount)
					{
						break;
					}
					if (!ExistInResult(list, position.IdentityId.ToString()))
					{
						list.Add(new AcUserInfo { Id = position.IdentityId.ToString(), Name = position.Name, Type = 4});
						count++;
					}

				}
			}
			return UsersToString(list);
		}
        /// <summary>
        /// Collects positions under rootPosition whose lowercased names contain term. The current
        /// level stops once ten are held, but parent levels keep looping and may add one more each
        /// before checking, so the list can end slightly above ten. Recursion is skipped for a
        /// position whose ID equals its ParentId, since it would otherwise revisit itself without
        /// end.
        /// </summary>
        private void GetChildrenPositions(PositionInfo rootPosition, List<PositionInfo> childrenPositions, string term)
        {
            List<PositionInfo> childPositions;
            WebsiteUtility.Instance.OrgnizationManagement.GetChildPositions(rootPosition.IdentityId, WebsiteUtility.CurrentUserToken, out childPositions);

            foreach (var position in childPositions)
            {
                if (position.Name.ToLower().IndexOf(term) > -1)
                {
                    childrenPositions.Add(position);
                }
                if (childrenPositions.Count >= 10)
                {
                    return;
                }

                if (position.ID != position.ParentId)
                {
                    GetChildrenPositions(position, childrenPositions, term);
                }
            }
        }
        /// <summary>
        /// Walks the whole department subtree depth first, with no count limit and no self-parent
        /// check. Every descendant whose lowercased name contains term is added in visit order, and
        /// the caller sorts them by name afterwards.
        /// </summary>
        public void GetChildrenDepartments(DepartmentInfo departmentInfo, List<DepartmentInfo> childrenDeparts, string term)
        {
            List<DepartmentInfo> childDeptInfos;
            WebsiteUtility.Instance.OrgnizationManagement.GetChildDepartments(departmentInfo.IdentityId, WebsiteUtility.CurrentUserToken, out childDeptInfos);
            foreach (var dept in childDeptInfos)
            {
                if (dept.Name.ToLower().IndexOf(term) > -1)
                {
                    childrenDeparts.Add(dept);
                }
                GetChildrenDepartments(dept, childrenDeparts, term);
            }
        }
		/// <summary>
		/// Compares id strings only, so entries of different kinds that share an id are treated as
		/// duplicates, and the earlier stage wins.
		/// </summary>
		private bool ExistInResult(IList<AcUserInfo> users, string id)
		{
			foreach (AcUserInfo u in users)
			{
				if (u.Id == id)
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Keeps the first ten entries in list order. Each value is "id,type", for example "15,8"
		/// for a group with id 15.
		/// </summary>
		public List<Dictionary<string, object>> UsersToString(List<AcUserInfo> users)
        {
            List<Dictionary<string, object>> dictList = new List<Dictionary<string, object>>();
            users.Take(10).ToList().ForEach(p =>
            {
                Dictionary<string, object> dict = new Dictionary<string, object>();
                dict["text"] = p.Name;
                dict["value"] = string.Format("{0},{1}", p.Id, p.Type);
                dictList.Add(dict);
            });
            return dictList;
        }
    }
    public class AcUserInfo
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public int Type { get; set; }
    }
}
