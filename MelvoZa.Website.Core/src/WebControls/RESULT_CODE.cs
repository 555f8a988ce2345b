namespace MelvoZa.Website.WebControls
{
    /// <summary>
    /// The result codes the document calls answer.
    /// </summary>
    public enum RESULT_CODE
    {
        SUCCESS = 0
    }
}
