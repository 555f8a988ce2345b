namespace MelvoZa.WebApiServer.Const
{
    /// <summary>
    /// The fixed ids of the store's top folders.
    /// </summary>
    public class SM
    {
        public enum FolderEnum
        {
            rootFolderId = 1,
            personalFolderId = 2
        }
    }
}
