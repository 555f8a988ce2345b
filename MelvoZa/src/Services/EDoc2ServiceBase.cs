namespace MelvoZa.Services
{
    /// <summary>
    /// Base of the managements: each one knows the instance that created it.
    /// </summary>
    public abstract class EDoc2ServiceBase
    {
        protected IEDoc2Instance _instance;

        public IEDoc2Instance Instance
        {
            get { return _instance; }
        }

        public virtual void Initialize(IEDoc2Instance instance)
        {
            _instance = instance;
        }
    }
}
