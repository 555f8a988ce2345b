namespace MelvoZa.LogAnalysis
{
    /// <summary>
    /// The entry point whose calls the log analysis records.
    /// </summary>
    public enum PatternInterceptModuleEnum
    {
        /// <summary>The website's dispatcher (WebCore).</summary>
        WebAPI = 1,
        /// <summary>The SDK service dispatcher.</summary>
        WebApiClient = 2,
        /// <summary>The client dispatchers (InWriter ...).</summary>
        ClientUser = 3
    }
}
