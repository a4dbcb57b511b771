/*
 * Joins a list of strings into the body of a SQL in-list: each value is quoted, embedded single
 * quotes are doubled and null becomes ''. For example, a and O'Neil give 'a','O''Neil'.
 */
using System.Collections.Generic;

namespace Selnotec.ERP.Common.Data
{
    public class Common
    {
        /// <summary>
        /// 值列表转为 SQL 的 in 列表：'a','b'
        /// </summary>
        public static string ValueArrayToQueryString(IList<string> values)
        {
            List<string> quoted = new List<string>();
            foreach (string value in values)
            {
                quoted.Add("'" + (value ?? string.Empty).Replace("'", "''") + "'");
            }
            return string.Join(",", quoted);
        }
    }
}
