/*
 * Copies a GroupInfo's id, code, name, creator name, create time and remark into a web model.
 * Groups built from a GroupInfo always get canEdit true. The parameterless constructor leaves
 * canEdit false.
 */
using System;
using MelvoZa.Dto.Org;

namespace MelvoZa.WebApiServer.Models
{
    public class GroupModel
    {
        public GroupModel()
        {

        }
        public GroupModel(GroupInfo groupInfo)
        {
            this.id = groupInfo.ID;
            this.code = groupInfo.Code;
            this.name = groupInfo.Name;
            this.creator = groupInfo.CreatorName;
            this.createTime = groupInfo.CreateTime;
            this.remark = groupInfo.Remark;
            this.canEdit = true;
        }

        public string id { get; set; }
        public string code { get; set; }
        public string name { get; set; }
        public string creator { get; set; }
        public DateTime? createTime { get; set; }
        public bool canEdit { get; set; }
        public string remark { get; set; }
    }
}
