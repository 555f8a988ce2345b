using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using NHibernate;
using NHibernate.Linq;

namespace MelvoZa.Data
{
    /// <summary>
    /// Reads and writes one entity of MelvoZa.Data.DataEntities; each call runs in its own session.
    /// </summary>
    public class DataProviderBase<TEntity> where TEntity : class
    {
        public virtual IList<TEntity> Query(Expression<Func<TEntity, bool>> predicate)
        {
            using (ISession session = SessionManager.OpenSession())
            {
                return session.Query<TEntity>().Where(predicate).ToList();
            }
        }

        public virtual IList<TEntity> Select()
        {
            using (ISession session = SessionManager.OpenSession())
            {
                return session.Query<TEntity>().ToList();
            }
        }

        public virtual TEntity SelectFirstOrDefault(Expression<Func<TEntity, bool>> predicate)
        {
            using (ISession session = SessionManager.OpenSession())
            {
                return session.Query<TEntity>().Where(predicate).FirstOrDefault();
            }
        }

        public virtual TEntity SelectByPrimaryKeys(object id)
        {
            using (ISession session = SessionManager.OpenSession())
            {
                return session.Get<TEntity>(id);
            }
        }

        public virtual int QueryCount(Expression<Func<TEntity, bool>> predicate)
        {
            using (ISession session = SessionManager.OpenSession())
            {
                return session.Query<TEntity>().Count(predicate);
            }
        }

        /// <summary>
        /// How many entities are deleted (true) and how many are not (false), for an entity with IsDeleted.
        /// </summary>
        public virtual Dictionary<bool, int> GetCountInfoOfIsDelete()
        {
            using (ISession session = SessionManager.OpenSession())
            {
                return session.CreateQuery("select e.IsDeleted, count(*) from " + typeof(TEntity).Name + " e group by e.IsDeleted").List<object[]>()
                    .ToDictionary(row => Convert.ToBoolean(row[0]), row => Convert.ToInt32(row[1]));
            }
        }

        public virtual object Insert(TEntity entity)
        {
            return Write(session => session.Save(entity));
        }

        public virtual int Update(TEntity entity)
        {
            Write(session => { session.Update(entity); return null; });
            return 1;
        }

        public virtual int Delete(TEntity entity)
        {
            Write(session => { session.Delete(entity); return null; });
            return 1;
        }

        public virtual int DeleteByPrimaryKeys(object id)
        {
            return (int)Write(session =>
            {
                TEntity entity = session.Get<TEntity>(id);
                if (entity == null)
                {
                    return 0;
                }
                session.Delete(entity);
                return 1;
            });
        }

        /// <summary>
        /// Runs an HQL update or delete; the parameters are bound by name.
        /// </summary>
        public virtual int UpdateBYHQL(string hql, IDictionary parameters)
        {
            return (int)Write(session =>
            {
                IQuery query = session.CreateQuery(hql);
                if (parameters != null)
                {
                    foreach (DictionaryEntry parameter in parameters)
                    {
                        query.SetParameter(parameter.Key.ToString(), parameter.Value);
                    }
                }
                return query.ExecuteUpdate();
            });
        }

        /// <summary>
        /// The name of the entity's property that the expression reads.
        /// </summary>
        public string P(Expression<Func<TEntity, object>> property)
        {
            return EDoc2Utility.GetPropertyName(property);
        }

        protected object Write(Func<ISession, object> work)
        {
            using (ISession session = SessionManager.OpenSession())
            using (ITransaction transaction = session.BeginTransaction())
            {
                object result = work(session);
                transaction.Commit();
                return result;
            }
        }
    }
}
