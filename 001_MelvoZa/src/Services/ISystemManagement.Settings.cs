namespace MelvoZa.Services
{
    public partial interface ISystemManagement
    {
        int SetInstanceConfig(string token, InstanceConfigInfo config);

        int SetUpdateConfigValue(string token, string cfgName, string cfgValue, bool refresh = false);

        int UpdateLicense(string token, string signature, ref Dto.LicenseInfo licenseInfo);
    }
}
