namespace MelvoZa.Dto
{
    /// <summary>
    /// The licence the installation runs under: what was verified and which modules it enables.
    /// </summary>
    public class LicenseInfo
    {
        public string InstanceName { get; set; }

        public string CustomerName { get; set; }

        /// <summary>
        /// The licence's serial number.
        /// </summary>
        public string Sn { get; set; }

        /// <summary>
        /// When the licence ends (DateTime.MinValue without one).
        /// </summary>
        public System.DateTime ExpiredTime { get; set; }

        public int MaxUsers { get; set; }

        public int MaxSignedInUsers { get; set; }

        /// <summary>
        /// One account may be signed in on several clients at once.
        /// </summary>
        public bool AllowSimulSignIn { get; set; }

        public long MaxFileSize { get; set; }

        public long MaxSpaces { get; set; }

        public bool IsFree { get; set; }

        /// <summary>
        /// The accessory products the licence adds (empty without one).
        /// </summary>
        public string AccessoryProducts { get; set; } = string.Empty;

        /// <summary>
        /// The licence was verified.
        /// </summary>
        public bool VerifiedOk { get; set; }

        public string ProductSeries { get; set; }

        /// <summary>
        /// The licence is of an S product series (S1010, S1020 ...).
        /// </summary>
        public bool IsSProductSeries
        {
            get { return ProductSeries != null && ProductSeries.StartsWith("S"); }
        }

        public string ProductType { get; set; }

        public int MaxRegionServers { get; set; }

        /// <summary>
        /// The number of storage servers the licence allows.
        /// </summary>
        public int MaxStorageServers { get; set; }

        /// <summary>
        /// The code of this machine that an activation request names.
        /// </summary>
        public string MachineCode { get; set; }

        /// <summary>
        /// The names of the enabled modules, separated by commas.
        /// </summary>
        public string EnabledModules { get; set; }

        /// <summary>
        /// The module is enabled by a verified licence.
        /// </summary>
        public bool IsModuleEnable(string moduleName)
        {
            if (!VerifiedOk || string.IsNullOrEmpty(EnabledModules))
            {
                return false;
            }
            return System.Array.IndexOf(EnabledModules.Split(','), moduleName) > -1;
        }
    }
}
