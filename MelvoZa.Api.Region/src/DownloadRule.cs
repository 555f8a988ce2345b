namespace MelvoZa.Api.Region
{
    /// <summary>
    /// A server's answer to a download check.
    /// </summary>
    public class DownloadRule
    {
    }
}
