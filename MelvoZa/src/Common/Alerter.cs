namespace MelvoZa.Common
{
    /// <summary>
    /// A system warning setting: which warning (AlerterName, such as "StorageAlerter"), its threshold and the time
    /// window it is counted over (seconds when stored).
    /// </summary>
    public class Alerter
    {
        public string AlerterName { get; set; }

        public string AlerterValue { get; set; }

        public int AlerterUnitTime { get; set; }
    }
}
