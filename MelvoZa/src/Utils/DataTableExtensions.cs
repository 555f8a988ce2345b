using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace MelvoZa.Utils
{
    public static class DataTableExtensions
    {
        /// <summary>
        /// A table with a column for each public property of T (named as the property) and a row for each item.
        /// </summary>
        public static DataTable ToDataTable<T>(this IList<T> list)
        {
            var table = new DataTable(typeof(T).Name);
            PropertyInfo[] properties = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (PropertyInfo property in properties)
            {
                table.Columns.Add(property.Name, Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType);
            }
            foreach (T item in list)
            {
                DataRow row = table.NewRow();
                foreach (PropertyInfo property in properties)
                {
                    row[property.Name] = property.GetValue(item) ?? DBNull.Value;
                }
                table.Rows.Add(row);
            }
            return table;
        }
    }
}
