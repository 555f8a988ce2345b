using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    /// <summary>
    /// The local controls of the security scan (table DmsScanLocalControl).
    /// </summary>
    public interface ISafetyScanManagement
    {
        int GetLocalControlList(int pageNum, int pageSize, bool all, out List<ScanLocalControl> list, out int totalCount);

        int GetLocalControlByID(int id, out ScanLocalControl control);

        int AddLocalControl(ScanLocalControl control);

        int UpdateLocalControl(ScanLocalControl control);

        int DeleteLocalControl(int id);
    }

    public class SafetyScanManagement : EDoc2ServiceBase, ISafetyScanManagement, IBaseManagement
    {
        /// <summary>
        /// A page of the controls (pageNum from 1), or all of them when all is set; with the total count.
        /// </summary>
        public int GetLocalControlList(int pageNum, int pageSize, bool all, out List<ScanLocalControl> list, out int totalCount)
        {
            List<DmsScanLocalControlDataEntity> controls = _instance.DataProviderManager.DmsScanLocalControlDataProvider.Select().OrderBy(c => c.ScanLocalControlId).ToList();
            totalCount = controls.Count;
            IEnumerable<DmsScanLocalControlDataEntity> page = all ? controls : controls.Skip(System.Math.Max(pageNum - 1, 0) * pageSize).Take(pageSize);
            list = page.Select(ToControl).ToList();
            return 0;
        }

        public int GetLocalControlByID(int id, out ScanLocalControl control)
        {
            DmsScanLocalControlDataEntity entity = _instance.DataProviderManager.DmsScanLocalControlDataProvider.SelectByPrimaryKeys(id);
            control = entity == null ? null : ToControl(entity);
            return entity == null ? (int)EDocErrorCode.Unsuccessful : 0;
        }

        public int AddLocalControl(ScanLocalControl control)
        {
            _instance.DataProviderManager.DmsScanLocalControlDataProvider.Insert(Fill(new DmsScanLocalControlDataEntity(), control));
            return 0;
        }

        public int UpdateLocalControl(ScanLocalControl control)
        {
            DmsScanLocalControlDataEntity entity = _instance.DataProviderManager.DmsScanLocalControlDataProvider.SelectByPrimaryKeys(control.ScanLocalControlId);
            if (entity == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            _instance.DataProviderManager.DmsScanLocalControlDataProvider.Update(Fill(entity, control));
            return 0;
        }

        public int DeleteLocalControl(int id)
        {
            return _instance.DataProviderManager.DmsScanLocalControlDataProvider.DeleteByPrimaryKeys(id) > 0 ? 0 : (int)EDocErrorCode.Unsuccessful;
        }

        private static DmsScanLocalControlDataEntity Fill(DmsScanLocalControlDataEntity entity, ScanLocalControl control)
        {
            entity.UserScope = control.UserScope;
            entity.AllowAccessPaths = control.AllowAccessPaths;
            entity.AllowAccessProcess = control.AllowAccessProcess;
            entity.DisallowedAccessType = control.DisallowedAccessType;
            entity.IsEnabled = control.IsEnabled;
            entity.CreateOperator = control.CreateOperator;
            entity.CreateTime = control.CreateTime;
            entity.ModifyOperator = control.ModifyOperator;
            entity.ModifyTime = control.ModifyTime;
            return entity;
        }

        private static ScanLocalControl ToControl(DmsScanLocalControlDataEntity entity)
        {
            return new ScanLocalControl
            {
                ScanLocalControlId = entity.ScanLocalControlId, UserScope = entity.UserScope, AllowAccessPaths = entity.AllowAccessPaths, AllowAccessProcess = entity.AllowAccessProcess,
                DisallowedAccessType = entity.DisallowedAccessType, IsEnabled = entity.IsEnabled, CreateOperator = entity.CreateOperator, CreateTime = entity.CreateTime,
                ModifyOperator = entity.ModifyOperator, ModifyTime = entity.ModifyTime,
            };
        }
    }
}
