using System;

namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// A contact as the REST API gives it.
    /// </summary>
    public class ContactInfoWebApiModel : MemberInfoWebApiModel
    {
        public string Company { get; set; }

        public string Email { get; set; }

        public string Fax { get; set; }

        public int Gender { get; set; }

        public DateTime? Birthday { get; set; }

        public bool IsPublic { get; set; }

        public string Mobile { get; set; }
    }
}
