using System;
using MessagePack;
using MessagePack.Formatters;

namespace MelvoZa.MagicOnionService
{
    /// <summary>
    /// Writes a DateTime as the MessagePack array [ticks, kind], so that it reads back with the same ticks and Kind.
    /// </summary>
    public sealed class DurableDateTimeFormatter : IMessagePackFormatter<DateTime>
    {
        public static readonly DurableDateTimeFormatter Instance = new DurableDateTimeFormatter();

        public void Serialize(ref MessagePackWriter writer, DateTime value, MessagePackSerializerOptions options)
        {
            writer.WriteArrayHeader(2);
            writer.Write(value.Ticks);
            writer.Write((int)value.Kind);
        }

        public DateTime Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options)
        {
            int count = reader.ReadArrayHeader();
            if (count != 2)
            {
                throw new MessagePackSerializationException("A DateTime is an array of 2 items, not " + count + ".");
            }
            long ticks = reader.ReadInt64();
            DateTimeKind kind = (DateTimeKind)reader.ReadInt32();
            return new DateTime(ticks, kind);
        }
    }
}
