using System.Collections.Generic;
using System.Linq;
using MelvoZa.Common;
using MelvoZa.CustomEvent;

namespace MelvoZa.Services
{
    public class CustomEventManagement : EDoc2ServiceBase, ICustomEventManagement, IBaseManagement
    {
        /// <summary>
        /// The custom operations of the folder (isFile false) or file (table DmsCustomEvent).
        /// </summary>
        public int GetCustomEventList(int entryId, bool isFile, out List<CustomEventInfo> eventList)
        {
            int entryType = isFile ? 2 : 1;
            eventList = _instance.DataProviderManager.DmsCustomEventDataProvider.Query(e => e.EntryId == entryId && e.EntryType == entryType)
                .Select(e => new CustomEventInfo { EventId = e.EventId, EntryId = e.EntryId, EntryType = e.EntryType, EventName = e.EventName, EventUrl = e.EventUrl, NewWindow = e.NewWindow })
                .ToList();
            return (int)EDocErrorCode.Success;
        }
    }
}
