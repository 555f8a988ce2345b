/*
 * A serializable property bag that pairs a region's id, name, path mode and RegionFileCypt value
 * with a folder's id, name and path, and holds no logic.
 */
using System;

namespace MelvoZa.Website.WebControls
{
    [Serializable]
    public class StorageDirectory
    {
        public int RegionId { get; set; }

        public string RegionName { get; set; }

        public int FolderId { get; set; }

        public string FolderName { get; set; }

        public string FolderPath
        {
            get;
            set;
        }

        public string RegionPathMode { get; set; }

        public string RegionFileCypt { get; set; }

    }
}
