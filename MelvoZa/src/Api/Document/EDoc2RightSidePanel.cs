using MelvoZa.Data.DataEntities;

namespace MelvoZa.Api.Document
{
    /// <summary>
    /// A right-side panel as the handlers read it.
    /// </summary>
    public class EDoc2RightSidePanel : DmsRightSidePanelDataEntity
    {
    }
}
