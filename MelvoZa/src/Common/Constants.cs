namespace MelvoZa.Common
{
    /// <summary>
    /// Constants the website compares the managements' answers with.
    /// </summary>
    public static class Constants
    {
        public enum ReturnValue
        {
            RETURN_OK = 0
        }
    }
}
