using MelvoZa.Data.DataEntities;

namespace MelvoZa
{
    /// <summary>
    /// Counts the users' operations that the indicators score.
    /// </summary>
    public class EDoc2UserOperationCountManager
    {
        private readonly IEDoc2Instance instance;

        public EDoc2UserOperationCountManager(IEDoc2Instance instance)
        {
            this.instance = instance;
        }

        /// <summary>
        /// Counts one more file the user added to the favorites.
        /// </summary>
        public void AddCollectFileCommentCount(int userId)
        {
            var provider = instance.DataProviderManager.DmsUserOperationCountDataProvider;
            DmsUserOperationCountDataEntity entity = provider.SelectByPrimaryKeys(userId);
            if (entity == null)
            {
                provider.Insert(new DmsUserOperationCountDataEntity { UserId = userId, CollectFileCount = 1 });
                return;
            }
            entity.CollectFileCount++;
            provider.Update(entity);
        }
    }
}
