namespace MelvoZa.Org
{
    /// <summary>
    /// The kind of organisation member in a member list "id,type;..." (the numbers of MelvoZa.Dto.Org.MemberType).
    /// </summary>
    public enum EM_AccreditObjType
    {
        Object_Person = 1,
        Object_Sysetem = 2,
        Object_Job = 4,
        Object_User_Define = 8
    }
}
