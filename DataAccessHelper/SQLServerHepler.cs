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
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                conn.Open();
                using (SqlCommand cmd = PrepareCommand(conn, null, cmdType, cmdText, commandParameters))
                {
                    try { return cmd.ExecuteNonQuery(); }
                    finally { cmd.Parameters.Clear(); }
                }
            }
        }

        /// <summary>
        /// 在事务上执行命令，返回受影响的行数
        /// </summary>
        public static int ExecuteNonQuery(SqlTransaction trans, CommandType cmdType, string cmdText, params SqlParameter[] commandParameters)
        {
            using (SqlCommand cmd = PrepareCommand(trans.Connection, trans, cmdType, cmdText, commandParameters))
            {
                try { return cmd.ExecuteNonQuery(); }
                finally { cmd.Parameters.Clear(); }
            }
        }

        /// <summary>
        /// 返回第一行第一列；没有行时返回 null
        /// </summary>
        public static object ExecuteScalar(string connectionString, CommandType cmdType, string cmdText, params SqlParameter[] commandParameters)
        {
            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                conn.Open();
                using (SqlCommand cmd = PrepareCommand(conn, null, cmdType, cmdText, commandParameters))
                {
                    try { return cmd.ExecuteScalar(); }
                    finally { cmd.Parameters.Clear(); }
                }
            }
        }

        /// <summary>
        /// 在事务上返回第一行第一列；没有行时返回 null
        /// </summary>
        public static object ExecuteScalar(SqlTransaction trans, CommandType cmdType, string cmdText, params SqlParameter[] commandParameters)
        {
            using (SqlCommand cmd = PrepareCommand(trans.Connection, trans, cmdType, cmdText, commandParameters))
            {
                try { return cmd.ExecuteScalar(); }
                finally { cmd.Parameters.Clear(); }
            }
        }

        /// <summary>
        /// 返回查询结果的 DataTable
        /// </summary>
        public static DataTable DataTable(string connectionString, CommandType cmdType, string cmdText, params SqlParameter[] commandParameters)
        {
            using (SqlConnection conn = new SqlConnection(connectionString))
            using (SqlCommand cmd = PrepareCommand(conn, null, cmdType, cmdText, commandParameters))
            {
                DataTable dt = new DataTable();
                try { new SqlDataAdapter(cmd).Fill(dt); }
                finally { cmd.Parameters.Clear(); }
                return dt;
            }
        }

        /// <summary>
        /// 返回查询结果的第一行；没有行时返回 null
        /// </summary>
        public static DataRow DataRow(string connectionString, CommandType cmdType, string cmdText, params SqlParameter[] commandParameters)
        {
            DataTable dt = DataTable(connectionString, cmdType, cmdText, commandParameters);
            return dt.Rows.Count > 0 ? dt.Rows[0] : null;
        }

        private static SqlCommand PrepareCommand(SqlConnection conn, SqlTransaction trans, CommandType cmdType, string cmdText, SqlParameter[] commandParameters)
        {
            SqlCommand cmd = new SqlCommand(cmdText, conn, trans);
            cmd.CommandType = cmdType;
            if (commandParameters != null)
            {
                foreach (SqlParameter parm in commandParameters)
                {
                    if (parm != null)
                    {
                        cmd.Parameters.Add(parm);
                    }
                }
            }
            return cmd;
        }
    }
}
