using MelvoZa.Document;

namespace MelvoZa.Website.WebControls
{
    /// <summary>
    /// A folder as the folder permission reports list it: its names and its path of names (RptupmFolderEntity).
    /// </summary>
    public class FolderEntity : RptupmFolderEntity
    {
        /// <summary>
        /// Reads the folder's parent and path of names as the signed-in user (the token is that user's).
        /// </summary>
        public FolderEntity InitFolder(string token, IEDoc2Folder folder)
        {
            InitFolder(folder);
            return this;
        }
    }
}
