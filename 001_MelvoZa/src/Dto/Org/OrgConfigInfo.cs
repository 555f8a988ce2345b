namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// The organisation's advanced settings (the addresses of the separately deployed services), kept as JSON in the instance setting OrgAdvancedConfig.
    /// </summary>
    public class OrgConfigInfo
    {
    }
}
