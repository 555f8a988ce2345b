using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MelvoZa.MetaData;

namespace MelvoZa.Services
{
    public class EDoc2MetaAttrManagement : EDoc2ServiceBase, IEDoc2MetaAttrManagement, IBaseManagement
    {
        /// <summary>
        /// The attribute's settings; null when there is no such attribute.
        /// </summary>
        public int GetEDoc2MetaAttrConfig(int attrId, out IEDoc2MetaAttrConfig attrConfig)
        {
            DmsMetaAttrDataEntity entity = _instance.DataProviderManager.DmsMetaAttrDataProvider.SelectByPrimaryKeys(attrId);
            attrConfig = entity == null ? null : MetaDataManagement.Copy<IEDoc2MetaAttrConfig>(entity);
            return entity == null ? (int)EDocErrorCode.Unsuccessful : (int)EDocErrorCode.Success;
        }
    }
}
