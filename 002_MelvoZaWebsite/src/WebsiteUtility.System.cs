namespace MelvoZa.Website
{
    public static partial class WebsiteUtility
    {
        /// <summary>
        /// The workflow type of the system settings (setting WokflowType); 0 when none is set.
        /// </summary>
        public static int GetWfType()
        {
            int wfType;
            return int.TryParse(InstanceConfig.WokflowType, out wfType) ? wfType : 0;
        }
    }
}
