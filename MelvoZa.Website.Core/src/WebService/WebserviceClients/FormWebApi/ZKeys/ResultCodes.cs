namespace MelvoZa.Website.WebService.WebserviceClients.FormWebApi.ZKeys
{
    /// <summary>
    /// Result codes of the synchronisation handlers.
    /// </summary>
    public enum ResultCodes
    {
        Unknown = 1
    }
}
