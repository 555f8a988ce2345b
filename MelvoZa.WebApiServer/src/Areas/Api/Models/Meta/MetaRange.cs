namespace MelvoZa.WebApiServer.Areas.Api.Models.Meta
{
    /// <summary>
    /// The metadata types asked for (as MelvoZa.MetaData.MetaRange): those of files, of folders, or all.
    /// </summary>
    public enum MetaRange
    {
        File = 1,
        Folder = 2,
        All = 128
    }
}
