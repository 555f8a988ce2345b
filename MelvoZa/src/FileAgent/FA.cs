using MelvoZa.Region;

namespace MelvoZa.FileAgent
{
    /// <summary>
    /// Makes file agents for a region.
    /// </summary>
    public class FA
    {
        public static FA FAInstance { get; } = new FA();

        /// <summary>
        /// An agent on the storages of the given region, reached at the given address. This server keeps its
        /// storages on its own disk, so the agent works on the local instance's storages.
        /// </summary>
        public IFileAgent Create(IEDoc2Region region, string url)
        {
            IEDoc2Instance instance;
            EDoc2Application.UniqueApplication.GetEDoc2Instance("default", out instance);
            return FileAgentBase.Create(this, instance);
        }
    }
}
