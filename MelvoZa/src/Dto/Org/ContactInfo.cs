using System;

namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// A contact: a person outside the organisation that users keep, alone or shared (IsPublic).
    /// </summary>
    public class ContactInfo : OrgBasicInfo
    {
        public string Company { get; set; }

        public string Email { get; set; }

        public string Fax { get; set; }

        public Gender Gender { get; set; }

        public DateTime? Birthday { get; set; }

        public bool IsPublic { get; set; }

        public string Mobile { get; set; }
    }
}
