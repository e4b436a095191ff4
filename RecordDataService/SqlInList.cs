using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace RecordDataService
{
    /// <summary>
    /// Builds the parameter placeholders for an SQL IN clause, so that list values go in as bound
    /// parameters and never as SQL text.
    /// </summary>
    internal static class SqlInList
    {
        /// <summary>
        /// Turns a comma separated id list into a list of SQL parameter names
        /// </summary>
        public static string Build(string list, string prefix, SqlDbType type, List<SqlParameter> parameters)
        {
            List<string> names = new List<string>();
            if (!string.IsNullOrEmpty(list))
            {
                foreach (string item in list.Split(','))
                {
                    string value = item.Trim();
                    // A value wrapped in single quotes has the quotes stripped and doubled quotes
                    // collapsed, so "'a''b'" binds as a'b.
                    if (value.Length >= 2 && value.StartsWith("'") && value.EndsWith("'"))
                    {
                        value = value.Substring(1, value.Length - 2).Replace("''", "'");
                    }
                    // Names run prefix0, prefix1, ...; with "@tb_id" and three items they are
                    // @tb_id0,@tb_id1,@tb_id2.
                    string name = prefix + names.Count;
                    parameters.Add(new SqlParameter(name, type) { Value = value });
                    names.Add(name);
                }
            }
            // An empty or null list gives NULL, so the caller's "IN(NULL)" matches nothing.
            return names.Count > 0 ? string.Join(",", names) : "NULL";
        }
    }
}
