/*
 * Tree node for a group, filled from GroupInfo field by field. Its text repeats the name, and it
 * gets a fixed group icon class.
 */
using System;
using MelvoZa.Dto.Org;

namespace MelvoZa.WebApiServer.Models
{
    public class GroupTreeModel : GroupModel
    {
        public GroupTreeModel(GroupInfo groupInfo)
        {
            id = groupInfo.ID;
            code = groupInfo.Code;
            name = groupInfo.Name;
            text = groupInfo.Name;
            iconCls = "treeUserGroupNodeIcon";
            creator = groupInfo.CreatorName;
            createTime = groupInfo.CreateTime;
            remark = groupInfo.Remark;
            IsSystem = groupInfo.IsSystem;
            // IsSystem is also forced to true when the trimmed creator id is exactly "system",
            // even if the GroupInfo flag is false.
            if (groupInfo.CreatorId.Trim() == "system") IsSystem = true;
            canEdit = true;
        }

        public string iconCls { get; set; }
        public string text { get; set; }
        public bool IsSystem { get; set; }
    }
}
