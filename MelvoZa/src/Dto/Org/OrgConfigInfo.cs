namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// The organisation's advanced settings (the addresses of the separately deployed services), kept as JSON in the instance setting OrgAdvancedConfig.
    /// </summary>
    public class OrgConfigInfo
    {
        /// <summary>
        /// 1 when the administrators see only the departments they are given.
        /// </summary>
        public int EnabledDepartmentFilter { get; set; }
    }
}
