namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// A directory server users may sign in through.
    /// </summary>
    public class ADServerInfo
    {
        public string Domain { get; set; }

        public string Name { get; set; }

        public ADServerType ADServerType { get; set; }
    }
}
