using System.ComponentModel.DataAnnotations;

namespace MelvoZa.Data.DataEntities
{
    /// <summary>
    /// A panel of the document view's right side: its kind (Type), titles in four languages, order, icon, address
    /// and content settings, and whether it is shown.
    /// </summary>
    public class DmsRightSidePanelDataEntity
    {
        [Key]
        public int Id { get; set; }

        public string Type { get; set; }

        public int OperatorId { get; set; }

        public string TextZhcn { get; set; }

        public string TextEn { get; set; }

        public string TextZhtw { get; set; }

        public string TextJp { get; set; }

        public int Sort { get; set; }

        public bool IsSystem { get; set; }

        public string Icon { get; set; }

        public string Url { get; set; }

        public string InfobarName { get; set; }

        public string RightSidePanelName { get; set; }

        public bool IsShow { get; set; }

        public int ContentType { get; set; }

        public string ContentBaseUrl { get; set; }

        public string ContentAddress { get; set; }

        public string ParameterSet { get; set; }
    }
}
