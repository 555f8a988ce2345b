using System;

namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// The new values of a position, starting from its present ones.
    /// </summary>
    public class PositionChangeInfo
    {
        public PositionChangeInfo(PositionInfo info)
        {
            ID = info.ID;
            Name = info.Name;
            Code = info.Code;
            ParentId = info.ParentId;
            LevelId = info.LevelId;
            Remark = info.Remark;
            EnableTime = info.EnableTime;
            ExpirationTime = info.ExpirationTime;
        }

        public string ID { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        public string ParentId { get; set; }
        public int LevelId { get; set; }
        public string Remark { get; set; }
        public DateTime? EnableTime { get; set; }
        public DateTime? ExpirationTime { get; set; }
    }
}
