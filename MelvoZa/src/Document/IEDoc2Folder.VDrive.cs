using System;

namespace MelvoZa.Document
{
    /// <summary>
    /// The folder columns the virtual-drive client's models copy.
    /// </summary>
    public partial class IEDoc2Folder
    {
        /// <summary>
        /// Who put the folder in the recycle bin (none when it is not there).
        /// </summary>
        public int? FolderDeleteOperator { get; set; }

        /// <summary>
        /// Its storage area, its versions, its own guid and whether a delete takes its children along: kept by no folder
        /// record yet, so 0, null and false.
        /// </summary>
        public int AreaId { get; set; }

        public int FolderCurVerId { get; set; }

        public int FolderNewestVerId { get; set; }

        public string FolderGuid { get; set; }

        public bool FolderIsCascadeDelete { get; set; }
    }
}
