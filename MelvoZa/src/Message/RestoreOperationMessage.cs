namespace MelvoZa.Message
{
    /// <summary>
    /// An operation that restores a file's index (its content): who asks, the file, its version, type and region.
    /// </summary>
    public class RestoreOperationMessage
    {
        public RestoreOperationMessage(string token, int operatorId, int operateType, int fileId, int fileVerId, string fileExtName, int regionId)
        {
            Token = token;
            OperatorId = operatorId;
            OperateType = operateType;
            FileId = fileId;
            FileVerId = fileVerId;
            FileExtName = fileExtName;
            RegionId = regionId;
        }

        public string Token { get; private set; }

        public int OperatorId { get; private set; }

        public int OperateType { get; private set; }

        public int FileId { get; private set; }

        public int FileVerId { get; private set; }

        public string FileExtName { get; private set; }

        public int RegionId { get; private set; }
    }
}
