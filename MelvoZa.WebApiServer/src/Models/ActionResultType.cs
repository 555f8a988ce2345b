namespace MelvoZa.WebApiServer.Models
{
    /// <summary>
    /// Whether an administration action succeeded.
    /// </summary>
    public enum ActionResultType
    {
        succeed = 0,
        error = 1
    }
}
