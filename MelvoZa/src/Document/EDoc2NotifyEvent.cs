namespace MelvoZa.Document
{
    /// <summary>
    /// The events a folder or file reports to those who follow it.
    /// </summary>
    public enum EDoc2NotifyEvent
    {
        MODIFY_META,
        MODIFY_METADATA
    }
}
