namespace MelvoZa.BPM.Activti.ApiClient.Engine
{
    /// <summary>
    /// Keeps the base address of the workflow engine's API (setting "ActivtiExtBaseUrl").
    /// </summary>
    public static class ApiFactory
    {
        public static string ApiUrl { get; private set; }

        public static void SetApiUrl(string apiUrl)
        {
            ApiUrl = apiUrl;
        }
    }
}
