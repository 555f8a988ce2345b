namespace MelvoZa.Dto.Org
{
    /// <summary>
    /// What became of one user of an import: state 0 when the user was made, else the error code and its message.
    /// </summary>
    public class ImportUserInfo
    {
        public int state { get; set; }

        public string message { get; set; }
    }
}
