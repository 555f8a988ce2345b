namespace MelvoZa.Dto.Org.Exceptions
{
    /// <summary>
    /// Another member of the organisation already has the code.
    /// </summary>
    public class CodeRepeatException : OrganizationException
    {
        public CodeRepeatException(string code) : base("ex_codeRepeat", "The code " + code + " already exists.")
        {
        }
    }
}
