namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// What a new department is made from, with the manager position made beside it.
    /// </summary>
    public class DepartmentCreateInfo
    {
        public string Name { get; set; }

        public string Code { get; set; }

        public string Remark { get; set; }

        public PositionCreateInfo ManagerPositionInfo { get; set; }
    }
}
