using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Core.Services.Organization;
using MelvoZa.Data;
using MelvoZa.Data.DataEntities;
using MelvoZa.Log;
using NHibernate;

namespace MelvoZa.Services
{
    /// <summary>
    /// The records of the log archives, kept in table ArchiveRecord; newest first.
    /// </summary>
    public class ArchiveRecordManagement : EDoc2ServiceBase, IArchiveRecordManagement, IBaseManagement
    {
        /// <summary>
        /// A page (from 1) of the archives whose file name contains fileName (all when it is empty).
        /// </summary>
        public int GetArchiveRecordList(string fileName, int pageIndex, int pageSize, out int total, out List<ArchiveRecordModel> list)
        {
            using (ISession session = SessionManager.OpenSession())
            {
                IQueryable<ArchiveRecordDataEntity> query = session.Query<ArchiveRecordDataEntity>();
                if (!string.IsNullOrEmpty(fileName)) query = query.Where(r => r.FileName.Contains(fileName));
                total = query.Count();
                list = query.OrderByDescending(r => r.CreateTime).ThenByDescending(r => r.Id).Skip((pageIndex - 1) * pageSize).Take(pageSize).ToList<ArchiveRecordModel>();
            }
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Records an archive made now by the user the token stands for.
        /// </summary>
        public int Insert(string token, ArchiveRecordModel model)
        {
            var user = OrganizationServiceManager.GetInstance().AuthenticationService.GetAuthenticatedUser(token);
            _instance.DataProviderManager.ArchiveRecordDataProvider.Insert(new ArchiveRecordDataEntity
            {
                RegionId = model.RegionId,
                StorageId = model.StorageId,
                FileName = model.FileName,
                FileKey = model.FileKey,
                CreateTime = DateTime.Now,
                CreatorId = user == null ? 0 : user.IdentityId
            });
            return (int)EDocErrorCode.Success;
        }
    }
}
