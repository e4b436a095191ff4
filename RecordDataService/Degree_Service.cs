/*
 * Maintains the Degree lookup table, keyed by the integer de_id, with de_sort giving display order
 * and de_show marking entries for EntryFill. Writes, toggles and duplicate-name checks run
 * parameterized SQL through SQLServerHepler with the connection string from Config. Paged listings
 * go through the SQLDataHandler base class's PageInfo, configured by the protected overrides. Fill
 * and EntryFill feed selection lists, ExistJoin tells whether TeacherBasic rows reference given
 * ids, and getDegreeID resolves a name to its id inside the caller's transaction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using DataAccessHelper;

namespace RecordDataService
{
    /// <summary>
    /// Degree_Service 的摘要说明
    /// </summary>
    public class Degree_Service : SQLDataHandler
    {
        /// <summary>
        /// 插入成功的信息
        /// </summary>
        /// <param name="de_name"></param>
        /// <param name="de_sort"></param>
        /// <param name="de_show"></param>
        /// <returns></returns>
        public bool Insert(object de_name, object de_sort, object de_show)
        {
            // de_id is left out of the column list, so the database decides its value.
            string sql = @" INSERT INTO [Degree] ([de_name], [de_sort], [de_show]) VALUES (@de_name, @de_sort, @de_show)";

            SqlParameter para_de_name = new SqlParameter("@de_name", SqlDbType.VarChar);
            para_de_name.Value = de_name;
            SqlParameter para_de_sort = new SqlParameter("@de_sort", SqlDbType.Int);
            para_de_sort.Value = de_sort;
            SqlParameter para_de_show = new SqlParameter("@de_show", SqlDbType.Bit);
            para_de_show.Value = de_show;
            if (SQLServerHepler.ExecuteNonQuery(Config.getConnectionString(), CommandType.Text, sql, para_de_name, para_de_sort, para_de_show) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 更新指定的键值
        /// </summary>
        /// <param name="de_name"></param>
        /// <param name="de_sort"></param>
        /// <param name="de_id"></param>
        /// <returns></returns>
        public bool Update(object de_name, object de_sort, object de_id)
        {
            // de_show is not touched here; ToggleShow is the only method in this class that
            // changes it after insertion.
            string sql = @" UPDATE [Degree] SET [de_name] = @de_name, [de_sort] = @de_sort WHERE [de_id] = @de_id";

            SqlParameter para_de_name = new SqlParameter("@de_name", SqlDbType.VarChar);
            para_de_name.Value = de_name;
            SqlParameter para_de_sort = new SqlParameter("@de_sort", SqlDbType.Int);
            para_de_sort.Value = de_sort;
            SqlParameter para_de_id = new SqlParameter("@de_id", SqlDbType.Int);
            para_de_id.Value = de_id;
            if (SQLServerHepler.ExecuteNonQuery(Config.getConnectionString(), CommandType.Text, sql, para_de_name, para_de_sort, para_de_id) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }

        }

        #region 继承类必须实现的方法


        protected override string ConnectionString()
        {
            return Config.getConnectionString();
        }

        protected override string DataFrom()
        {
            return "Degree";
        }

        protected override string DataKey()
        {
            return "de_id";
        }

        protected override string DataTableName()
        {
            return "Degree";
        }

        /// <summary>
        /// 编辑列
        /// </summary>
        /// <returns></returns>
        protected override string EditColumns()
        {
            // These are the columns SelectEditItem returns, matching the two that Update writes.
            return " [de_name], [de_sort]";
        }
        #endregion

        /// <summary>
        /// 返回某个指定键值的一行数据
        /// </summary>
        /// <param name="editID"></param>
        /// <returns></returns>
        public DataRow SelectEditItem(string editID)
        {
            // Passes editID with EditColumns to the base class's SelectItem, where DataKey is
            // de_id and KeyType is Int.
            return SelectItem(editID, EditColumns());
        }

        protected override SqlDbType KeyType()
        {
            return SqlDbType.Int;
        }

        /// <summary>
        /// 分页方法返回指定的数据
        /// </summary>
        /// <param name="pagesize"></param>
        /// <param name="pageindex"></param>
        /// <returns></returns>
        public DataTable Paging(int pagesize, int pageindex, out int count)
        {
            // This method takes pagesize before pageindex, while PageInfo and
            // Admin_Service.Pageing take the index first, so callers must not swap them. The two
            // orderings given are the ascending and descending forms of de_sort then de_id.
            DataTable dt = PageInfo(pageindex, pagesize, "[de_id],[de_name], [de_sort], [de_show]", "de_sort,de_id ", "de_sort desc,de_id desc ", out count);
            if (dt.Rows.Count > 0)
            {
                // Only the DefaultView is sorted, ascending by de_sort then de_id; the table's own
                // row order is unchanged.
                dt.DefaultView.Sort = "de_sort,de_id";
            }
            return dt;
        }

        public DataTable QueryPaging(object name, int pagesize, int pageindex, out int count)
        {
            SqlParameter[] param = new SqlParameter[1];
            SqlParameter para_name = new SqlParameter("@name", SqlDbType.VarChar);
            // The name is wrapped in % so LIKE matches it anywhere: "Master" becomes "%Master%"
            // and matches "Master of Science". A % or _ inside name also acts as a wildcard.
            para_name.Value = string.Format("%{0}%", name);
            param[0] = para_name;
            // This is the same listing as Paging, narrowed by the de_name filter, whose @name must
            // match the parameter name above.
            DataTable dt = PageInfo(pageindex, pagesize, "[de_id],[de_name], [de_sort], [de_show]", "de_sort,de_id ", "de_sort desc,de_id desc ", "de_name like @name", param, out count);
            if (dt.Rows.Count > 0)
            {
                dt.DefaultView.Sort = "de_sort,de_id";
            }
            return dt;
        }

        /// <summary>
        /// 切换是否显示的开关
        /// </summary>
        /// <param name="commendKey"></param>
        /// <returns></returns>
        public bool ToggleShow(string commendKey)
        {
            // ~ flips the bit read by the subquery for the same de_id, so 1 becomes 0 and 0
            // becomes 1. An unknown id updates nothing and returns false.
            string sql = "Update Degree set  de_show=~(Select de_show From Degree where de_id=@de_id) where de_id=@de_id";
            SqlParameter para_de_id = new SqlParameter("@de_id", SqlDbType.Int);
            // The string key is bound to an Int parameter, so it is converted when the command
            // runs, and non-numeric text fails there rather than at this assignment.
            para_de_id.Value = commendKey;
            if (SQLServerHepler.ExecuteNonQuery(Config.getConnectionString(), CommandType.Text, sql, para_de_id) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 根据名称判断是否存在
        /// </summary>
        /// <param name="de_name"></param>
        /// <returns></returns>
        public bool IsExist(string de_name)
        {
            // Counts exact name matches; any count above zero means the name is taken.
            string sql = "Select Count(*) From Degree where de_name=@de_name";
            SqlParameter para_de_name = new SqlParameter("@de_name", SqlDbType.VarChar);
            para_de_name.Value = de_name;

            if (Convert.ToInt32(SQLServerHepler.ExecuteScalar(Config.getConnectionString(), CommandType.Text, sql, para_de_name)) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// 是否重复名称
        /// </summary>
        /// <param name="name"></param>
        /// <param name="EditID"></param>
        /// <returns></returns>
        public bool IsExist(string name, string EditID)
        {
            // Leaves out the row being edited, so saving an entry under its own name is not a
            // duplicate. With EditID 3 and name "PhD", only a PhD row with another id gives true.
            string sql = "Select Count(*) From Degree where de_name=@de_name AND de_id<>@de_id";
            SqlParameter para_de_name = new SqlParameter("@de_name", SqlDbType.VarChar);
            para_de_name.Value = name;
            SqlParameter para_de_id = new SqlParameter("@de_id", SqlDbType.Int);
            para_de_id.Value = EditID;

            if (Convert.ToInt32(SQLServerHepler.ExecuteScalar(Config.getConnectionString(), CommandType.Text, sql, para_de_name, para_de_id)) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }

        }


        /// <summary>
        /// Fill方法
        /// </summary>
        /// <returns></returns>
        public DataTable Fill()
        {
            // Lists every entry, hidden ones included, ordered by de_sort.
            string sql = "Select [de_id], [de_name] From Degree Order by de_sort";
            return SQLServerHepler.DataTable(Config.getConnectionString(), CommandType.Text, sql);
        }

        /// <summary>
        /// 前台使用的Fill方法
        /// </summary>
        /// <returns></returns>
        public DataTable EntryFill()
        {
            // Unlike Fill, this lists only entries with de_show set to 1.
            string sql = "Select [de_id], [de_name] From Degree Where [de_show]=1 Order by de_sort";
            return SQLServerHepler.DataTable(Config.getConnectionString(), CommandType.Text, sql);
        }


        /// <summary>
        /// 返回是否存在相应的数据
        /// </summary>
        /// <param name="deleteList"></param>
        /// <returns></returns>
        public bool ExistJoin(string deleteList)
        {
            List<string> ids = new List<string>();
            // Each comma-separated token is trimmed of spaces and single quotes and kept only if
            // it parses as an int, so only digits reach the SQL text: "1, '2', x" becomes "1,2". A
            // null list is treated as empty.
            foreach (string item in (deleteList ?? string.Empty).Split(','))
            {
                int id;
                if (int.TryParse(item.Trim().Trim('\''), out id))
                {
                    ids.Add(id.ToString());
                }
            }
            // With no valid id the list becomes NULL, and IN (NULL) matches nothing, so the method
            // returns false instead of building an empty IN list.
            string idList = ids.Count > 0 ? string.Join(",", ids) : "NULL";

            // A degree counts as in use when any TeacherBasic row holds it as tb_entryDegree or as
            // tb_FinalDegree; the two EXISTS tests cover the two columns.
            string sql = string.Format(@"SELECT 1 where exists(
                        select * From Degree de inner join TeacherBasic as tb on de.de_id=tb.tb_entryDegree where de.de_id in ({0})) 
                        or exists(
                        select * From Degree de inner join TeacherBasic as tb on de.de_id=tb.tb_FinalDegree where de.de_id in ({0}))", idList);
            // SELECT 1 WHERE EXISTS gives no row when neither test matches, which the null check
            // reads as false.
            if (SQLServerHepler.ExecuteScalar(Config.getConnectionString(), CommandType.Text, sql) != null)
            {
                return true;
            }
            else
            {
                return false;
            }
        }




        /// <summary>
        /// 返回存在的数据
        /// </summary>
        /// <param name="startDegreeStr"></param>
        /// <param name="tran"></param>
        /// <returns></returns>
        public object getDegreeID(string startDegreeStr, SqlTransaction tran)
        {
            string sql = "Select de_id From Degree where de_name=@de_name";
            SqlParameter para_de_name = new SqlParameter("@de_name", SqlDbType.VarChar);
            para_de_name.Value = startDegreeStr;
            // Runs on the caller's transaction, so it sees that transaction's own uncommitted
            // writes. The scalar is returned unconverted, and callers must handle the case where
            // no de_name matches.
            return SQLServerHepler.ExecuteScalar(tran, CommandType.Text, sql, para_de_name);
        }
    }
}
