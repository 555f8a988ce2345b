/*
 * Manages virtual library nodes stored as a tree, where each row has a ParentId and a Path of IDs
 * joined by backslashes. It forwards to VirtualLibraryDataProvider, converting between
 * VirtualLibraryDataEntity and VirtualLibraryInfo with InfoToEntity and EntityToInfo. Create
 * inserts a row, then builds Path from the new ID and writes it back in a second update. BulkMove
 * lets the provider move the subtree, then re-parents the source row and renames it if its name
 * clashes with a sibling under the target. Single lookups return null when nothing matches, and
 * list methods return an empty list when there are no rows.
 */
using System;
using System.Collections.Generic;
using MelvoZa.Api.Services.VirtualLibrary;
using MelvoZa.Api.VirtualLibrary;
using MelvoZa.Data.DataEntities;
using MelvoZa.Services;

namespace MelvoZa.Core.Services.VirtualLibrary
{
    public class VirtualLibraryManagement : EDoc2ServiceBase, IVirtualLibraryManagement
    {
        public VirtualLibraryInfo CheckExist(string indexName, int parentId)
        {
            var res = Instance.DataProviderManager.VirtualLibraryDataProvider.CheckExist(indexName, parentId);
            if (res != null)
            {
                return EntityToInfo(res);
            }
            return null;
        }

        public VirtualLibraryInfo GetModelById(int id)
        {
            var res = Instance.DataProviderManager.VirtualLibraryDataProvider.GetModelById(id);
            if (res != null)
            {
                return EntityToInfo(res);
            }
            return null;
        }

        /// <summary>
        /// On entry, info.Path is treated as the prefix for the new node. For example, "3\7" with
        /// new ID 12 becomes "3\7\12", while "0" with ID 12 becomes "12".
        /// </summary>
        public int Create(VirtualLibraryInfo info)
        {
            VirtualLibraryDataEntity enitity = InfoToEntity(info);
            Instance.DataProviderManager.VirtualLibraryDataProvider.Create(enitity);
            // If the provider leaves ID at 0, info keeps its incoming ID and Path, and the update
            // below still runs with that ID.
            if (enitity.ID != 0)
            {
                int tempId = 0;
                int.TryParse(enitity.ID.ToString(), out tempId);
                info.ID = tempId;
                info.Path = info.Path == "0" ? info.ID.ToString() : info.Path + "\\" + info.ID.ToString();
            }
            // The update is called through Instance.VirtualLibraryManagement and rewrites every
            // mapped field from info, including the new Path.
            Instance.VirtualLibraryManagement.UpdateByPrimaryKeys(info, info.ID);
            return enitity.ID;
        }

        public void Delete(int id)
        {
            Instance.DataProviderManager.VirtualLibraryDataProvider.Delete(id);
        }

        public void DeleteByPath(string path)
        {
            // When DatabaseType is 3, each backslash becomes four before the path reaches the
            // provider, so "3\7" is passed as "3\\\\7".
            if (_instance.DatabaseType == 3)
            {
                path = path.Replace("\\", @"\\\\");
            }
            Instance.DataProviderManager.VirtualLibraryDataProvider.DeleteByPath(path);
        }

        /// <summary>
        /// The provider moves the subtree first. After that the source row itself gets its new
        /// parent, a Path under the target, and a Name that does not clash with its new
        /// siblings.
        /// </summary>
        public void BulkMove(VirtualLibraryInfo source, VirtualLibraryInfo target, string operatorId, string operatorName)
        {
            // The entity is copied from source, so fields not reassigned below, such as Value and
            // CreateId, are written back unchanged.
            VirtualLibraryDataEntity enitity = InfoToEntity(source);
            VirtualLibraryDataEntity targetEn = InfoToEntity(target);
            Instance.DataProviderManager.VirtualLibraryDataProvider.BulkMove(enitity, targetEn, operatorId, operatorName);
            enitity.ParentId = target.ID;
            // The Path is rebuilt from the target's path plus the source ID. For example, target
            // Path "3\7" and source ID 12 give "3\7\12".
            enitity.Path = target.Path + "\\" + source.ID.ToString();
            enitity.ModifyCreateId = operatorId;
            // The result goes into Name, and ModifyName records the operator.
            enitity.Name = GetCopyFolderName(target.ID, source.ID, enitity.Name);
            enitity.ModifyName = operatorName;
            enitity.ModifyTime = DateTime.Now;
            // The final update is keyed by source.ID and writes every field copied into the
            // entity.
            Instance.DataProviderManager.VirtualLibraryDataProvider.UpdateByPrimaryKeys(enitity, source.ID);
        }

        /// <summary>
        /// Keeps name when no sibling under targetId has it, or when the only match is the source
        /// row itself. Otherwise it tries name(1), name(2) and so on until a candidate is free or
        /// belongs to the source. For example, "Docs" with "Docs" and "Docs(1)" already under the
        /// target gives "Docs(2)". Each loop pass queries the provider twice.
        /// </summary>
        private string GetCopyFolderName(int targetId, int sourceId, string name)
        {
            var res = CheckData(targetId, name);
            if (res == null || res.ID == sourceId)
            {
                return name;
            }
            else
            {
                int i = 1;
                string renameFormat = name + "({0})";
                name = string.Format(renameFormat, i);
                while (CheckData(targetId, name) != null && CheckData(targetId, name)?.ID != sourceId)
                {
                    name = string.Format(renameFormat, ++i);
                }
                return name;
            }
        }

        /// <summary>
        /// Takes parentId first but passes it second to CheckExist, which expects name before
        /// parentId.
        /// </summary>
        public VirtualLibraryDataEntity CheckData(int parentId, string name)
        {
            return Instance.DataProviderManager.VirtualLibraryDataProvider.CheckExist(name, parentId);
        }

        public List<VirtualLibraryInfo> Select(int parentId, out int count)
        {
            List<VirtualLibraryInfo> list = new List<VirtualLibraryInfo>();
            // count comes straight from the provider, and the returned list is built by mapping
            // each entity in order.
            var tempList = Instance.DataProviderManager.VirtualLibraryDataProvider.Select(parentId, out count);
            if (tempList.Count > 0)
            {
                foreach (var item in tempList)
                {
                    list.Add(EntityToInfo(item));
                }
            }
            return list;
        }

        public List<VirtualLibraryInfo> SelectPaging(int parentId, int pageIndex, int pageSize, out int count)
        {
            List<VirtualLibraryInfo> list = new List<VirtualLibraryInfo>();
            // pageIndex and pageSize go to the provider unchanged, so their base and limits are
            // set there. count is filled by the provider.
            var tempList = Instance.DataProviderManager.VirtualLibraryDataProvider.SelectPaging(parentId, pageIndex, pageSize, out count);
            if (tempList.Count > 0)
            {
                foreach (var item in tempList)
                {
                    list.Add(EntityToInfo(item));
                }
            }
            return list;
        }

        public void UpdateByPrimaryKeys(VirtualLibraryInfo info, int id)
        {
            // Every mapped field of info is written, and the row is chosen by id rather than by
            // info.ID.
            Instance.DataProviderManager.VirtualLibraryDataProvider.UpdateByPrimaryKeys(InfoToEntity(info), id);
        }

        /// <summary>
        /// Copies the same eleven fields that InfoToEntity copies in the other direction, so a
        /// round trip keeps every mapped value.
        /// </summary>
        public VirtualLibraryInfo EntityToInfo(VirtualLibraryDataEntity entity)
        {
            return new VirtualLibraryInfo
            {
                ID = entity.ID,
                ParentId = entity.ParentId,
                Name = entity.Name,
                Value = entity.Value,
                Path = entity.Path,
                CreateId = entity.CreateId,
                CreateTime = entity.CreateTime,
                CreatorName = entity.CreatorName,
                ModifyCreateId = entity.ModifyCreateId,
                ModifyName = entity.ModifyName,
                ModifyTime = entity.ModifyTime
            };
        }

        public VirtualLibraryDataEntity InfoToEntity(VirtualLibraryInfo info)
        {
            return new VirtualLibraryDataEntity
            {
                ID = info.ID,
                ParentId = info.ParentId,
                Name = info.Name,
                Value = info.Value,
                Path = info.Path,
                CreateId = info.CreateId,
                CreateTime = info.CreateTime,
                CreatorName = info.CreatorName,
                ModifyCreateId = info.ModifyCreateId,
                ModifyName = info.ModifyName,
                ModifyTime = info.ModifyTime
            };
        }
    }
}
