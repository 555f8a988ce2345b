using System;
using System.IO;
using MelvoZa.Data;
using MelvoZa.Document;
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
        /// The kind of database the data layer runs on.
        /// </summary>
        public static DatabaseType DatabaseType
        {
            get { return DatabaseType.MySql; }
        }

        /// <summary>
        /// The name of the property that the expression reads (p => p.Name gives "Name").
        /// </summary>
        public static string GetPropertyName<T>(System.Linq.Expressions.Expression<Func<T, object>> property)
        {
            var body = property.Body is System.Linq.Expressions.UnaryExpression convert ? convert.Operand : property.Body;
            return ((System.Linq.Expressions.MemberExpression)body).Member.Name;
        }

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

        /// <summary>
        /// The folder of the temp copies that an editor saves for file versions: wwwroot/external/edit, with one
        /// sub-folder per editor other than the local opening; the online Office editing (DocOffice) reads the copies
        /// it autosaves through the Word editor's folder (TempFileUtils.SaveTempFileStreamByVerId), so it shares it.
        /// </summary>
        public static string GetTempFileRootPath(EDoc2EditType editType)
        {
            string root = Path.Combine(AppContext.BaseDirectory, "wwwroot", "external", "edit");
            return editType == EDoc2EditType.OpenLocal ? root : Path.Combine(root, (editType == EDoc2EditType.DocOffice ? EDoc2EditType.Word : editType).ToString());
        }

        /// <summary>
        /// The name of a version's temp copy: "{fileVerId}-temp{extension}".
        /// </summary>
        public static string BuildTempFileName(int fileVerId, string extName)
        {
            return fileVerId + "-temp" + extName;
        }

        /// <summary>
        /// The name of a further temp copy of a version, stamped with the time it is saved.
        /// </summary>
        public static string BuildTempFileNameIncludeTimeStamp(int fileVerId, string extName)
        {
            return fileVerId + "-temp" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + extName;
        }
    }
}
