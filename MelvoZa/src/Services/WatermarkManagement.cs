using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    /// <summary>
    /// Watermarks of folders (table DmsFolderWatermark). A watermark set on folder 0 is the system's; one that
    /// is inherited (Inherit) marks the files of the folders below its folder too.
    /// </summary>
    public class WatermarkManagement : EDoc2ServiceBase, IWatermarkManagement, IBaseManagement
    {
        /// <summary>
        /// The watermarks that mark the folder's files: its own, else the inherited ones of the nearest folder above
        /// it (up to the system's) that has any.
        /// </summary>
        public int GetWatermarkByFolderId(string token, int folderId, out List<EDoc2FolderWatermark> watermarks)
        {
            var provider = _instance.DataProviderManager.DmsFolderWatermarkDataProvider;
            var folder = folderId > 0 ? _instance.DataProviderManager.DmsFolderDataProvider.SelectByPrimaryKeys(folderId) : null;
            var chain = (folder?.FolderPath ?? folderId.ToString()).Split('\\').Select(p => int.TryParse(p, out int id) ? id : -1).Where(id => id > 0).Reverse().ToList();
            chain.Add(0);
            var byFolder = provider.Query(w => chain.Contains(w.FolderId)).ToLookup(w => w.FolderId);
            watermarks = new List<EDoc2FolderWatermark>();
            foreach (int id in chain)
            {
                var found = byFolder[id].Where(w => id == folderId || w.Inherit).OrderBy(w => w.WatermarkId).ToList();
                if (found.Count > 0)
                {
                    watermarks = found.Select(ToWatermark).ToList();
                    break;
                }
            }
            return 0;
        }

        public bool IsExistWatermarkByFolderId(int folderId)
        {
            return GetWatermarkByFolderId(null, folderId, out List<EDoc2FolderWatermark> watermarks) == 0 && watermarks.Count > 0;
        }

        public int GetWatermarkById(string token, int watermarkId, out EDoc2FolderWatermark watermark)
        {
            var entity = _instance.DataProviderManager.DmsFolderWatermarkDataProvider.SelectByPrimaryKeys(watermarkId);
            watermark = entity == null ? null : ToWatermark(entity);
            return entity == null ? (int)EDocErrorCode.Unsuccessful : 0;
        }

        public int SetWatermark(string token, EDoc2FolderWatermark watermark)
        {
            var entity = new DmsFolderWatermarkDataEntity();
            CopyTo(watermark, entity);
            watermark.WatermarkId = Convert.ToInt32(_instance.DataProviderManager.DmsFolderWatermarkDataProvider.Insert(entity));
            return 0;
        }

        public int ChangeWatermark(string token, EDoc2FolderWatermark watermark)
        {
            var provider = _instance.DataProviderManager.DmsFolderWatermarkDataProvider;
            var entity = provider.SelectByPrimaryKeys(watermark.WatermarkId);
            if (entity == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            CopyTo(watermark, entity);
            provider.Update(entity);
            return 0;
        }

        public int DeleteWatermark(string token, int watermarkId)
        {
            return _instance.DataProviderManager.DmsFolderWatermarkDataProvider.DeleteByPrimaryKeys(watermarkId) > 0 ? 0 : (int)EDocErrorCode.Unsuccessful;
        }

        private static void CopyTo(EDoc2FolderWatermark watermark, DmsFolderWatermarkDataEntity entity)
        {
            entity.FolderId = watermark.FolderId;
            entity.WatermarkName = watermark.WatermarkName;
            entity.WatermarkType = watermark.WatermarkType;
            entity.WatermarkAction = watermark.WatermarkAction;
            entity.WatermarkCfg = watermark.WatermarkCfg;
            entity.WatermarkFiletype = watermark.WatermarkFiletype;
            entity.Inherit = watermark.Inherit;
            entity.InheritWatermarkId = watermark.InheritWatermarkId;
        }

        private static EDoc2FolderWatermark ToWatermark(DmsFolderWatermarkDataEntity entity)
        {
            return new EDoc2FolderWatermark
            {
                WatermarkId = entity.WatermarkId,
                FolderId = entity.FolderId,
                WatermarkName = entity.WatermarkName,
                WatermarkType = entity.WatermarkType,
                WatermarkAction = entity.WatermarkAction,
                WatermarkCfg = entity.WatermarkCfg,
                WatermarkFiletype = entity.WatermarkFiletype,
                Inherit = entity.Inherit,
                InheritWatermarkId = entity.InheritWatermarkId
            };
        }
    }
}
