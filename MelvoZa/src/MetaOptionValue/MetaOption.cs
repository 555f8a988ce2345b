using System;
using System.Collections.Generic;
using MySqlConnector;

namespace MelvoZa.MetaOptionValue
{
    /// <summary>
    /// The options of an option attribute read from a database: a MariaDB/MySQL connection string and a query
    /// whose first column gives the options.
    /// </summary>
    public static class MetaOption
    {
        /// <summary>
        /// The first column of the query's rows (from row startIndex), joined by ','; msg holds the error, empty
        /// when the query ran.
        /// </summary>
        public static void GetOptionValue(string connectionString, string sql, int startIndex, out string value, out string msg)
        {
            value = string.Empty;
            msg = string.Empty;
            try
            {
                var options = new List<string>();
                using (var connection = new MySqlConnection(connectionString))
                using (var command = new MySqlCommand(sql, connection))
                {
                    connection.Open();
                    using (var reader = command.ExecuteReader())
                    {
                        for (int row = 0; reader.Read(); row++)
                        {
                            if (row >= startIndex)
                            {
                                options.Add(Convert.ToString(reader.GetValue(0)));
                            }
                        }
                    }
                }
                value = string.Join(",", options);
            }
            catch (Exception ex) when (ex is MySqlException || ex is ArgumentException || ex is InvalidOperationException)
            {
                msg = ex.Message;
            }
        }
    }
}
