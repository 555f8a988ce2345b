namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// A search of the organisation by name: the text and the kinds of member to look among.
    /// </summary>
    public class OrgWhereInfoWebApiModel
    {
        public string SearchContent { get; set; }

        public bool AllowUser { get; set; }

        public bool AllowDept { get; set; }

        public bool AllowPosition { get; set; }

        public bool AllowGroup { get; set; }
    }
}
