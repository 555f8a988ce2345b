namespace MelvoZa.MetaData
{
    /// <summary>
    /// The input control of a metadata attribute.
    /// </summary>
    public class MetaControlModel
    {
        public string ControlType { get; set; }
    }
}
