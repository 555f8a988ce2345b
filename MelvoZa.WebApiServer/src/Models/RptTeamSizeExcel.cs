/*
 * Exports team-space statistics, given as dictionaries, to an .xls sheet whose header uses fixed
 * Chinese captions instead of SR lookups. Sizes are turned into readable units by GetFolderSize,
 * and usage is a one-decimal percentage computed with ToFixed. The two-argument RenderDataToExcel
 * builds the workbook into a rewound MemoryStream, and the three-argument overload writes its
 * bytes to a file. Unknown column names are skipped, and nColCount advances only on a match, so
 * header and body stay aligned. Cells are filled with value.ToString(), so any selected column
 * needs a non-null value under its key in every dictionary.
 */
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System;
using System.Collections.Generic;
using System.IO;

namespace MelvoZa.WebApiServer.Models
{
    /// <summary>
    /// 团队空间统计报表导出功能相关功能
    /// </summary>
    public class RptTeamSizeExcel
    {
        public void RenderDataToExcel(List<Dictionary<string, object>> listUserPersonalSpaceSize, string FileName, string[] arrShowColumns)
        {
            // Calls the two-argument overload, which always returns a MemoryStream, so the cast
            // succeeds.
            var ms = RenderDataToExcel(listUserPersonalSpaceSize, arrShowColumns) as MemoryStream;
            // FileMode.Create replaces any existing file with this export.
            var stream = new System.IO.FileStream(FileName, System.IO.FileMode.Create, System.IO.FileAccess.Write);

            var bytes = ms.ToArray();
            stream.Write(bytes, 0, bytes.Length);
            stream.Flush();
            stream.Close();
            bytes = null;
            ms = null;
            stream = null;
        }
        //举反三写导出excel的文件。
        public Stream RenderDataToExcel(List<Dictionary<string, object>> listUserPersonalSpaceSize, string[] arrShowColumns)
        {
            //1.构造工作簿，工作表
            var workbook = new HSSFWorkbook();
            var ms = new MemoryStream();
            var sheet = workbook.CreateSheet("Sheet1");

            //2.构造表头数据行，填充数据
            var dataRow = sheet.CreateRow(0);
            // Counts only recognized columns, so header and body cell indexes match when
            // arrShowColumns contains unknown names.
            var nColCount = 0;
            for (var i = 0; i < arrShowColumns.Length; i++)
            {
                var colName = arrShowColumns[i];
                switch (colName)
                {
                    case "TeamName":
                        dataRow.CreateCell(nColCount).SetCellValue("团队名称");
                        nColCount++;
                        break;
                    case "TeamOwnerName":
                        dataRow.CreateCell(nColCount).SetCellValue("创建人");
                        nColCount++;
                        break;
                    case "FolderMaxSize":
                        dataRow.CreateCell(nColCount).SetCellValue("分配空间");
                        nColCount++;
                        break;
                    case "FolderSize":
                        dataRow.CreateCell(nColCount).SetCellValue("已用空间");
                        nColCount++;
                        break;
                    case "Usage":
                        dataRow.CreateCell(nColCount).SetCellValue("空间使用率");
                        nColCount++;
                        break;
                    case "TeamStatus":
                        dataRow.CreateCell(nColCount).SetCellValue("状态");
                        nColCount++;
                        break;
                    case "AllUserCount":
                        dataRow.CreateCell(nColCount).SetCellValue("用户数");
                        nColCount++;
                        break;
                    case "InternalUserCount":
                        dataRow.CreateCell(nColCount).SetCellValue("内部用户");
                        nColCount++;
                        break;
                    case "TeamCreateTime":
                        dataRow.CreateCell(nColCount).SetCellValue("创建时间");
                        nColCount++;
                        break;
                    default:
                        break;
                }
            }

            //3.填充行数据
            int rowIndex = 1;

            // Each dictionary becomes one row starting at row 1; an empty list gives a header-only
            // sheet.
            foreach (var eachrow in listUserPersonalSpaceSize)
            {
                dataRow = sheet.CreateRow(rowIndex);
                nColCount = 0;
                // Reads "TeamName" before the column loop, so every dictionary needs that key even
                // when the column is not selected.
                object value = eachrow["TeamName"];
                for (var i = 0; i < arrShowColumns.Length; i++)
                {
                    switch (arrShowColumns[i])
                    {
                        case "TeamName":
                            value = eachrow["TeamName"];
                            dataRow.CreateCell(nColCount).SetCellValue(value.ToString());
                            nColCount++;
                            break;
                        case "TeamOwnerName":
                            value = eachrow["TeamOwnerName"];
                            dataRow.CreateCell(nColCount).SetCellValue(value.ToString());
                            nColCount++;
                            break;
                        case "FolderMaxSize":
                            // The stored value is converted to a long byte count and formatted by
                            // GetFolderSize, so 1,000,000 is shown as "0.95 MB".
                            value = GetFolderSize(System.Convert.ToInt64(eachrow["FolderMaxSize"]));
                            dataRow.CreateCell(nColCount).SetCellValue(value.ToString());
                            nColCount++;
                            break;
                        case "FolderSize":
                            value = GetFolderSize(System.Convert.ToInt64(eachrow["FolderSize"]));
                            dataRow.CreateCell(nColCount).SetCellValue(value.ToString());
                            nColCount++;
                            break;
                        case "Usage":
                            var useage = "";
                            // A zero quota is shown as "0%" before any division, which avoids
                            // dividing by zero.
                            if (System.Convert.ToDecimal(eachrow["FolderMaxSize"]) == 0)
                            {
                                useage = "0%";
                            }
                            else
                            {
                                // Used size divided by quota times 100, cut to one decimal; for
                                // example, 1 of 1500 gives 0.0666…, which ToFixed turns into 0.1.
                                var num = ToFixed(System.Convert.ToDecimal(eachrow["FolderSize"]) / System.Convert.ToDecimal(eachrow["FolderMaxSize"]) * 100, 1);
                                // A ratio that rounds to zero, such as 1 of 3000 (0.0333…), is
                                // shown as "0%".
                                if (num == 0)
                                {
                                    useage = "0%";
                                }
                                else
                                {
                                    // A non-zero result is never shown below 0.1, so a tiny
                                    // positive usage does not read as nothing.
                                    useage = ((num > 0.1M) ? num : 0.1M).ToString() + "%";
                                }
                            }
                            dataRow.CreateCell(nColCount).SetCellValue(useage);
                            nColCount++;
                            break;
                        case "TeamStatus":
                            // Only status 1 gets the first label; every other value, including 0
                            // and negatives, gets the second.
                            var statusint = System.Convert.ToInt32(eachrow["TeamStatus"]);
                            if (statusint == 1)
                            {
                                value = "正常";
                            }
                            else
                            {
                                value = "解散";
                            }
                            dataRow.CreateCell(nColCount).SetCellValue(value.ToString());
                            nColCount++;
                            break;
                        // The user counts and the creation time are written as text from the
                        // dictionary value's own ToString.
                        case "InternalUserCount":
                            value = eachrow["InternalUserCount"];
                            dataRow.CreateCell(nColCount).SetCellValue(value.ToString());
                            nColCount++;
                            break;
                        case "AllUserCount":
                            value = eachrow["AllUserCount"];
                            dataRow.CreateCell(nColCount).SetCellValue(value.ToString());
                            nColCount++;
                            break;
                        case "TeamCreateTime":
                            value = eachrow["TeamCreateTime"];
                            dataRow.CreateCell(nColCount).SetCellValue(value.ToString());
                            nColCount++;
                            break;
                        default:
                            break;
                    }
                }
                rowIndex++;
            }
            //导出数据
            workbook.Write(ms);
            ms.Flush();
            // Rewinds the stream so the caller reads the workbook from the start.
            ms.Position = 0;
            //销毁对象。
            sheet = null;
            dataRow = null;
            workbook = null;
            return ms;
        }

        /// <summary>
        /// Divides by 1024 while the value is above 900 and counts the steps in temp; 900 stays
        /// "900 Bytes", and 1024 becomes "1 KB".
        /// </summary>
        public string GetFolderSize(long size)
        {
            int temp = 0;
            // Converted to double so the repeated division keeps its fraction.
            double fileSize = System.Convert.ToDouble(size);
            while (fileSize > 900)
            {
                temp++;
                fileSize = fileSize / 1024;
            }
            var count = fileSize.ToString() ?? "";
            // Looks for a '.' and keeps at most two digits after it, cutting rather than rounding;
            // 0.9536… becomes "0.95". If the text has no '.', the whole string is kept.
            var isequilength = count.IndexOf(".");
            int intercept = 0;
            if (isequilength > -1)
            {
                // Math.Min covers a value with fewer than two decimals, such as "1.5", where +3
                // would pass the end of the string.
                intercept = Math.Min(count.IndexOf(".") + 3, count.Length);
            }
            else
            {
                intercept = count.Length;
            }
            count = count.Substring(0, intercept);
            string rtnValue = "";
            // Each temp from 0 to 5 gets a unit label; any other temp leaves rtnValue empty. A
            // negative size skips the loop and is labelled Bytes.
            switch (temp)
            {
                case 0:
                    rtnValue = count + " Bytes";
                    break;
                case 1:
                    rtnValue = count + " KB"; break;
                case 2:
                    rtnValue = count + " MB"; break;
                case 3:
                    rtnValue = count + " GB"; break;
                case 4:
                    rtnValue = count + " TB"; break;
                case 5:
                    rtnValue = count + " EB"; break;
            }
            return rtnValue;
        }

        /// <summary>
        /// 保留小数点几位（tofix ）
        /// </summary>
        /// <param name="d"></param>
        /// <param name="s">几位</param>
        /// <returns></returns>
        public decimal ToFixed(decimal d, int s)
        {
            // 10^s as a decimal scale factor, 10 for one decimal place.
            decimal count = System.Convert.ToDecimal(Math.Pow(10, s));
            // Keeps the integer part and rounds only the fraction, using the decimal default of
            // banker's rounding; 12.345 with s = 1 gives 12.3, and 0.25 gives 0.2 because 2.5
            // rounds to the even 2.
            return Math.Truncate(d) + Math.Round((d - Math.Truncate(d)) * count) / count;
        }

    }
}
