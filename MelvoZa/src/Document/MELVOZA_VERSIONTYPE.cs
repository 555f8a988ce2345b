namespace MelvoZa.Document
{
    /// <summary>
    /// The version type of a folder's version strategy (IVersionStrategy.VersionType): 1 makes each new version a
    /// major one.
    /// </summary>
    public enum MELVOZA_VERSIONTYPE
    {
        MAJORVERSION = 1
    }
}
