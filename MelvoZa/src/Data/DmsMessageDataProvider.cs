using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MelvoZa.Data.DataEntities;
using NHibernate;
using NHibernate.Linq;

namespace MelvoZa.Data
{
    /// <summary>
    /// The messages of the message centre.
    /// </summary>
    public class DmsMessageDataProvider : DataProviderBase<DmsMessageDataEntity>
    {
        /// <summary>
        /// Removes the user's deleted messages.
        /// </summary>
        public int DeleteMessageByUserId(int userId)
        {
            return UpdateBYHQL("delete from DmsMessageDataEntity where MsgUserId = :userId and MsgDeleted = true", new Hashtable { ["userId"] = userId });
        }

        /// <summary>
        /// A page (pageNum from 1) of the user's messages of type msgType (0: every type) and read state readState (0
        /// unread, 1 read, else both), newest first when desc; totalCount counts them all. isErms and module (the licensed
        /// products) choose no types here: every type is listed.
        /// </summary>
        public IList<DmsMessageDataEntity> GetMessageByCondition(int userId, int msgType, int readState, bool desc, int pageSize, int pageNum, out int totalCount, bool isErms, int module)
        {
            return GetMessageByCondition(userId, msgType, readState, desc, pageSize, pageNum, DateTime.MinValue, out totalCount, isErms);
        }

        /// <summary>
        /// As above, of the messages after the time given.
        /// </summary>
        public IList<DmsMessageDataEntity> GetMessageByCondition(int userId, int msgType, int readState, bool desc, int pageSize, int pageNum, DateTime after, out int totalCount, bool isErms)
        {
            using (ISession session = SessionManager.OpenSession())
            {
                IQueryable<DmsMessageDataEntity> query = session.Query<DmsMessageDataEntity>().Where(m => m.MsgUserId == userId && !m.MsgDeleted && m.MsgTime > after);
                if (msgType > 0)
                {
                    query = query.Where(m => m.MsgType == msgType);
                }
                if (readState == 0 || readState == 1)
                {
                    bool read = readState == 1;
                    query = query.Where(m => m.MsgRead == read);
                }
                totalCount = query.Count();
                query = desc ? query.OrderByDescending(m => m.MsgTime).ThenByDescending(m => m.MsgId) : query.OrderBy(m => m.MsgTime).ThenBy(m => m.MsgId);
                return query.Skip((pageNum - 1) * pageSize).Take(pageSize).ToList();
            }
        }

        /// <summary>
        /// Marks the message read.
        /// </summary>
        public int Update(string msgId)
        {
            return UpdateBYHQL("update DmsMessageDataEntity set MsgRead = true where MsgId = :msgId", new Hashtable { ["msgId"] = int.Parse(msgId) });
        }

        /// <summary>
        /// Marks all the user's messages read.
        /// </summary>
        public int UpdateByHSQL(int userId)
        {
            return UpdateBYHQL("update DmsMessageDataEntity set MsgRead = true where MsgUserId = :userId", new Hashtable { ["userId"] = userId });
        }

        public void GetUnRedCountByUserId(int userId, ref int count)
        {
            count = QueryCount(m => m.MsgUserId == userId && !m.MsgRead && !m.MsgDeleted);
        }
    }
}
