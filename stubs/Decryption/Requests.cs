// Stand-in for the decryption engine's request and reply messages.
namespace MelvoZa.Encryption
{
    public class CheckEncryptRequest
    {
        public int FileId { get; set; }

        public int FileVerId { get; set; }

        public string FileName { get; set; }
    }

    public class DecryptFileRequest : CheckEncryptRequest
    {
        public string RedisKey { get; set; }
    }

    /// <summary>
    /// Code 500001 answers "the file is encrypted".
    /// </summary>
    public class DecryptResponse
    {
        public bool IsSuccess { get; set; }

        public int Code { get; set; }

        public string Message { get; set; }
    }
}
