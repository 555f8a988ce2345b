namespace MelvoZa.ESProvider.Dto
{
    /// <summary>
    /// An entry of the file operation log index (the operation log's fields, its time as indexed).
    /// </summary>
    public class FileLogDto
    {
        public int OptId { get; set; }

        public int OptType { get; set; }

        public int OptResult { get; set; }

        public string OptTime { get; set; }

        public string OptContent { get; set; }

        public int OptSourceId { get; set; }

        public string OptSourceName { get; set; }

        public int OptSourceParentId { get; set; }

        public string OptSourceParentName { get; set; }

        public int OptDestId { get; set; }

        public string OptDestName { get; set; }

        public int UserId { get; set; }

        public string UserRealName { get; set; }

        public string IP { get; set; }

        public string PermCateName { get; set; }

        public string OrgPermCateName { get; set; }

        public string FolderPathName { get; set; }

        public string DeptName { get; set; }
    }
}
