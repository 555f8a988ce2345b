/*
 * One share member: member type, id and name, tied to a share by ShareId.
 */
namespace MelvoZa.Website.Core.Model.VDriveModels.Document
{
    public class EDoc2ShareMemberInfo
    {
        public int ShareId { get; set; }

        public int MemberType { get; set; }

        public string MemberName { get; set; }

        public int MemberId { set; get; }
    }
}
