namespace MelvoZa.WebApiServer.Models
{
    /// <summary>
    /// The status an ajax call answers with.
    /// </summary>
    public enum Status
    {
        allok = 0,
        fail = 1,
        nologin = 2
    }
}
