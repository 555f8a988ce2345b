using System;

namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// How many devices of each kind a member may sign in from at once.
    /// </summary>
    public class DeviceStartegyInfo
    {
        public string ID { get; set; }

        public bool IsOpen { get; set; }

        public DateTime CurTime { get; set; }

        public string CurOpertorId { get; set; }

        public int AppNum { get; set; }

        public int WebNum { get; set; }

        public int VdNum { get; set; }

        public int VBoxNum { get; set; }

        public int IPadNum { get; set; }

        public int MacNum { get; set; }

        public int VdMacNum { get; set; }

        public string MemberId { get; set; }

        public int MemberType { get; set; }

        public string MemberName { get; set; }

        public string CreateUserId { get; set; }

        public DateTime CreateTime { get; set; }

        public string StrType { get; set; }
    }
}
