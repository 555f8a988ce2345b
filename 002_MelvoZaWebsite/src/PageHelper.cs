namespace MelvoZa.Website
{
    /// <summary>
    /// Reads the current request's values and the settings.
    /// </summary>
    public static class PageHelper
    {
    }
}
