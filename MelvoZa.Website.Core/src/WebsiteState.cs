namespace MelvoZa.Website
{
    /// <summary>
    /// The code a management answers when its call worked.
    /// </summary>
    public enum WebsiteState
    {
        Successful = 0
    }
}
