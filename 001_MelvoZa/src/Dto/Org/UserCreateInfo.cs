namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// What a new user is created with.
    /// </summary>
    public class UserCreateInfo
    {
    }
}
