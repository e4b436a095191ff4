/*
 * Keeps the Grade table, rows with a name, a sort number and a show flag, through SQLServerHepler
 * commands that use Config's connection string. Insert, Update and ToggleShow report success as an
 * affected-row count above zero, and the IsExist overloads count rows with a given ge_name, one of
 * them leaving out the row being edited. The overrides tie the inherited SQLDataHandler methods
 * behind SelectEditItem and the two paging methods to the Grade table and its ge_id key. ExistJoin
 * checks TeacherPerformance for references to listed ids, using ToIdList to keep only integers
 * from the raw list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using DataAccessHelper;

namespace RecordDataService
{
    public class Grade_Service : SQLDataHandler
    {

        #region 插入
        /// <summary>
        /// ge_name is bound as VarChar, ge_sort as Int and ge_show as Bit; in this class ge_show is
        /// changed after insert only by ToggleShow.
        /// </summary>
        public bool Insert(Object ge_name, Object ge_sort, Object ge_show)
        {
            string cmdText = " INSERT INTO [Grade] ([ge_name], [ge_sort], [ge_show]) VALUES (@ge_name, @ge_sort, @ge_show)";
            SqlParameter paraName = new SqlParameter("@ge_name", SqlDbType.VarChar);
            paraName.Value = ge_name;
            SqlParameter paraSort = new SqlParameter("@ge_sort", SqlDbType.Int);
            paraSort.Value = ge_sort;
            SqlParameter paraShow = new SqlParameter("@ge_show", SqlDbType.Bit);
            paraShow.Value = ge_show;
            Boolean result = SQLServerHepler.ExecuteNonQuery(Config.getConnectionString(), CommandType.Text, cmdText, paraName, paraSort, paraShow) > 0;
            if (result)
                return true;
            return false;
        }
        #endregion

        #region 修改
        /// <summary>
        /// Only name and sort change; the row is found by ge_id, and no match gives a count of 0
        /// and a false result.
        /// </summary>
        public bool Update(Object ge_name, Object ge_sort, Object ge_id)
        {
            string cmdText = " UPDATE [Grade] SET [ge_name] = @ge_name, [ge_sort] = @ge_sort WHERE [ge_id] = @ge_id";
            SqlParameter paraName = new SqlParameter("@ge_name", SqlDbType.VarChar);
            paraName.Value = ge_name;
            SqlParameter paraSort = new SqlParameter("@ge_sort", SqlDbType.Int);
            paraSort.Value = ge_sort;
            SqlParameter paraId = new SqlParameter("@ge_id", SqlDbType.Int);
            paraId.Value = ge_id;

            Boolean result = SQLServerHepler.ExecuteNonQuery(Config.getConnectionString(), CommandType.Text, cmdText, paraName, paraSort, paraId) > 0;
            if (result)
                return true;
            return false;
        }

        #endregion


        #region 父类抽象方法
        /// <summary>
        /// These overrides name the connection, the Grade table, its ge_id key and the two edit
        /// columns for the SQLDataHandler base.
        /// </summary>
        protected override string ConnectionString()
        {
            return Config.getConnectionString();
        }

        protected override string DataFrom()
        {
            return "Grade";
        }

        protected override string DataKey()
        {
            return "ge_id";
        }

        protected override string DataTableName()
        {
            return "Grade";
        }

        protected override string EditColumns()
        {
            return " [ge_name], [ge_sort]";
        }
        #endregion


        #region 编辑查询
        /// <summary>
        /// 编辑查询
        /// </summary>
        /// <param name="editID"></param>
        /// <returns></returns>
        public DataRow SelectEditItem(string editID)
        {
            // Hands the inherited SelectItem the key and the column list from EditColumns,
            // [ge_name] and [ge_sort].
            return base.SelectItem(editID, this.EditColumns());
        }
        #endregion

        #region 父类虚方法

        protected override SqlDbType KeyType()
        {
            return SqlDbType.Int;
        }

        #endregion

        #region 分页查询
        /// <summary>
        /// 分页查询
        /// </summary>
        /// <param name="pagesize"></param>
        /// <param name="pageindex"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public DataTable Paging(int pagesize, int pageindex, out int count)
        {
            // The page index goes to PageInfo before the page size, the reverse of this method's
            // parameters; ascending and descending orders on ge_sort, ge_id are both supplied.
            DataTable table = base.PageInfo(pageindex, pagesize, "[ge_id],[ge_name], [ge_sort], [ge_show]", "ge_sort,ge_id",
                "ge_sort desc,ge_id desc", out count);
            // Only DefaultView is sorted, ascending by ge_sort and then ge_id, and only when rows
            // exist; table.Rows keeps the returned order. Example: sorts 2, 2, 1 with ids 5, 3, 8
            // read through the view as 8, 3, 5.
            if (table.Rows.Count > 0)
                table.DefaultView.Sort = "ge_sort,ge_id";
            return table;
        }


        /// <summary>
        /// 查询分页数据
        /// </summary>
        /// <param name="name"></param>
        /// <param name="pagesize"></param>
        /// <param name="pageindex"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public DataTable QueryPaging(Object name, int pagesize, int pageindex, out int count)
        {
            SqlParameter[] parameters = new SqlParameter[1];
            SqlParameter para_name = new SqlParameter("@name", SqlDbType.VarChar);
            // The text is wrapped as "%text%" so LIKE finds it anywhere in ge_name, e.g. "2"
            // matches "Grade 2" and "12". A null name gives "%%", matching every non-null name.
            para_name.Value = string.Format("%{0}%", name);
            parameters[0] = para_name;

            DataTable table = base.PageInfo(pageindex, pagesize, "[ge_id],[ge_name], [ge_sort], [ge_show]", "ge_sort,ge_id", "ge_sort desc,ge_id desc", "ge_name like @name", parameters, out count);
            if (table.Rows.Count > 0)
                table.DefaultView.Sort = "ge_sort,ge_id";
            return table;
        }
        #endregion

        #region 切换状态
        /// <summary>
        /// 切换状态
        /// </summary>
        /// <param name="commendKey"></param>
        /// <returns></returns>
        public bool ToggleShow(string commendKey)
        {
            // NOT on the bit value flips 1 to 0 and 0 to 1, read from the same row by ge_id; a
            // NULL flag stays NULL. The string key is bound as Int and must hold an integer.
            string cmdText = "Update Grade set  ge_show=~(Select ge_show From Grade where ge_id=@ge_id) where ge_id=@ge_id";
            SqlParameter paraID = new SqlParameter("@ge_id", SqlDbType.Int);
            paraID.Value = commendKey;
            Boolean result = SQLServerHepler.ExecuteNonQuery(Config.getConnectionString(), CommandType.Text, cmdText, paraID) > 0;
            if (result)
                return true;
            return false;
        }
        #endregion

        #region 是否已存在
        /// <summary>
        /// 是否已存在
        /// </summary>
        /// <param name="ge_name"></param>
        /// <returns></returns>
        public bool IsExist(string ge_name)
        {
            // Any row with exactly this name makes the count above zero and the result true.
            string cmdText = "Select Count(*) From Grade where ge_name=@ge_name";
            SqlParameter paraName = new SqlParameter("@ge_name", SqlDbType.VarChar);
            paraName.Value = ge_name;
            if (Convert.ToInt32(SQLServerHepler.ExecuteScalar(Config.getConnectionString(), CommandType.Text, cmdText, paraName)) > 0)
                return true;
            return false;
        }
        #endregion

        #region 是否已存在
        /// <summary>
        /// 是否已存在
        /// </summary>
        /// <param name="name"></param>
        /// <param name="EditID"></param>
        /// <returns></returns>
        public bool IsExist(string name, string EditID)
        {
            // The row with the given id is left out, so an edit that keeps its own name is not
            // counted. Example: id 4 named "Year 1": IsExist("Year 1", "4") is false,
            // IsExist("Year 1", "7") is true.
            string cmdText = "Select Count(*) From Grade where ge_name=@ge_name AND ge_id<>@ge_id";
            SqlParameter paraName = new SqlParameter("@ge_name", SqlDbType.VarChar);
            paraName.Value = name;
            SqlParameter para_ID = new SqlParameter("@ge_id", SqlDbType.Int);
            para_ID.Value = EditID;
            if (Convert.ToInt32(SQLServerHepler.ExecuteScalar(Config.getConnectionString(), CommandType.Text, cmdText, paraName, para_ID)) > 0)
                return true;
            return false;
        }
        #endregion

        #region 填充数据
        /// <summary>
        /// 填充数据
        /// </summary>
        /// <returns></returns>
        public DataTable Fill()
        {
            // All rows regardless of ge_show, id and name only, in ge_sort order; EntryFill is the
            // same but only where ge_show = 1.
            string cmdText = "Select ge_id , ge_name From Grade  Order by ge_sort ";
            return SQLServerHepler.DataTable(Config.getConnectionString(), CommandType.Text, cmdText);
        }
        #endregion

        #region 填充数据
        /// <summary>
        /// 填充录入页面数据
        /// </summary>
        /// <returns></returns>
        public DataTable EntryFill()
        {
            string cmdText = "Select ge_id , ge_name From Grade where ge_show=1 Order by ge_sort ";
            return SQLServerHepler.DataTable(Config.getConnectionString(), CommandType.Text, cmdText);
        }
        #endregion

        #region 是否已经有关联关系
        /// <summary>
        /// 是否已经有关联关系
        /// </summary>
        /// <param name="deleteList"></param>
        /// <returns></returns>
        public bool ExistJoin(string deleteList)
        {
            // One row holding 1 comes back when any TeacherPerformance row refers to a listed id
            // through tp_geid, otherwise none, so the scalar is null and the result false. A list
            // that ToIdList reduces to NULL never matches.
            string cmdText = string.Format(@"select 1 where 
exists(Select * From TeacherPerformance as tp inner join Grade as ge on tp.tp_geid = ge.ge_id where ge_id in({0}))", ToIdList(deleteList));
            if (SQLServerHepler.ExecuteScalar(Config.getConnectionString(), CommandType.Text, cmdText) != null)
                return true;
            return false;
        }

        /// <summary>
        /// For example, " '7',8 , a" becomes "7,8". Items that do not parse as int are dropped, and
        /// a list with none left gives NULL, which matches no id.
        /// </summary>
        private static string ToIdList(string list)
        {
            List<string> ids = new List<string>();
            foreach (string item in (list ?? string.Empty).Split(','))
            {
                int id;
                // Outer spaces go first and then single quotes, so " '7' " parses as 7.
                if (int.TryParse(item.Trim().Trim('\''), out id))
                    ids.Add(id.ToString());
            }
            return ids.Count > 0 ? string.Join(",", ids) : "NULL";
        }
        #endregion
    }
}
