// Stand-in for MagicOnion's MagicOnionOptions: the server settings Startup sets.
using MessagePack;

namespace MagicOnion.Server
{
    public class MagicOnionOptions
    {
        /// <summary>When true, the error detail sent for an exception holds the exception with its stack trace.</summary>
        public bool IsReturnExceptionStackTraceInErrorDetail { get; set; }

        /// <summary>The MessagePack options that arguments and results are serialized with.</summary>
        public MessagePackSerializerOptions SerializerOptions { get; set; } = MessagePackSerializer.DefaultOptions;
    }
}
