namespace MelvoZa.WorkFlow
{
    /// <summary>
    /// What a process strategy is set on (its entry type): the files in a folder.
    /// </summary>
    public enum EM_ProcessFileStrategy
    {
        FileInFolder = 1
    }
}
