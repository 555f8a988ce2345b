using System.Collections.Generic;
using NHibernate;

namespace MelvoZa.Data
{
    /// <summary>
    /// Runs SQL as given on the database of the data layer.
    /// </summary>
    public class AccessBase<T>
    {
        /// <summary>
        /// The rows that the query selects: each an object[] of its columns when it selects several.
        /// </summary>
        public List<TResult> SelectAllResultBySql<TResult>(string sql)
        {
            using (ISession session = SessionManager.OpenSession())
            {
                return new List<TResult>(session.CreateSQLQuery(sql).List<TResult>());
            }
        }
    }
}
