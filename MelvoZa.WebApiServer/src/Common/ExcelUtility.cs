using System.Data;
using System.IO;
using System.Linq;
using NPOI.SS.UserModel;

namespace MelvoZa.WebApiServer.Common
{
    /// <summary>
    /// Reads the first sheet of an import workbook (.xls or .xlsx) into a table. The first row names the columns:
    /// each heading in camel case ("Parent position code" is the column parentPositionCode); every other row that
    /// holds a value is a row of the table, its cells as the text they show.
    /// </summary>
    public static class ExcelUtility
    {
        public static DataTable RenderDataTableFromExcel(string filePath)
        {
            IWorkbook workbook;
            using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                workbook = WorkbookFactory.Create(stream);
            }
            ISheet sheet = workbook.GetSheetAt(0);
            IRow header = sheet.GetRow(sheet.FirstRowNum);
            var table = new DataTable();
            if (header == null)
            {
                return table;
            }
            var formatter = new DataFormatter();
            for (int i = 0; i < header.LastCellNum; i++)
            {
                string[] words = formatter.FormatCellValue(header.GetCell(i)).Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
                string name = string.Concat(words.Select((w, n) => n == 0 ? char.ToLowerInvariant(w[0]) + w.Substring(1) : char.ToUpperInvariant(w[0]) + w.Substring(1)));
                table.Columns.Add(string.IsNullOrEmpty(name) || table.Columns.Contains(name) ? "column" + i : name);
            }
            for (int r = sheet.FirstRowNum + 1; r <= sheet.LastRowNum; r++)
            {
                IRow row = sheet.GetRow(r);
                if (row == null)
                {
                    continue;
                }
                object[] values = Enumerable.Range(0, table.Columns.Count).Select(i => (object)formatter.FormatCellValue(row.GetCell(i))).ToArray();
                if (values.Any(v => !string.IsNullOrEmpty((string)v)))
                {
                    table.Rows.Add(values);
                }
            }
            return table;
        }
    }
}
