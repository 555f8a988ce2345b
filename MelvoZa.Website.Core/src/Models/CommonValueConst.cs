namespace MelvoZa.Website.Models
{
    /// <summary>
    /// Names of values that handlers put into their results.
    /// </summary>
    public static class CommonValueConst
    {
        public const string SubNvaViewConfig = "SubNvaViewConfig";
    }

    /// <summary>
    /// Names of instance settings (rows of DmsInstanceCfg).
    /// </summary>
    public static class CfgKeyName
    {
        public const string SubNveViewInfo = "SubNveViewInfo";
    }
}
