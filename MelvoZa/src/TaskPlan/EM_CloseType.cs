namespace MelvoZa.TaskPlan
{
    /// <summary>
    /// How a plan ends (its PlanSpace): at its end date.
    /// </summary>
    public enum EM_CloseType
    {
        CloseByDate = 0
    }
}
