namespace MelvoZa.Scheduler
{
    /// <summary>
    /// Who starts a plan's job: the scheduler in the background, or the union synchronisation's planning.
    /// </summary>
    public enum JobType
    {
        BackStage = 0,
        PlanningUnionSync = 1
    }
}
