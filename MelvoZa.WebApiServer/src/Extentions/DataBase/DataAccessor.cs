using MelvoZa.Data;

namespace MelvoZa.Extentions.DataBase
{
    /// <summary>
    /// Data access of the extension assemblies; they use the program's database unless told otherwise.
    /// </summary>
    public class DataAccessor
    {
        /// <summary>
        /// The connection string the extensions use.
        /// </summary>
        public static string DefaultConnectionStr { get; private set; }

        /// <summary>
        /// Takes the program's connection string as the extensions' default.
        /// </summary>
        public void SetDefaultConnectionStr()
        {
            DefaultConnectionStr = SessionManager.ConnectionString;
        }
    }
}
