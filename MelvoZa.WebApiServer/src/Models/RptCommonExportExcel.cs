/*
 * Builds a one-sheet .xls workbook from a list of T objects and returns it as a rewound memory
 * stream or writes it to a file. The header row and enum cells get their text from SR.GetString,
 * using multiKeyPrefix joined to the column name or enum name. Each body cell comes from the
 * public property of T whose name matches the column, ignoring case, and an optional formatter can
 * replace that value. Both render methods end by calling Dispose, which clears workbook and sheet,
 * so each instance serves one export and a second render call fails on the null sheet.
 */
using MelvoZa.Website;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace MelvoZa.WebApiServer.Models
{
    /// <summary>
    /// 导出Excel辅助类
    /// 使用泛型辅助导出Excel对象结果集,在查询接口中返回
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class RptCommonExportExcel<T> : IDisposable
    {
        private HSSFWorkbook workbook;
        private ISheet sheet;
        /// <summary>
        /// Default resource-key prefix, kept when the constructor receives a null prefix.
        /// </summary>
        private string multiKeyPrefix = "RptLog_";

        /// <summary>
        /// Optional; gets the matched property and the whole item, and when set its return value
        /// replaces the raw property value for every cell.
        /// </summary>
        private Func<PropertyInfo, T, object> _funcFormater;

        public RptCommonExportExcel(Func<PropertyInfo, T, object> funcFormater, string prefix = null)
        {
            workbook = new HSSFWorkbook();
            // The workbook has exactly one sheet, "Sheet1"; the header goes in row 0 and data
            // starts at row 1.
            sheet = workbook.CreateSheet("Sheet1");
            _funcFormater = funcFormater;
            multiKeyPrefix = prefix ?? multiKeyPrefix;
        }

        /// <summary>
        /// render value to stream.
        /// </summary>
        /// <param name="list"></param>
        /// <param name="cols"></param>
        /// <returns></returns>
        public MemoryStream RenderStream(IList<T> list, string[] cols)
        {
            this.RenderHeader(cols);
            this.RenderBody(list, cols);

            var ms = new MemoryStream();
            workbook.Write(ms);
            // Rewinds so the caller reads the workbook from its first byte.
            ms.Position = 0;
            // The stream already holds the complete workbook, so dropping the workbook here does
            // not affect the returned stream.
            this.Dispose(); 

            return ms;
        }

        /// <summary>
        /// render excel to file.
        /// </summary>
        /// <param name="list"></param>
        /// <param name="fileName"></param>
        /// <param name="cols"></param>
        /// <returns></returns>
        public void RenderFile(IList<T> list, string fileName, string[] cols)
        {
            this.RenderHeader(cols);
            this.RenderBody(list, cols);

            var ms = new MemoryStream();
            workbook.Write(ms);
            ms.Position = 0; 
            var file = new FileInfo(fileName);
            // Create truncates any existing file, so a shorter workbook over a longer existing
            // file leaves no old trailing bytes.
            var stream = file.Create();
            // ToArray copies the whole buffer whatever Position is, so the rewind above is not
            // needed for this copy.
            var bytes = ms.ToArray();
            stream.Write(bytes, 0, bytes.Length);
            stream.Flush();
            stream.Close();
            ms.Close();
            stream = null;
            ms = null;
            bytes = null;
            this.Dispose(); 
        }

        private void RenderHeader(string[] cols)
        {
            // One header cell per requested column, in the given order; for example, with the
            // default prefix the column "Name" is looked up as "RptLog_Name".
            var row = sheet.CreateRow(0);
            for (var i = 0; i < cols.Length; i++)
            {
                row.CreateCell(i).SetCellValue(SR.GetString(multiKeyPrefix + cols[i]));
            }
            row = null;
        }

        private void RenderBody(IList<T> list, string[] cols)
        {
            // Properties are read once per call, and getProp scans them linearly, returning the
            // first case-insensitive name match or null.
            var props = typeof(T).GetProperties();
            Func<string, PropertyInfo> getProp = (key) => {
                PropertyInfo ret = null;
                foreach (var p in props)
                {
                    if (p.Name.ToLower().Equals(key.ToLower()))
                    {
                        ret = p;
                        break;
                    }
                }
                return ret;
            };
            // Body rows start at 1, directly under the header row.
            var index = 1;
            foreach (var item in list)
            {
                var row = sheet.CreateRow(index++);
                for (var i = 0; i < cols.Length; i++)
                {
                    var key = cols[i];
                    var prop = getProp(key);
                    // A column with no matching property still gets an empty cell, so every body
                    // cell stays under its header.
                    if (prop != null)
                    {
                        // The raw value is read even when a formatter is set; the formatter's
                        // result then overwrites it.
                        object val = prop.GetValue(item, null);
                        if (_funcFormater != null)
                        {
                            val = _funcFormater(prop, item);
                        }

                        // The order of these checks decides the cell type: null becomes "", a
                        // DateTime becomes text such as "2020-01-31 08:05:00", an int becomes a
                        // numeric cell, an enum becomes localized text, and everything else,
                        // including long and decimal, becomes ToString text.
                        if(val == null)
                        {
                            row.CreateCell(i).SetCellValue("");
                        }
                        
                        else if (val is DateTime)
                        {
                            row.CreateCell(i).SetCellValue((Convert.ToDateTime(val)).ToString("yyyy-MM-dd HH:mm:ss"));
                        }
                        else if(val is int)
                        {
                            row.CreateCell(i).SetCellValue((int)val);
                        }
                        else if(val is Enum)
                        {
                            // An enum is localized by its member name, so a member named Active is
                            // looked up as "RptLog_Active" under the default prefix.
                            row.CreateCell(i).SetCellValue(SR.GetString(multiKeyPrefix + val.ToString()));
                        }
                        else
                        {
                            row.CreateCell(i).SetCellValue(val.ToString());
                        }
                    }
                    else
                    {
                        row.CreateCell(i).SetCellValue("");
                    }
                }
                row = null;
            }
        }

        /// <summary>
        /// Only drops the references to the sheet and workbook; no other resource is released.
        /// </summary>
        public void Dispose()
        {
            sheet = null;
            workbook = null;
        }
    }
}
