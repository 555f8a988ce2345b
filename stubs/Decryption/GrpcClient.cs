// Stand-in for the decryption engine's client factory. No encryption device is to be had here, so the client is
// a plain stand-in engine: it holds no encrypted file, so it finds none encrypted and has none to decrypt.
using System;
using MagicOnion;
using MelvoZa.Encryption;

namespace MelvoZa.Decryption.IShared
{
    public static class GrpcClient
    {
        public static T CreateClient<T>()
        {
            if (typeof(T) == typeof(IDecryptionServicesGrpc))
            {
                return (T)(object)new DecryptionEngineStandin();
            }
            throw new NotSupportedException(typeof(T).FullName);
        }

        private class DecryptionEngineStandin : IDecryptionServicesGrpc
        {
            public UnaryResult<DecryptResponse> IsEncryptedFileById(CheckEncryptRequest request)
            {
                return new UnaryResult<DecryptResponse>(new DecryptResponse { IsSuccess = true, Code = 0, Message = "not encrypted" });
            }

            public UnaryResult<DecryptResponse> DecryptFile(DecryptFileRequest request)
            {
                return new UnaryResult<DecryptResponse>(new DecryptResponse { IsSuccess = false, Code = 1, Message = "no decryption engine" });
            }
        }
    }
}
