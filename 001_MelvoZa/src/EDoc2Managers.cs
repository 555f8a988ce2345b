namespace MelvoZa
{
    /// <summary>
    /// The lower-level managers that the managements share.
    /// </summary>
    public class EDoc2Managers
    {
        private readonly IEDoc2Instance instance;

        public EDoc2Managers(IEDoc2Instance instance)
        {
            this.instance = instance;
        }
    }
}
