/*
 * Describes one share by id, user id, name, share, begin and end times, and permission. It also
 * holds the shared entries and members as EDoc2ShareDocInfo and EDoc2ShareMemberInfo lists, each
 * of which also carries ShareId.
 */
using System;
using System.Collections.Generic;

namespace MelvoZa.Website.Core.Model.VDriveModels.Document
{
    public class EDoc2ShareInfo
    {
        public int ShareId { get; set; }

        public int UserId { get; set; }

        public string ShareName { get; set; }

        public DateTime ShareTime { get; set; }

        public DateTime ShareBeginTime { get; set; }

        public DateTime ShareEndTime { get; set; }

        public int SharePermission { get; set; }


        public List<EDoc2ShareDocInfo> EDoc2ShareDocList { set; get; }

        public List<EDoc2ShareMemberInfo> EDoc2ShareMemberList { set; get; }

        public string UserAccount { set; get; }

        public string UserName { set; get; }
    }
}
