namespace MelvoZa.Website
{
    /// <summary>
    /// What the website layer shares: the instance, the current request's user and token, settings.
    /// </summary>
    public static class WebsiteUtility
    {
    }
}
