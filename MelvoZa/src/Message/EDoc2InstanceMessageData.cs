namespace MelvoZa.Message
{
    /// <summary>
    /// A message of an instance to its listeners: its type and data.
    /// </summary>
    public class EDoc2InstanceMessageData
    {
        public EDoc2InstanceMessageData(IEDoc2Instance instance, int messageType, object messageData)
        {
            Instance = instance;
            MessageType = messageType;
            MessageData = messageData;
        }

        public IEDoc2Instance Instance { get; private set; }

        public int MessageType { get; private set; }

        public object MessageData { get; private set; }
    }
}
