/*
 * Runs a single SQL Server command and returns the rows affected, a scalar, a DataTable or its
 * first row. All public methods pass a delegate to the private Run overloads. The
 * connection-string form opens a connection for the one call and disposes it. The transaction form
 * runs on the transaction's own connection and leaves it open for the caller to commit or roll
 * back.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace DataAccessHelper
{
    /// <summary>
    /// 执行 SQL Server 命令的帮助类：在连接字符串上或在调用者的事务上执行。
    /// 参数数组中为 null 的位置被跳过；执行后参数从命令中移除，以便再次使用。
    /// </summary>
    public static class SQLServerHepler
    {
        /// <summary>
        /// 执行命令，返回受影响的行数
        /// </summary>
        public static int ExecuteNonQuery(string connectionString, CommandType cmdType, string cmdText, params SqlParameter[] commandParameters)
        {
            return Run(connectionString, cmdType, cmdText, commandParameters, cmd => cmd.ExecuteNonQuery());
        }

        /// <summary>
        /// 在事务上执行命令，返回受影响的行数
        /// </summary>
        public static int ExecuteNonQuery(SqlTransaction trans, CommandType cmdType, string cmdText, params SqlParameter[] commandParameters)
        {
            // The command gets both the transaction's connection and the transaction itself, as
            // SqlCommand requires when its connection has a pending local transaction.
            return Run(trans.Connection, trans, cmdType, cmdText, commandParameters, cmd => cmd.ExecuteNonQuery());
        }

        /// <summary>
        /// 返回第一行第一列；没有行时返回 null
        /// </summary>
        public static object ExecuteScalar(string connectionString, CommandType cmdType, string cmdText, params SqlParameter[] commandParameters)
        {
            return Run(connectionString, cmdType, cmdText, commandParameters, cmd => cmd.ExecuteScalar());
        }

        /// <summary>
        /// 在事务上返回第一行第一列；没有行时返回 null
        /// </summary>
        public static object ExecuteScalar(SqlTransaction trans, CommandType cmdType, string cmdText, params SqlParameter[] commandParameters)
        {
            return Run(trans.Connection, trans, cmdType, cmdText, commandParameters, cmd => cmd.ExecuteScalar());
        }

        /// <summary>
        /// 返回查询结果的 DataTable
        /// </summary>
        public static DataTable DataTable(string connectionString, CommandType cmdType, string cmdText, params SqlParameter[] commandParameters)
        {
            return Run(connectionString, cmdType, cmdText, commandParameters, cmd =>
            {
                DataTable dt = new DataTable();
                // Fill finds the connection already open and leaves it open, so closing stays with
                // Run's using block.
                new SqlDataAdapter(cmd).Fill(dt);
                return dt;
            });
        }

        /// <summary>
        /// 返回查询结果的第一行；没有行时返回 null
        /// </summary>
        public static DataRow DataRow(string connectionString, CommandType cmdType, string cmdText, params SqlParameter[] commandParameters)
        {
            DataTable dt = DataTable(connectionString, cmdType, cmdText, commandParameters);
            // All rows are read into the table even though only the first is returned.
            return dt.Rows.Count > 0 ? dt.Rows[0] : null;
        }

        private static T Run<T>(string connectionString, CommandType cmdType, string cmdText, SqlParameter[] commandParameters, Func<SqlCommand, T> execute)
        {
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                conn.Open();
                // The connection is closed when Run returns or throws.
                return Run(conn, null, cmdType, cmdText, commandParameters, execute);
            }
        }

        private static T Run<T>(SqlConnection conn, SqlTransaction trans, CommandType cmdType, string cmdText, SqlParameter[] commandParameters, Func<SqlCommand, T> execute)
        {
            using (SqlCommand cmd = new SqlCommand(cmdText, conn, trans))
            {
                cmd.CommandType = cmdType;
                if (commandParameters != null)
                {
                    foreach (SqlParameter parm in commandParameters)
                    {
                        if (parm != null)
                        {
                            // A SqlParameter can sit in only one command's collection at a time;
                            // adding one that another collection still holds throws.
                            cmd.Parameters.Add(parm);
                        }
                    }
                }
                try
                {
                    return execute(cmd);
                }
                finally
                {
                    // Clearing in finally detaches the caller's parameters even when execution
                    // throws, so PageInfo can pass the same objects to its second query.
                    cmd.Parameters.Clear();
                }
            }
        }
    }
}
