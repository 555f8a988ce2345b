namespace MelvoZa.Website
{
    /// <summary>
    /// The code a management answers when its call passed.
    /// </summary>
    public static class EDoc2WebsiteErrorCode
    {
        public const int PASS = 0;
    }
}
