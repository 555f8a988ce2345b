namespace MelvoZa.TaskPlan
{
    /// <summary>
    /// A task run by a task plan: its name, arguments and the assembly that carries it out.
    /// </summary>
    public class IEDoc2Task
    {
        public int TaskId { get; set; }

        public string TaskName { get; set; }

        public string TaskInfo { get; set; }

        public string TaskAssembly { get; set; }

        public IEDoc2Plan EDoc2Plan { get; set; }
    }
}
