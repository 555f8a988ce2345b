namespace MelvoZa.Dto.Constants
{
    /// <summary>
    /// The success and failure codes of the virtual-drive client's handlers (the managements' Success and
    /// Unsuccessful).
    /// </summary>
    public static class BusinessDataConsts
    {
        public const int SUCCESS = EDoc2ResultCode.Success;

        public const int ERROR = EDoc2ResultCode.Failed;
    }
}
