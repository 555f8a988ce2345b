using System;
using System.Collections;
using System.Collections.Generic;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;
using MySqlConnector;

namespace MelvoZa.Services
{
    /// <summary>
    /// Clearing and archiving of the login log (log type 1).
    /// </summary>
    public partial class SystemManagement
    {
        private const int LoginLogType = 1;

        /// <summary>
        /// Deletes the entries of the log type (1, the login log) older than date; Unsuccessful for another type.
        /// </summary>
        public int DeleteLog(DateTime date, int logType)
        {
            if (logType != LoginLogType)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            _instance.DataProviderManager.LogLoginDataProvider.UpdateBYHQL("delete LogLoginDataEntity where LoginTime < :date", new Hashtable { ["date"] = date });
            return 0;
        }

        /// <summary>
        /// Moves the login log's entries older than date into table LogLogin of the archive database of the settings
        /// (ArchiveDbServerName, ArchiveDbName, ArchiveDbUser, ArchiveDbPwd); Unsuccessful with the error when that
        /// database cannot be written.
        /// </summary>
        public int HandArchiveLoginLog(string token, DateTime date, ref string error)
        {
            InstanceConfigInfo config = _instance.InstanceConfiguration;
            var builder = new MySqlConnectionStringBuilder { Server = config.ArchiveDbServerName, Database = config.ArchiveDbName, UserID = config.ArchiveDbUser, Password = config.ArchiveDbPwd, ConnectionTimeout = 5 };
            IList<LogLoginDataEntity> entries = _instance.DataProviderManager.LogLoginDataProvider.Query(l => l.LoginTime < date);
            try
            {
                using (var connection = new MySqlConnection(builder.ConnectionString))
                {
                    connection.Open();
                    new MySqlCommand("create table if not exists LogLogin (LoginId int primary key, InstanceId varchar(500), UserLoginName varchar(500), LoginIp varchar(500), LoginResult int, ClientType int, LoginTime datetime)", connection).ExecuteNonQuery();
                    foreach (LogLoginDataEntity entry in entries)
                    {
                        var insert = new MySqlCommand("replace into LogLogin values (@id, @instance, @name, @ip, @result, @client, @time)", connection);
                        insert.Parameters.AddWithValue("@id", entry.LoginId);
                        insert.Parameters.AddWithValue("@instance", entry.InstanceId);
                        insert.Parameters.AddWithValue("@name", entry.UserLoginName);
                        insert.Parameters.AddWithValue("@ip", entry.LoginIp);
                        insert.Parameters.AddWithValue("@result", entry.LoginResult);
                        insert.Parameters.AddWithValue("@client", entry.ClientType);
                        insert.Parameters.AddWithValue("@time", entry.LoginTime);
                        insert.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return (int)EDocErrorCode.Unsuccessful;
            }
            return DeleteLog(date, LoginLogType);
        }
    }
}
