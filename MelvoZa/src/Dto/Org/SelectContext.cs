using System;

namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// What a sign-in report selects: the time span, the departments and whether the users signed in.
    /// </summary>
    public class SelectContext
    {
        public bool Asc { get; set; }
        public DateTime BeginDateTime { get; set; }
        public DateTime EndDateTime { get; set; }
        public AggereateType Type { get; set; }
        public string[] DepartmentId { get; set; }
        public LoginStatus isTrue { get; set; }
    }
}
