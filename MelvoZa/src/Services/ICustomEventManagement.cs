using System.Collections.Generic;
using MelvoZa.CustomEvent;

namespace MelvoZa.Services
{
    /// <summary>
    /// The custom operations of folders and files.
    /// </summary>
    public interface ICustomEventManagement
    {
        int GetCustomEventList(int entryId, bool isFile, out List<CustomEventInfo> eventList);
    }
}
