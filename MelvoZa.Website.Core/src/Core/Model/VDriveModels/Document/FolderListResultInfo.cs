/*
 * Pairs a list of FolderInfo records with the fields inherited from ResultInfo.
 */
using System;
using System.Collections.Generic;

namespace MelvoZa.Website.Core.Model.VDriveModels.Document
{
    /// <summary>
    ///  装载文件夹列表数据的类
    /// </summary>
    [Serializable]
    public class FolderListResultInfo : ResultInfo
    {
        /// <summary>
        /// Not initialized here, so it stays null until a caller assigns a list.
        /// </summary>
        public List<FolderInfo> FolderList { get; set; }
    }
}
