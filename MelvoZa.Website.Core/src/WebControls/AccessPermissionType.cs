namespace MelvoZa.Website.WebControls
{
    /// <summary>
    /// The permission bits of a user on a file.
    /// </summary>
    public enum AccessPermissionType
    {
        ModifyMetadataPerm = 0x100
    }
}
