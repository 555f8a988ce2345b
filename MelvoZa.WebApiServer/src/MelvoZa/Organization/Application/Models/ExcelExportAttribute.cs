/*
 * Attribute carrying a column header name for Excel export.
 */
using System;

namespace MelvoZa.Organization.Application.Models
{
    public class ExcelExportAttribute : Attribute
    {
        //列名称
        public string HeaderName { set; get; }
    }
}
