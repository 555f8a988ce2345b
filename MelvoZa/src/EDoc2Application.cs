using System.Collections.Concurrent;
using log4net;


namespace MelvoZa
{
    /// <summary>
    /// The application: it holds the document instances by name ("default" is the one the website uses).
    /// </summary>
    public class EDoc2Application
    {
        private static EDoc2Application uniqueApplication;
        private readonly ConcurrentDictionary<string, IEDoc2Instance> instances = new ConcurrentDictionary<string, IEDoc2Instance>();

        public EDoc2Application()
        {
            uniqueApplication = this;
        }

        public static EDoc2Application UniqueApplication
        {
            get
            {
                if (uniqueApplication == null)
                {
                    new EDoc2Application();
                }
                return uniqueApplication;
            }
        }

        /// <summary>
        /// The log of the persistence layer.
        /// </summary>
        public static ILog PersistenceLog
        {
            get { return log4net.LogManager.GetLogger(MelvoZa.Package.Log.LogManager.RepositoryName, "Persistence"); }
        }

        /// <summary>
        /// The listeners of the instances' messages.
        /// </summary>
        public event System.Action<MelvoZa.Message.EDoc2InstanceMessageData> EDoc2InstanceMessage;

        /// <summary>
        /// Hands an instance's message to the application's listeners.
        /// </summary>
        public void NotifyEDoc2InstanceMessage(MelvoZa.Message.EDoc2InstanceMessageData message)
        {
            EDoc2InstanceMessage?.Invoke(message);
        }

        public int GetEDoc2Instance(string name, out IEDoc2Instance instance)
        {
            instance = instances.GetOrAdd(name, n => new EDoc2Instance(n));
            return 0;
        }
    }
}
