using System;

namespace MelvoZa.Website.WebControls
{
    public partial class WebClient
    {
        /// <summary>
        /// The rule that numbers the files of the folder.
        /// </summary>
        private object GetFolderCodeRule(int folderId)
        {
            throw new NotImplementedException();
        }
    }
}
