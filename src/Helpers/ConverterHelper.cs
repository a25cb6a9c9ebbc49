using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;

namespace TerminalManager.Helpers
{
    public static class ConverterHelper
    {
        /// <summary>
        /// Serializes on a single line: the uploader sends only the third line of a report.
        /// </summary>
        public static string JsonConverter(object value)
        {
            return JsonConvert.SerializeObject(value, Formatting.None);
        }

        public static string ConvertToBase64(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }

        public static string HexToDecimal(string hex)
        {
            return Convert.ToInt64(hex, 16).ToString();
        }

        /// <summary>
        /// The first row's values by column name.
        /// </summary>
        public static Dictionary<string, object> DataTableToDictionary(DataTable table)
        {
            return table.Columns.Cast<DataColumn>().ToDictionary(column => column.ColumnName, column => table.Rows[0][column]);
        }

        public static string JsonFileToString(string path)
        {
            return File.ReadAllText(path);
        }
    }
}
