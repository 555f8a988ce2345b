namespace MelvoZa.IAppService.Model
{
    /// <summary>
    /// An answer of the client API: its code, a message and the data it carries.
    /// </summary>
    public class ReturnValueResult<T>
    {
        public int Result { get; set; }

        public string Message { get; set; }

        public T Data { get; set; }
    }
}
