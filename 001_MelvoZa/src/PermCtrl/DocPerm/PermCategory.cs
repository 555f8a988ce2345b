namespace MelvoZa.PermCtrl.DocPerm
{
    /// <summary>
    /// A named set of document permissions.
    /// </summary>
    public class PermCategory
    {
        public int CateId { get; set; }

        /// <summary>
        /// The permission bits of the set.
        /// </summary>
        public int Perm { get; set; }
    }
}
