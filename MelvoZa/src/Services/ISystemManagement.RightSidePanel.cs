using System.Collections.Generic;
using MelvoZa.Api.Document;

namespace MelvoZa.Services
{
    /// <summary>
    /// The panels of the document view's right side.
    /// </summary>
    public partial interface ISystemManagement
    {
        int GetRightSidePanelList(out List<EDoc2RightSidePanel> list, out int total);

        int GetTypeRightSidePanelList(string type, out List<EDoc2RightSidePanel> list, out int total);

        int GetByIdRightSidePanelList(int id, out List<EDoc2RightSidePanel> list);

        int CreateRightSidePanel(string type, int operatorId, string textZhcn, string textEn, string textZhtw, string textJp, int sort, bool isSystem, string icon, string url, bool isShow, string className, int contentType, string contentBaseUrl, string contentAddress, string parameterSet);

        int UpdateRightSidePanel(int id, string type, int operatorId, string textZhcn, string textEn, string textZhtw, string textJp, int sort, bool isSystem, string icon, string url, string infobarName, string rightSidePanelName, bool isShow, int contentType, string contentBaseUrl, string contentAddress, string parameterSet);

        int deleteRightSidePanel(int id);

        int RightSidePanelSetVisible(bool isVisible, int id);

        int EditRightSidePanelSort(string token, int sort1, int sort2, string direct, string navType);
    }
}
