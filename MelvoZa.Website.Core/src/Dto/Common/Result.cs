namespace MelvoZa.Dto.Common
{
    /// <summary>
    /// The answer of a call: a result code (a ResultCode number as text), a message and the data.
    /// </summary>
    public class Result<T>
    {
        public Result(string code)
        {
            Code = code;
        }

        public string Code { get; set; }

        public string Message { get; set; }

        public T Data { get; set; }
    }
}
