using System;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.Document;

namespace MelvoZa.Services
{
    /// <summary>
    /// The checked-out files: the user's own, and all of them for the administrator's list.
    /// </summary>
    public partial class DocumentManagement
    {
        private static readonly Dictionary<string, string> CheckedOutSortFields = new Dictionary<string, string>
        {
            ["name"] = "FileName", ["time"] = "FileModifyTime", ["ver"] = "FileLastVerId", ["size"] = "FileCurSize"
        };

        private IEnumerable<DmsFileDataEntity> CheckedOutFileEntities()
        {
            return _instance.DataProviderManager.DmsFileDataProvider.Query(f => !f.IsDeleted && f.FileState == (int)EDoc2FileStatus.CheckedOut);
        }

        /// <summary>
        /// The files the token's user has checked out.
        /// </summary>
        public int GetAllCheckedoutFile(string token, out List<IEDoc2File> files)
        {
            return GetAllCheckedoutFile(token, "name", false, out files);
        }

        /// <summary>
        /// The files the token's user has checked out, sorted by name, time, ver or size (or a column of the file).
        /// </summary>
        public int GetAllCheckedoutFile(string token, string sortField, bool sortDesc, out List<IEDoc2File> files)
        {
            files = null;
            UserInfoOf(token, out int userId, out int result);
            if (result == (int)EDocErrorCode.Success)
            {
                files = PageOf(CheckedOutFileEntities().Where(f => f.FileCurrentOperatorId == userId), null, 1, 0, CheckedOutSortField(sortField), sortDesc, out int totalCount);
            }
            return result;
        }

        /// <summary>
        /// One page of all checked-out files, by name.
        /// </summary>
        public int GetAllAdminCheckoutFile(string token, int pageNum, int pageSize, out int totalCount, out List<IEDoc2File> files)
        {
            totalCount = 0;
            return GetAllAdminCheckoutFile(token, pageNum, pageSize, ref totalCount, -1, null, "name", false, DateTime.MinValue, DateTime.MaxValue, out files);
        }

        /// <summary>
        /// One page of the checked-out files of a user (all users for -1) whose name holds fileName, changed between
        /// the dates, sorted by sortType.
        /// </summary>
        public int GetAllAdminCheckoutFile(string token, int pageNum, int pageSize, ref int totalCount, int lockerId, string fileName, string sortType, bool sortDesc, DateTime startDate, DateTime endDate, out List<IEDoc2File> files)
        {
            files = null;
            int result = CheckToken(token);
            if (result == (int)EDocErrorCode.Success)
            {
                IEnumerable<DmsFileDataEntity> found = CheckedOutFileEntities()
                    .Where(f => lockerId < 0 || f.FileCurrentOperatorId == lockerId)
                    .Where(f => string.IsNullOrEmpty(fileName) || f.FileName.IndexOf(fileName, StringComparison.OrdinalIgnoreCase) >= 0)
                    .Where(f => f.FileModifyTime >= startDate && f.FileModifyTime.Date <= endDate);
                files = PageOf(found, null, pageNum, pageSize, CheckedOutSortField(sortType), sortDesc, out totalCount);
            }
            return result;
        }

        private static string CheckedOutSortField(string sortField)
        {
            return CheckedOutSortFields.TryGetValue(sortField ?? string.Empty, out string column) ? column : sortField;
        }

        /// <summary>
        /// Stamps the token's user and the time as the file's last change.
        /// </summary>
        public int UpdateFileModifyOperator(string token, int fileId)
        {
            UserInfoOf(token, out int userId, out int result);
            DmsFileDataEntity file = GetFileEntity(fileId);
            if (result == (int)EDocErrorCode.Success && file != null)
            {
                file.FileModifyOperator = userId;
                file.FileModifyTime = DateTime.Now;
                _instance.DataProviderManager.DmsFileDataProvider.Update(file);
            }
            return file == null ? EDoc2WebCode.DS_FileNotFound : result;
        }

        /// <summary>
        /// The user's permission on the attachments of a file: the one on the file.
        /// </summary>
        public int CalculateFileAttachsPerm(string token, int fileId, ref int permission)
        {
            return _instance.EDoc2FileManagement.CalculatePermission(token, fileId, out permission);
        }
    }
}
