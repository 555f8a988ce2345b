namespace MelvoZa.FileAgent
{
    /// <summary>
    /// The files and folders of a zip request of the file-exchange agent, read from the request's JSON.
    /// </summary>
    public class FexAgentInfo
    {
    }
}
