namespace MelvoZa.Package.DatabaseInitializer
{
    /// <summary>
    /// State of a module's database as the database-init service reports it.
    /// </summary>
    public enum NodeState
    {
        /// <summary>The service could not be asked or gave no known answer.</summary>
        Unknown = 0,
        /// <summary>The database is still being prepared.</summary>
        Unavailable = 1,
        /// <summary>The database is ready.</summary>
        Available = 2
    }
}
