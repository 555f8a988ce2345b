using System.Collections.Generic;
using MelvoZa.WorkFlow;

namespace MelvoZa.Services
{
    /// <summary>
    /// The process (micro-module) strategies of folders and files.
    /// </summary>
    public partial interface IWorkFlowManagement
    {
        int GetProcessFolderStrategy(string token, int entryId, int entryType, out List<IMWProcessStrategy> listProcStg);

        int GetNewProcessFolderStrategy(string token, int entryId, int entryType, out List<IMWProcessStrategy> ListProcStg);

        int SetProcessStrategy(string token, int entryId, int entryType, bool enabled, int procType, string procId, string setProcessStrategy);
    }
}
