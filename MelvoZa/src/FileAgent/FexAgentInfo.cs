using System.Collections.Generic;

namespace MelvoZa.FileAgent
{
    /// <summary>
    /// The files and folders of a zip request of the file-exchange agent, read from the request's JSON, and the name
    /// of the zip package made of them.
    /// </summary>
    public class FexAgentInfo
    {
        public List<int> FileIds { get; set; } = new List<int>();

        public List<int> FolderIds { get; set; } = new List<int>();

        public string ZipName { get; set; }
    }
}
