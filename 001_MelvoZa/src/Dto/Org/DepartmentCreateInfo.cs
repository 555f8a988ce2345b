namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// What a new department is made from, with the manager position made beside it.
    /// </summary>
    public class DepartmentCreateInfo
    {
        public string Name { get; set; }

        public PositionCreateInfo ManagerPositionInfo { get; set; }
    }
}
