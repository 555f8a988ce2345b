namespace MelvoZa.Data
{
    /// <summary>
    /// The kinds of database that the data layer runs on.
    /// </summary>
    public enum DatabaseType
    {
        MySql = 1
    }
}
