namespace MelvoZa.Encryption
{
    /// <summary>
    /// The encryption engine files are protected with.
    /// </summary>
    public class EncryptInfo
    {
        public string Name { get; set; }
    }
}
