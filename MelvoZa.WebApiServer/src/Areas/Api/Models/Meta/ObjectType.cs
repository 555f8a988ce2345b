namespace MelvoZa.WebApiServer.Areas.Api.Models.Meta
{
    /// <summary>
    /// The objects metadata is read and written on: a folder, a file (through its latest version), a file version,
    /// and the metadata a folder sets for its files.
    /// </summary>
    public enum ObjectType
    {
        ObjectFolder = 1,
        ObjectFile = 2,
        ObjectFileVersion = 3,
        ObjectFileDefmeta = 4
    }
}
