namespace MelvoZa
{
    /// <summary>
    /// The result codes the message handlers compare with.
    /// </summary>
    public static class EDoc2ResultCode
    {
        public const int Successful = 0;
    }
}
