// Stand-in for the decryption engine's service contract: asks whether a stored file version is encrypted, and
// starts the decryption of one (the engine pushes the result to the Redis list named by the request's RedisKey).
using MagicOnion;
using MelvoZa.Encryption;

namespace MelvoZa.Decryption.IShared
{
    public interface IDecryptionServicesGrpc : IService<IDecryptionServicesGrpc>
    {
        UnaryResult<DecryptResponse> IsEncryptedFileById(CheckEncryptRequest request);

        UnaryResult<DecryptResponse> DecryptFile(DecryptFileRequest request);
    }
}
