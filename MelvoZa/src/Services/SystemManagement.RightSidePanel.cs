using System.Collections.Generic;
using System.Linq;
using MelvoZa.Api.Document;
using MelvoZa.Common;
using MelvoZa.Data.DataEntities;

namespace MelvoZa.Services
{
    /// <summary>
    /// The panels of the document view's right side, kept in the database, listed by kind and order.
    /// </summary>
    public partial class SystemManagement
    {
        public int GetRightSidePanelList(out List<EDoc2RightSidePanel> list, out int total)
        {
            list = Panels(_instance.DataProviderManager.DmsRightSidePanelDataProvider.Select());
            total = list.Count;
            return (int)EDocErrorCode.Success;
        }

        public int GetTypeRightSidePanelList(string type, out List<EDoc2RightSidePanel> list, out int total)
        {
            list = Panels(_instance.DataProviderManager.DmsRightSidePanelDataProvider.Query(p => p.Type == type));
            total = list.Count;
            return (int)EDocErrorCode.Success;
        }

        public int GetByIdRightSidePanelList(int id, out List<EDoc2RightSidePanel> list)
        {
            list = Panels(_instance.DataProviderManager.DmsRightSidePanelDataProvider.Query(p => p.Id == id));
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Adds a panel of the kind; the class name is its panel name, the address its info bar.
        /// </summary>
        public int CreateRightSidePanel(string type, int operatorId, string textZhcn, string textEn, string textZhtw, string textJp, int sort, bool isSystem, string icon, string url, bool isShow, string className, int contentType, string contentBaseUrl, string contentAddress, string parameterSet)
        {
            var panel = new DmsRightSidePanelDataEntity { Type = type, OperatorId = operatorId, InfobarName = url, RightSidePanelName = className };
            SetPanel(panel, textZhcn, textEn, textZhtw, textJp, sort, isSystem, icon, url, isShow, contentType, contentBaseUrl, contentAddress, parameterSet);
            _instance.DataProviderManager.DmsRightSidePanelDataProvider.Insert(panel);
            return (int)EDocErrorCode.Success;
        }

        public int UpdateRightSidePanel(int id, string type, int operatorId, string textZhcn, string textEn, string textZhtw, string textJp, int sort, bool isSystem, string icon, string url, string infobarName, string rightSidePanelName, bool isShow, int contentType, string contentBaseUrl, string contentAddress, string parameterSet)
        {
            DmsRightSidePanelDataEntity panel = _instance.DataProviderManager.DmsRightSidePanelDataProvider.SelectByPrimaryKeys(id);
            if (panel == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            panel.Type = type;
            panel.OperatorId = operatorId;
            panel.InfobarName = infobarName;
            panel.RightSidePanelName = rightSidePanelName;
            SetPanel(panel, textZhcn, textEn, textZhtw, textJp, sort, isSystem, icon, url, isShow, contentType, contentBaseUrl, contentAddress, parameterSet);
            _instance.DataProviderManager.DmsRightSidePanelDataProvider.Update(panel);
            return (int)EDocErrorCode.Success;
        }

        public int deleteRightSidePanel(int id)
        {
            return _instance.DataProviderManager.DmsRightSidePanelDataProvider.DeleteByPrimaryKeys(id) == 1 ? (int)EDocErrorCode.Success : (int)EDocErrorCode.Unsuccessful;
        }

        public int RightSidePanelSetVisible(bool isVisible, int id)
        {
            DmsRightSidePanelDataEntity panel = _instance.DataProviderManager.DmsRightSidePanelDataProvider.SelectByPrimaryKeys(id);
            if (panel == null)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            panel.IsShow = isVisible;
            _instance.DataProviderManager.DmsRightSidePanelDataProvider.Update(panel);
            return (int)EDocErrorCode.Success;
        }

        /// <summary>
        /// Swaps the places of the panels of the kind at the orders sort1 and sort2.
        /// </summary>
        public int EditRightSidePanelSort(string token, int sort1, int sort2, string direct, string navType)
        {
            List<DmsRightSidePanelDataEntity> panels = _instance.DataProviderManager.DmsRightSidePanelDataProvider.Query(p => p.Type == navType && (p.Sort == sort1 || p.Sort == sort2)).ToList();
            if (panels.Count != 2)
            {
                return (int)EDocErrorCode.Unsuccessful;
            }
            foreach (DmsRightSidePanelDataEntity panel in panels)
            {
                panel.Sort = panel.Sort == sort1 ? sort2 : sort1;
                _instance.DataProviderManager.DmsRightSidePanelDataProvider.Update(panel);
            }
            return (int)EDocErrorCode.Success;
        }

        private static void SetPanel(DmsRightSidePanelDataEntity panel, string textZhcn, string textEn, string textZhtw, string textJp, int sort, bool isSystem, string icon, string url, bool isShow, int contentType, string contentBaseUrl, string contentAddress, string parameterSet)
        {
            panel.TextZhcn = textZhcn;
            panel.TextEn = textEn;
            panel.TextZhtw = textZhtw;
            panel.TextJp = textJp;
            panel.Sort = sort;
            panel.IsSystem = isSystem;
            panel.Icon = icon;
            panel.Url = url;
            panel.IsShow = isShow;
            panel.ContentType = contentType;
            panel.ContentBaseUrl = contentBaseUrl;
            panel.ContentAddress = contentAddress;
            panel.ParameterSet = parameterSet;
        }

        /// <summary>
        /// The panels as the handlers read them, by kind and order.
        /// </summary>
        private static List<EDoc2RightSidePanel> Panels(IEnumerable<DmsRightSidePanelDataEntity> panels)
        {
            return panels.OrderBy(p => p.Type).ThenBy(p => p.Sort).Select(p =>
            {
                var panel = new EDoc2RightSidePanel();
                foreach (var property in typeof(DmsRightSidePanelDataEntity).GetProperties())
                {
                    property.SetValue(panel, property.GetValue(p));
                }
                return panel;
            }).ToList();
        }
    }
}
