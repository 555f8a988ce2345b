namespace MelvoZa.Dto.Org.Exceptions
{
    /// <summary>
    /// The code is already that of another object, whose name it carries.
    /// </summary>
    public class CodeEqualsNameException : OrganizationException
    {
        public CodeEqualsNameException(string name) : base("ex_codeRepeat", "The code is already used by " + name + ".")
        {
        }
    }
}
