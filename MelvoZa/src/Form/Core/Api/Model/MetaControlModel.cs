using System.Collections.Generic;

namespace MelvoZa.Form.Core.Api.Model
{
    /// <summary>
    /// The input control of a metadata attribute and its settings (the items of the attribute's configuration).
    /// </summary>
    public class MetaControlModel
    {
        public string ControlType { get; set; }

        public List<MetaControlSetting> Setting { get; set; } = new List<MetaControlSetting>();
    }

    public class MetaControlSetting
    {
        public string id { get; set; }

        public string value { get; set; }
    }
}
