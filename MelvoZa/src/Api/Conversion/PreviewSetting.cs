namespace MelvoZa.Api.Conversion
{
    /// <summary>
    /// A setting of the preview page: a button or the menu layout, by key.
    /// </summary>
    public class PreviewSetting
    {
        public int SettingId { get; set; }

        public string SettingKey { get; set; }

        public int SettingValue { get; set; }

        public int SettingType { get; set; }

        public bool IsShow { get; set; }
    }
}
