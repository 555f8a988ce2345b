namespace MelvoZa.Services
{
    public partial interface IOrgnizationManagement
    {
        void GetEveryOneGroupId(string token, ref int groupId);
    }
}
