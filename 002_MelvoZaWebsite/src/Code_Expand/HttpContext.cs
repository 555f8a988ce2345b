namespace Code_Expand
{
    /// <summary>
    /// The current request's context, for code that has no controller at hand.
    /// </summary>
    public static class HttpContext
    {
    }
}
