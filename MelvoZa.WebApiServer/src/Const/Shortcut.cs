namespace MelvoZa.WebApiServer.Const
{
    /// <summary>
    /// What a shortcut points at.
    /// </summary>
    public class Shortcut
    {
        public enum EntryTypeEnum
        {
            File = 2
        }
    }
}
