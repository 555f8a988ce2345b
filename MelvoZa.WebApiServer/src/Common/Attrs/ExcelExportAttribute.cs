/*
 * Attribute carrying an Excel export column header in HeaderName; its usage targets are not
 * restricted.
 */
using System;

namespace MelvoZa.WebApiServer.Common.Attrs
{
    /// <summary>
    /// Excel导出属性特性
    /// 在此特性中，可以进行列名国际化标记
    /// </summary>
    public class ExcelExportAttribute : Attribute
    {
        public string HeaderName { get; set; }
    }
}
