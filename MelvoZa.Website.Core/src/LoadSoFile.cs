namespace MelvoZa.Website
{
    /// <summary>
    /// What the licence library tells of this machine.
    /// </summary>
    public static class LoadSoFile
    {
        /// <summary>
        /// The machine code the licence names (none while no licence is verified).
        /// </summary>
        public static string MachineCode
        {
            get { return WebsiteUtility.Instance.License.MachineCode; }
        }
    }
}
