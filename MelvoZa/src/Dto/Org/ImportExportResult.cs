namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// How one row of an import went.
    /// </summary>
    public enum ImportExportResult
    {
        Succeed = 0,
        Failed = 1
    }
}
