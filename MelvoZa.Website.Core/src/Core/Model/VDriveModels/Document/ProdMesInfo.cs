namespace MelvoZa.Website.Core.Model.VDriveModels.Document
{
    /// <summary>
    /// Display names for the company, personal and team document areas.
    /// </summary>
    public class ProdMesInfo
    {
        /// <summary>
        /// 公司名字
        /// </summary>
        public string DocFuncCompanyName { get; set; }
        /// <summary>
        /// 个人名称
        /// </summary>
        public string DocFuncPersonalName { get; set; }
        /// <summary>
        /// 组名
        /// </summary>
        public string DocFuncTeamName { get; set; }
    }
}
