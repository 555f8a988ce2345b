namespace MelvoZa.Website.WebControls
{
    /// <summary>
    /// The result codes the managements return to the handlers.
    /// </summary>
    public enum ResultState
    {
        Succeed = 0
    }
}
