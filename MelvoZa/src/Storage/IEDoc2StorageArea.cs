namespace MelvoZa.Storage
{
    /// <summary>
    /// A storage area of a region: the directories files of the area are written to.
    /// </summary>
    public class IEDoc2StorageArea
    {
        public int AreaId { get; set; }

        public int RegionId { get; set; }

        public string AreaName { get; set; }

        public int AreaType { get; set; }

        /// <summary>
        /// How the area picks one of its directories.
        /// </summary>
        public int AreaAssignMode { get; set; }
    }
}
