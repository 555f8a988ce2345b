using System.Linq;
using MelvoZa.Api.Services.Organization;
using MelvoZa.Data.DataEntities;
using MelvoZa.Dto.Org;
using MelvoZa.Services;

namespace MelvoZa.Core.Services.Organization
{
    /// <summary>
    /// The saved column views of the user lists.
    /// </summary>
    public class GridViewService : EDoc2ServiceBase, IGridViewService, IBaseService
    {
        private OrganizationServiceManager OrgServiceMgr;

        /// <summary>
        /// The columns of the view a user has before saving one: every column of the user list.
        /// </summary>
        private static readonly string[] DefaultFields = { "name", "account", "code", "mainDepartmentName", "mainPositionName", "groupNames", "statusName",
            "genderName", "email", "telephone", "mobile", "fax", "birthday", "expirationDate", "TopPersonalMaxFolderSize" };

        public GridViewService(OrganizationServiceManager orgServiceMgr)
        {
            OrgServiceMgr = orgServiceMgr;
            Initialize(orgServiceMgr.Instance);
        }

        public GridViewInfo GetFirstOrDefaultGridView(string userId)
        {
            GridViewDataEntity view = OrgServiceMgr.DataProviderManager.GridViewDataProvider.Query(v => v.UserId == userId || v.IsShare)
                .OrderByDescending(v => v.UserId == userId && v.IsDefault).ThenByDescending(v => v.UserId == userId).ThenBy(v => v.ID).FirstOrDefault();
            if (view == null)
            {
                return new GridViewInfo { Name = "default", IsDefault = true, SortBy = "name", Fields = DefaultFields.ToList() };
            }
            return new GridViewInfo
            {
                ID = view.ID,
                UserId = view.UserId,
                Name = view.Name,
                IsShare = view.IsShare,
                IsDefault = view.IsDefault,
                PageSize = view.PageSize,
                SortBy = view.SortBy,
                SortDirection = (SortDirection)view.SortDirection,
                Fields = string.IsNullOrEmpty(view.Fields) ? new System.Collections.Generic.List<string>() : view.Fields.Split(',').ToList()
            };
        }
    }
}
