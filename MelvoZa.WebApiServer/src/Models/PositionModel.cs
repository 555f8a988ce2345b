/*
 * Copies a PositionInfo into a web model: id, parent id, code, name, remark and the three times.
 * PositionType goes into orgType and LevelId into level.
 */
using System;
using MelvoZa.Dto.Org;

namespace MelvoZa.WebApiServer.Models
{
    public class PositionModel
    {
        public PositionModel()
        {

        }
        public PositionModel(PositionInfo positionInfo)
        {
            this.id = positionInfo.ID;
            this.parentId = positionInfo.ParentId;
            this.code = positionInfo.Code;
            // LevelId lands in level, not in levelId. This constructor does not set levelId,
            // deptId, parentCode or thirdPartId, so they stay at their defaults.
            this.level = positionInfo.LevelId;
            this.name = positionInfo.Name;
            this.orgType = positionInfo.PositionType;
            this.remark = positionInfo.Remark;
            this.enableTime = positionInfo.EnableTime;
            this.expirationTime = positionInfo.ExpirationTime;
            this.createTime = positionInfo.CreateTime;
        }

        public int level { get; set; }

        public OrganizationType orgType { get; set; }

        public string id { get; set; }
        /// <summary>
        /// These properties are virtual so that subclasses can override them.
        /// </summary>
        public virtual string code { get; set; }
        public virtual string name { get; set; }
        public virtual string deptId { get; set; }
        public virtual string parentId { get; set; }
        public virtual string parentCode { get; set; }
        public virtual int levelId { get; set; }
        public virtual string remark { get; set; }
        public virtual string thirdPartId { get; set; }
        public DateTime? enableTime { get; set; }
        public DateTime? expirationTime { get; set; }
        public DateTime? createTime { get; set; }
    }
}
