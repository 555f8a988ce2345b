/*
 * Export row for back-office operation logs: a LogManagerOptDesc with an added Desc string.
 */
using MelvoZa.Dto.Org;
using MelvoZa.Log;

namespace MelvoZa.WebApiServer.Models
{
    /// <summary>
    /// 后台操作日志数据ViewModel
    /// </summary>
    public class RptBackOperationLogExportModel : LogManagerOptDesc
    {
        public string Desc {
            get;set;
        }
    }
}
