/*
 * Abstract base for table-bound data classes: a subclass supplies the connection string, table,
 * paging source, key column and key type, and SelectItem and PageInfo turn them into T-SQL that
 * runs through SQLServerHepler. PageInfo makes two round trips, a COUNT(*) and then a ROW_NUMBER()
 * window, and both use the same WHERE text and parameter set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace DataAccessHelper
{
    /// <summary>
    /// 数据服务的基类：子类给出表、来源、主键及其类型，基类据此读取单行和分页。
    /// </summary>
    public abstract class SQLDataHandler
    {
        protected abstract string ConnectionString();

        /// <summary>
        /// 分页查询的来源，可以是表名或连接语句
        /// </summary>
        protected abstract string DataFrom();

        protected abstract string DataKey();

        protected abstract string DataTableName();

        protected abstract string EditColumns();

        protected abstract SqlDbType KeyType();

        /// <summary>
        /// 按主键返回 DataTableName() 中的一行，不存在时返回 null
        /// </summary>
        public DataRow SelectItem(object key, string columns)
        {
            // Column list, table and key names are pasted into the SQL text; only the key value is
            // a parameter, typed by KeyType().
            string sql = string.Format("SELECT {0} FROM {1} WHERE [{2}]=@key", columns, DataTableName(), DataKey());
            SqlParameter para_key = new SqlParameter("@key", KeyType());
            para_key.Value = key;
            return SQLServerHepler.DataRow(ConnectionString(), CommandType.Text, sql, para_key);
        }

        protected DataTable PageInfo(int pageindex, int pagesize, string columns, string order, string reverseOrder, out int count)
        {
            return PageInfo(pageindex, pagesize, columns, order, reverseOrder, null, null, out count);
        }

        /// <summary>
        /// 返回第 pageindex 页（从 1 起）的 pagesize 行，count 为符合条件的总行数
        /// </summary>
        protected DataTable PageInfo(int pageindex, int pagesize, string columns, string order, string reverseOrder, string where, SqlParameter[] parameters, out int count)
        {
            string condition = string.IsNullOrEmpty(where) ? string.Empty : " WHERE " + where;
            List<SqlParameter> param = new List<SqlParameter>();
            if (parameters != null)
            {
                param.AddRange(parameters);
            }
            // The count runs with the caller's parameters alone, and the paging ones are added
            // afterwards for the second query. That query can reuse the same parameter objects
            // because SQLServerHepler clears them from each command after it runs.
            count = Convert.ToInt32(SQLServerHepler.ExecuteScalar(ConnectionString(), CommandType.Text,
                string.Format("SELECT COUNT(*) FROM {0}{1}", DataFrom(), condition), param.ToArray()));

            SqlParameter para_start = new SqlParameter("@PageStart", SqlDbType.Int);
            // Row numbers start at 1: page 3 of size 10 gives 20 and 30, which selects rows 21 to
            // 30; a pageindex of 0 or less selects nothing.
            para_start.Value = (pageindex - 1) * pagesize;
            SqlParameter para_end = new SqlParameter("@PageEnd", SqlDbType.Int);
            para_end.Value = pageindex * pagesize;
            param.Add(para_start);
            param.Add(para_end);
            string sql = string.Format("SELECT * FROM (SELECT ROW_NUMBER() OVER (ORDER BY {0}) AS PageRowNumber, {1} FROM {2}{3}) AS PageData WHERE PageRowNumber > @PageStart AND PageRowNumber <= @PageEnd ORDER BY PageRowNumber",
                order, columns, DataFrom(), condition);
            DataTable dt = SQLServerHepler.DataTable(ConnectionString(), CommandType.Text, sql, param.ToArray());
            // The numbering column is dropped so only the requested columns remain.
            dt.Columns.Remove("PageRowNumber");
            return dt;
        }
    }
}
