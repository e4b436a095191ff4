// Part of the SQL Server stand-in: rewrites the few T-SQL constructs of this project's own SQL that
// SQLite reads otherwise. Nothing else is translated.
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    internal static class TSqlRewriter
    {
        private const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.CultureInvariant;
        private static readonly Regex CastStart = new Regex(@"\bcast\s*\(", Options);

        public static string Rewrite(string sql)
        {
            // ~(...) on a bit is a logical not; getdate() is the local time now.
            sql = Regex.Replace(sql, @"~\s*\(", "NOT (", Options);
            sql = Regex.Replace(sql, @"\bgetdate\s*\(\s*\)", "datetime('now','localtime')", Options);
            // CONVERT(varchar(n), col, 20) is 'yyyy-mm-dd hh:mi:ss'; style 23 is 'yyyy-mm-dd'.
            sql = Regex.Replace(sql, @"\bconvert\s*\(\s*n?varchar\s*\(\s*\d+\s*\)\s*,\s*([^,()]+?)\s*,\s*(20|23)\s*\)",
                m => string.Format("strftime('{0}', {1})", m.Groups[2].Value == "20" ? "%Y-%m-%d %H:%M:%S" : "%Y-%m-%d", m.Groups[1].Value), Options);
            sql = RewriteCasts(sql);
            // expr + 'text' is concatenation.
            sql = Regex.Replace(sql, @"\+(\s*')", "||$1", Options);
            if (Regex.IsMatch(sql, @"\bcreate\s+table\b", Options))
            {
                // IDENTITY(1,1) numbers the rows; text columns compare without regard to case.
                sql = Regex.Replace(sql, @"\bint\s+identity\s*\(\s*1\s*,\s*1\s*\)", "INTEGER", Options);
                sql = Regex.Replace(sql, @"\b(n?varchar|n?char|n?text)\b(\s*\(\s*(\d+|max)\s*\))?", "$0 COLLATE NOCASE", Options);
            }
            return sql;
        }

        /// <summary>
        /// cast(x as numeric(p,s)) rounds x to s places; cast of such a value as varchar shows all
        /// s places, as SQL Server does. Other casts stay as they are.
        /// </summary>
        private static string RewriteCasts(string sql)
        {
            var result = new StringBuilder();
            int at = 0;
            while (true)
            {
                Match m = CastStart.Match(sql, at);
                if (!m.Success)
                {
                    break;
                }
                int close = Close(sql, m.Index + m.Length);
                result.Append(sql, at, m.Index - at);
                result.Append(RewriteCast(sql.Substring(m.Index + m.Length, close - m.Index - m.Length), out _));
                at = close + 1;
            }
            return result.Append(sql, at, sql.Length - at).ToString();
        }

        private static string RewriteCast(string inner, out int scale)
        {
            scale = -1;
            Match asType = Regex.Match(inner, @"\s+as\s+([a-z]+)\s*(\(\s*(\d+)?\s*(,\s*(\d+)\s*)?\))?\s*$", Options);
            string expr = inner.Substring(0, asType.Index).Trim();
            Match nested = Regex.Match(expr, @"^cast\s*\(", Options);
            int nestedScale = -1;
            if (nested.Success && Close(expr, nested.Length) == expr.Length - 1)
            {
                expr = RewriteCast(expr.Substring(nested.Length, expr.Length - nested.Length - 1), out nestedScale);
            }
            else
            {
                expr = RewriteCasts(expr);
            }
            string type = asType.Groups[1].Value.ToLowerInvariant();
            if ((type == "numeric" || type == "decimal") && asType.Groups[5].Success)
            {
                scale = int.Parse(asType.Groups[5].Value);
                return string.Format("round({0}, {1})", expr, scale);
            }
            if ((type == "varchar" || type == "nvarchar") && nestedScale >= 0)
            {
                return string.Format("CASE WHEN {0} IS NULL THEN NULL ELSE printf('%.{1}f', {0}) END", expr, nestedScale);
            }
            return string.Format("CAST({0} AS {1})", expr, inner.Substring(asType.Index).Trim().Substring(2).Trim());
        }

        private static int Close(string sql, int from)
        {
            int depth = 1;
            for (int i = from; i < sql.Length; i++)
            {
                if (sql[i] == '(') depth++;
                else if (sql[i] == ')' && --depth == 0) return i;
            }
            return sql.Length - 1;
        }
    }
}
