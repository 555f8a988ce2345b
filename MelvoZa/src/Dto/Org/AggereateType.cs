namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// The length of the periods the active users are counted in.
    /// </summary>
    public enum AggereateType
    {
        Day = 1,
        Week = 2,
        Month = 3
    }
}
