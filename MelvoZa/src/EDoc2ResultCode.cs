namespace MelvoZa
{
    /// <summary>
    /// The result codes the message handlers and the virtual-drive client's handlers compare with.
    /// </summary>
    public static class EDoc2ResultCode
    {
        public const int Successful = 0;

        public const int Success = 0;

        public const int Failed = 1;
    }
}
