namespace MelvoZa.WorkFlow
{
    /// <summary>
    /// A process definition that a release can be registered with.
    /// </summary>
    public class ActReProcdef
    {
        public string Process_ID { get; set; }

        public string Process_Category { get; set; }

        public int Process_Version { get; set; }

        public string Process_Name { get; set; }

        public string Process_Key { get; set; }

        public int Process_State { get; set; }
    }
}
