using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using Newtonsoft.Json;

namespace AccAllService
{
    /// <summary>
    /// Turns rows, JSON and values into classes and SQL text.
    /// </summary>
    public static class ToListLinq
    {
        public static T StringToClassWithJSONNet<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        /// <summary>
        /// Copies the members that the JSON holds onto target, all but the key.
        /// </summary>
        public static void ConvertStringToClassByJSONNet<T>(string json, ref T target, string keyPropertyName)
        {
            PropertyInfo key = typeof(T).GetProperty(keyPropertyName);
            object keyValue = key == null ? null : key.GetValue(target, null);
            JsonConvert.PopulateObject(json, target);
            if (key != null)
                key.SetValue(target, keyValue, null);
        }

        /// <summary>
        /// A bit as SQL text: 1 or 0. The second argument is the value's format, 0 for a bit.
        /// </summary>
        public static string EDStr(bool value, int format)
        {
            return value ? "1" : "0";
        }

        /// <summary>
        /// A date as an SQL literal, or NULL.
        /// </summary>
        public static string DateTimeInSQl(DateTime? value)
        {
            return value.HasValue ? "'" + value.Value.ToString("yyyy-MM-ddTHH:mm:ss.fff") + "'" : "NULL";
        }

        public static string DataTableToJSONWithJSONNet(DataTable table)
        {
            return JsonConvert.SerializeObject(table);
        }

        /// <summary>
        /// One T a row; each column fills the property of its name, converted to the property's
        /// type. NULLs and columns with no property are left out.
        /// </summary>
        public static List<T> DataTableToList<T>(this DataTable table) where T : new()
        {
            var list = new List<T>();
            foreach (DataRow row in table.Rows)
                list.Add(RowToClass<T>(row));
            return list;
        }

        /// <summary>
        /// The first row as a T, or a new T when there is none.
        /// </summary>
        public static T DataTableToClass<T>(this DataTable table) where T : new()
        {
            return table.Rows.Count == 0 ? new T() : RowToClass<T>(table.Rows[0]);
        }

        private static T RowToClass<T>(DataRow row) where T : new()
        {
            var item = new T();
            foreach (DataColumn column in row.Table.Columns)
            {
                PropertyInfo property = typeof(T).GetProperty(column.ColumnName);
                object value = row[column];
                if (property == null || !property.CanWrite || value == DBNull.Value)
                    continue;
                Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                property.SetValue(item, type == typeof(bool) && value is string ? bool.Parse((string)value) : Convert.ChangeType(value, type), null);
            }
            return item;
        }
    }
}
