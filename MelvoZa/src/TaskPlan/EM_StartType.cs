namespace MelvoZa.TaskPlan
{
    /// <summary>
    /// How a plan starts (its PlanPeriods): by the parameters of its configuration.
    /// </summary>
    public enum EM_StartType
    {
        StartByParam = 0
    }
}
