/*
 * Manages the Major table, rows with a name, a sort number and a show flag, through
 * SQLServerHepler commands built on Config's connection string. Insert, Update and ToggleShow
 * count success as at least one affected row, and the IsExist overloads count rows with a given
 * mr_name, one skipping the row under edit. SelectEditItem and the paging methods run through
 * inherited SQLDataHandler methods, which the overrides point at Major and its mr_id key.
 * ExistJoin looks in TeacherBasic for any of three major columns that refer to listed ids, and
 * getMajorID looks up an id by name inside a caller's transaction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using DataAccessHelper;

namespace RecordDataService
{
    public class Major_Service : SQLDataHandler
    {

        #region 插入
        /// <summary>
        /// mr_name is bound as VarChar, mr_sort as Int and mr_show as Bit; in this class mr_show
        /// changes later only through ToggleShow.
        /// </summary>
        public bool Insert(Object mr_name, Object mr_sort, Object mr_show)
        {
            string cmdText = " INSERT INTO [Major] ([mr_name], [mr_sort], [mr_show]) VALUES (@mr_name, @mr_sort, @mr_show)";
            SqlParameter paraName = new SqlParameter("@mr_name", SqlDbType.VarChar);
            paraName.Value = mr_name;
            SqlParameter paraSort = new SqlParameter("@mr_sort", SqlDbType.Int);
            paraSort.Value = mr_sort;
            SqlParameter paraShow = new SqlParameter("@mr_show", SqlDbType.Bit);
            paraShow.Value = mr_show;
            Boolean result = SQLServerHepler.ExecuteNonQuery(Config.getConnectionString(), CommandType.Text, cmdText, paraName, paraSort, paraShow) > 0;
            if (result)
                return true;
            return false;
        }
        #endregion

        #region 修改
        /// <summary>
        /// Sets name and sort on the row with this mr_id; mr_show is left alone, and an id with no
        /// row gives false.
        /// </summary>
        public bool Update(Object mr_name, Object mr_sort, Object  mr_id)
        {
            string cmdText = " UPDATE [Major] SET [mr_name] = @mr_name, [mr_sort] = @mr_sort WHERE [mr_id] = @mr_id";
            SqlParameter paraName = new SqlParameter("@mr_name", SqlDbType.VarChar);
            paraName.Value = mr_name;
            SqlParameter paraSort = new SqlParameter("@mr_sort", SqlDbType.Int);
            paraSort.Value = mr_sort;
            SqlParameter paraId = new SqlParameter("@mr_id", SqlDbType.Int);
            paraId.Value = mr_id;

            Boolean result = SQLServerHepler.ExecuteNonQuery(Config.getConnectionString(), CommandType.Text, cmdText, paraName, paraSort, paraId) > 0;
            if (result)
                return true;
            return false;
        }

        #endregion



        #region 父类抽象方法
        /// <summary>
        /// These overrides give the SQLDataHandler base the connection string, the Major table, the
        /// mr_id key and the columns read for an edit.
        /// </summary>
        protected override string ConnectionString()
        {
          return  Config.getConnectionString();
        }

        protected override string DataFrom()
        {
            return "Major";
        }

        protected override string DataKey()
        {
            return "mr_id";
        }

        protected override string DataTableName()
        {
            return "Major";
        }

        protected override string EditColumns()
        {
            return " [mr_name], [mr_sort]";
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
            // Passes the key and EditColumns, [mr_name] and [mr_sort], to the inherited
            // SelectItem.
            return base.SelectItem(editID, this.EditColumns());
        }
        #endregion

        #region 父类虚方法

        /// <summary>
        /// Int matches the way mr_id is bound in Update, ToggleShow and IsExist.
        /// </summary>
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
            // PageInfo receives the page index before the page size, the reverse of this method's
            // parameters, along with ascending and descending orders on mr_sort, mr_id.
            DataTable table = base.PageInfo(pageindex, pagesize, "[mr_id],[mr_name], [mr_sort], [mr_show]", "mr_sort,mr_id",
                "mr_sort desc,mr_id desc", out count);
            // Applied only when rows came back, and only to DefaultView, ascending by mr_sort with
            // mr_id breaking ties; table.Rows keeps the returned order. Example: sorts 5, 0, 0
            // with ids 1, 6, 2 read through the view as 2, 6, 1.
            if (table.Rows.Count > 0)
                table.DefaultView.Sort = "mr_sort,mr_id";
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
            // "%text%" lets LIKE match the text anywhere in mr_name, so "math" matches "Applied
            // math". A null name formats as empty and gives "%%", which matches every non-null
            // name; % or _ in the text still act as wildcards.
            para_name.Value = string.Format("%{0}%", name);
            parameters[0] = para_name;

            DataTable table = base.PageInfo(pageindex, pagesize, "[mr_id],[mr_name], [mr_sort], [mr_show]", "mr_sort,mr_id", "mr_sort desc,mr_id desc", "mr_name like @name", parameters, out count);
            if (table.Rows.Count > 0)
                table.DefaultView.Sort = "mr_sort,mr_id";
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
            // The bitwise NOT flips a 1 to 0 and a 0 to 1, reading the current flag from the same
            // row by mr_id; NULL stays NULL. The string key is bound as Int and must hold an
            // integer.
            string cmdText = "Update Major set  mr_show=~(Select mr_show From Major where mr_id=@mr_id) where mr_id=@mr_id";
            SqlParameter paraID = new SqlParameter("@mr_id", SqlDbType.Int);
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
        /// <param name="mr_name"></param>
        /// <returns></returns>
        public bool IsExist(string mr_name)
        {
            // A count above zero for this exact name makes the result true.
            string cmdText = "Select Count(*) From Major where mr_name=@mr_name";
            SqlParameter paraName = new SqlParameter("@mr_name", SqlDbType.VarChar);
            paraName.Value = mr_name;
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
            // The edited row is left out so keeping its own name is no clash. Example: id 2 named
            // "Physics": IsExist("Physics", "2") is false, IsExist("Physics", "9") is true.
            string cmdText = "Select Count(*) From Major where mr_name=@mr_name AND mr_id<>@mr_id";
            SqlParameter paraName = new SqlParameter("@mr_name", SqlDbType.VarChar);
            paraName.Value = name;
            SqlParameter para_ID = new SqlParameter("@mr_id", SqlDbType.Int);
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
            // All majors, shown or hidden, id and name in mr_sort order; EntryFill below limits
            // the same query to mr_show = 1.
            string cmdText = "Select [mr_id],[mr_name] From Major  Order by  mr_sort";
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
            string cmdText = "Select [mr_id],[mr_name] From Major where mr_show=1 Order by  mr_sort";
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
            // The same IN list is formatted into all three EXISTS tests, one for each of
            // tb_e_major, tb_e_major2 and tb_f_major. A reference through any one of them yields
            // one row holding 1; with none there is no row, the scalar is null and the result
            // false. Example: "4,6" where only a tb_f_major value is 6 gives true.
            string cmdText = string.Format(@"Select 1 WHERE 
            exists(Select * From TeacherBasic as tb inner join major as mr on tb.tb_e_major = mr.mr_id where mr_id in({0}))
            or
            exists(Select * From TeacherBasic as tb inner join major as mr on tb.tb_e_major2  = mr.mr_id where mr_id in({0}))
            or
            exists(Select * From TeacherBasic as tb inner join major as mr on tb.tb_f_major  = mr.mr_id where mr_id in({0}))", ToIdList(deleteList));
            if(SQLServerHepler.ExecuteScalar(Config.getConnectionString(), CommandType.Text, cmdText)!=null)
                return true;
            return false;
        }

        /// <summary>
        /// For example, "1,'2',zz" becomes "1,2". Only int items are kept, and a list with none
        /// left gives NULL, which matches no id.
        /// </summary>
        private static string ToIdList(string list)
        {
            List<string> ids = new List<string>();
            foreach (string item in (list ?? string.Empty).Split(','))
            {
                int id;
                // Spaces are trimmed before quotes, so " '2' " parses as 2.
                if (int.TryParse(item.Trim().Trim('\''), out id))
                    ids.Add(id.ToString());
            }
            return ids.Count > 0 ? string.Join(",", ids) : "NULL";
        }
        #endregion

        #region 获取专业ID
        /// <summary>
        /// 获取专业ID
        /// </summary>
        /// <param name="mr_name"></param>
        /// <param name="tran"></param>
        /// <returns></returns>
        public object getMajorID(string mr_name, SqlTransaction tran) 
        {
            // Runs on the caller's transaction rather than a new connection, so it sees that
            // transaction's uncommitted rows. The result is returned as an object, the mr_id from
            // the first row the query gives; a name with no row leaves the caller to handle an
            // empty result.
            string cmdText = "Select mr_id From Major where mr_name=@mr_name";
            SqlParameter paraName = new SqlParameter("@mr_name", SqlDbType.VarChar);
            paraName.Value = mr_name;
            return SQLServerHepler.ExecuteScalar(tran,CommandType.Text, cmdText, paraName);
        }
        #endregion
    }
}
