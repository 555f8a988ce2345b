// Stand-in for MagicOnion's MessagePack marshalling: the gRPC marshallers of a unary method. The arguments
// travel as one MessagePack array of the method's parameters; the result as the MessagePack value.
using System;
using Grpc.Core;
using MessagePack;

namespace MagicOnion.Server
{
    internal static class MessagePackMarshallers
    {
        public static Marshaller<object[]> CreateArgumentsMarshaller(Type[] parameterTypes, MessagePackSerializerOptions options)
        {
            return new Marshaller<object[]>(
                (arguments, context) =>
                {
                    MessagePackWriter writer = new MessagePackWriter(context.GetBufferWriter());
                    writer.WriteArrayHeader(parameterTypes.Length);
                    for (int i = 0; i < parameterTypes.Length; i++)
                    {
                        MessagePackSerializer.Serialize(parameterTypes[i], ref writer, arguments[i], options);
                    }
                    writer.Flush();
                    context.Complete();
                },
                context =>
                {
                    MessagePackReader reader = new MessagePackReader(context.PayloadAsReadOnlySequence());
                    int count = reader.ReadArrayHeader();
                    if (count != parameterTypes.Length)
                    {
                        throw new InvalidOperationException("Expected " + parameterTypes.Length + " arguments but received " + count + ".");
                    }
                    object[] arguments = new object[count];
                    for (int i = 0; i < count; i++)
                    {
                        arguments[i] = MessagePackSerializer.Deserialize(parameterTypes[i], ref reader, options);
                    }
                    return arguments;
                });
        }

        public static Marshaller<object> CreateValueMarshaller(Type valueType, MessagePackSerializerOptions options)
        {
            return new Marshaller<object>(
                (value, context) =>
                {
                    MessagePackSerializer.Serialize(valueType, context.GetBufferWriter(), value, options);
                    context.Complete();
                },
                context => MessagePackSerializer.Deserialize(valueType, context.PayloadAsReadOnlySequence(), options));
        }
    }
}
