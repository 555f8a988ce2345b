using System;
using System.IO;
using MelvoZa.Data;
using MySqlConnector;

namespace MelvoZa
{
    /// <summary>
    /// Start-up state of this node and small helpers of the instance.
    /// </summary>
    public static class EDoc2Utility
    {
        /// <summary>
        /// This node runs the first-time setup (always true on a single node).
        /// </summary>
        public static bool IsMeInitOrUpdate { get; set; }

        /// <summary>
        /// The start-up steps are still running.
        /// </summary>
        public static bool IsInitialing { get; set; }

        /// <summary>
        /// Signing in with the default account is allowed on this node.
        /// </summary>
        public static bool IsDefaultLogin { get; set; } = true;

        /// <summary>
        /// Opens a connection to the database; throws when it can't.
        /// </summary>
        public static void IsConnction()
        {
            using (var connection = new MySqlConnection(SessionManager.ConnectionString))
            {
                connection.Open();
            }
        }

        /// <summary>
        /// The folder of the search-index schema files (file.json, folder.json ...).
        /// </summary>
        public static string GetIndexSchemaFilePath()
        {
            return Path.Combine(AppContext.BaseDirectory, "IndexSchema");
        }

        /// <summary>
        /// Writes a timing line of the document lists to the debug log.
        /// </summary>
        public static void WriteDocListLog(string message)
        {
            Package.Log.LogManager.Debug("DocList", message);
        }
    }
}
