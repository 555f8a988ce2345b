namespace MelvoZa.Package.DatabaseInitializer
{
    /// <summary>
    /// A module whose database the database-init service prepares.
    /// </summary>
    public class Module
    {
        public string ModuleId { get; set; }
    }
}
