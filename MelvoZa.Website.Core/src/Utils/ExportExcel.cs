/*
 * Turns a list of records into an in-memory .xls workbook with one sheet. GenExcel builds a
 * DataTable in one of two ways. Dictionary rows keep only keys found in the column map, and each
 * value is passed through the optional formatter; other types go through the ToDataTable
 * conversion. It then renames mapped columns to their display names and hands the table to
 * GetExcleStream, which writes a header row of column names, then one sheet row per table row, and
 * returns the stream rewound to its start.
 */
using MelvoZa.Utils;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Mvc;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace MelvoZa.Website.Utils
{
    public class ExportExcel
    {
        /// <summary>
        /// Returns null when the resulting table has no rows, so callers must check before sending
        /// the stream. The formatter receives the key and the raw value, and it runs only for
        /// dictionary rows.
        /// </summary>
        public MemoryStream GenExcel<T>(IList<T> data, Dictionary<String, String> mapCloumns,Func<string,object,object> formatFunc=null)
        {
            DataTable dt = null;
            // This is an exact type match: other dictionary types, including subclasses, go
            // through ToDataTable instead.
            if(typeof(T)== typeof(Dictionary<String, Object>))
            {
                dt = new DataTable();
                int i = 0;
                foreach(Dictionary<String,Object> dd in (IList<Dictionary<string, object>>)data)
                {
                    System.Data.DataRow dr= dt.NewRow();
                    // Columns are taken from the first dictionary; a wanted key that first
                    // appears in a later row gets its column when it is met.
                    if(i == 0)
                    {
                        foreach (String k in dd.Keys)
                        {
                            if (mapCloumns.ContainsKey(k))
                            {
                                dt.Columns.Add(new DataColumn(k));
                             }
                        }
                    }
                    foreach (var entry in dd)
                    {
                        if (mapCloumns.ContainsKey(entry.Key))
                        {
                            // A column added here comes after the existing ones, and earlier rows
                            // hold DBNull in it, which later prints as empty text.
                            if (!dt.Columns.Contains(entry.Key))
                            {
                                dt.Columns.Add(new DataColumn(entry.Key));
                            }
                            if (formatFunc != null)
                            {
                                Object fKey = formatFunc(entry.Key, entry.Value);
                                dr[entry.Key] = fKey;
                            }
                            else
                            {
                                dr[entry.Key] = entry.Value;
                            }
                        }
                    }
                    dt.Rows.Add(dr);
                    i++;
                }
            }
            else
            {
                // On this path the map does not filter columns; unmapped columns stay in the sheet
                // under their own names.
                dt = data.ToDataTable<T>();
            }
            
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataColumn c in dt.Columns)
                {
                    if (mapCloumns.ContainsKey(c.ColumnName))
                    {
                        c.ColumnName = mapCloumns[c.ColumnName];
                    }
                }

                return GetExcleStream(dt);
            }
            return null;
        }

        public MemoryStream GetExcleStream(DataTable dt)
        {
            HSSFWorkbook book = new HSSFWorkbook();
            MemoryStream ms = new MemoryStream();

            //创建表对象
            ISheet sheet = book.CreateSheet("Sheet1");

            //设置首行
            IRow row = sheet.CreateRow(0);
            int j = 0;
            foreach (DataColumn column in dt.Columns)
            {
                ICell cell = row.CreateCell(j);
                cell.SetCellValue(column.ColumnName);
                j++;
            }
            // Data starts at sheet row 1 because row 0 holds the headers.
            int i = 1;
            foreach (DataRow dr in dt.Rows)
            {
                //创建行对象
                IRow sheetrow = sheet.CreateRow(i);
                for (int k = 0; k < dt.Columns.Count; k++)
                {
                    object entity = dr[k];
                    ICell cell = sheetrow.CreateCell(k);
                    DateTime dd;
                    // The date check runs only on dates and non-numeric text, so numbers and
                    // numeric strings are never written as yyyy-MM-dd strings.
                    if ((entity is DateTime || entity is string) && !decimal.TryParse(entity.ToString(), out _) && DateTime.TryParse(entity.ToString(), out dd))
                    {
                        cell.SetCellValue(dd.ToString("yyyy-MM-dd"));
                    }
                    else if (entity is Int32)
                    {
                        // Only Int32 values become numeric cells; long, decimal, double and other
                        // types fall to the text branch, so 42 as an int is stored as a number but
                        // 42L is stored as the text "42".
                        cell.SetCellValue(Int32.Parse(entity.ToString()));
                    }
                    else
                    {
                        // DBNull from a missing dictionary key becomes an empty string here.
                        cell.SetCellValue(entity.ToString());
                    }
                }
                i++;
            }
            book.Write(ms);
            ms.Flush();
            // Rewinding lets the caller read the workbook from the first byte; otherwise reads
            // start at the end and return nothing.
            ms.Position = 0;
            sheet = null;
            row = null;
            book = null;
            return ms;
        }
    }
}
