/*
 * Maintains the Title lookup table in SQL Server in the same way the term service handles Term: it
 * adds, renames and reorders titles, toggles their display flag, checks names for duplicates,
 * fills selection lists and pages results. Every query is parameterised and run through
 * SQLServerHepler with Config's connection string, while the SQLDataHandler overrides aim the
 * inherited paging and row reads at Title and its integer key te_id. ExistJoin reports whether
 * TeacherBasic rows still point at given titles through tb_title. getTitleID looks up an id by
 * exact name inside a caller's transaction. The file also declares TeacherStateType, whose three
 * members carry fixed integer values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using DataAccessHelper;

namespace RecordDataService
{
    public class Title_Service : SQLDataHandler
    {
        #region Insert
        /// <summary>
        /// 添加
        /// </summary>
        /// <param name="te_name"></param>
        /// <param name="te_sort"></param>
        /// <param name="te_show"></param>
        /// <returns></returns>
        public bool Insert(object te_name, object te_sort, object te_show)
        {
            // te_show is set only here and in ToggleShow, because Update leaves it untouched.
            string SQL = @" INSERT INTO [Title] ([te_name], [te_sort], [te_show]) VALUES (@te_name, @te_sort, @te_show)";
            SqlParameter parameter1 = new SqlParameter("@te_name", SqlDbType.VarChar);
            parameter1.Value = te_name;
            SqlParameter parameter2 = new SqlParameter("@te_sort", SqlDbType.Int);
            parameter2.Value = te_sort;
            SqlParameter parameter3 = new SqlParameter("@te_show", SqlDbType.Bit);
            parameter3.Value = te_show;
            SqlParameter[] Pars = { parameter1, parameter2, parameter3 };
            // Returns true when at least one row was inserted, as reported by ExecuteNonQuery.
            if (SQLServerHepler.ExecuteNonQuery(Config.getConnectionString(), CommandType.Text, SQL, Pars) > 0)
            {
                return true;
            }
            return false;
        }
        #endregion
        #region Update
        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="te_name"></param>
        /// <param name="te_sort"></param>
        /// <param name="te_id"></param>
        /// <returns></returns>
        public bool Update(object te_name, object te_sort, object te_id)
        {
            // Changes only te_name and te_sort. An unknown te_id affects no rows and yields false.
            string SQL = @" UPDATE [Title] SET [te_name] = @te_name, [te_sort] = @te_sort WHERE [te_id] = @te_id";
            SqlParameter parameter1 = new SqlParameter("@te_name", SqlDbType.VarChar);
            parameter1.Value = te_name;
            SqlParameter parameter2 = new SqlParameter("@te_sort", SqlDbType.Int);
            parameter2.Value = te_sort;
            SqlParameter parameter3 = new SqlParameter("@te_id", SqlDbType.Int);
            parameter3.Value = te_id;
            SqlParameter[] Pars = { parameter1, parameter2, parameter3 };
            if (SQLServerHepler.ExecuteNonQuery(Config.getConnectionString(), CommandType.Text, SQL, Pars) > 0)
            {
                return true;
            }
            return false;
        }
        #endregion
        #region SQLDataHandler 成员
        /// <summary>
        /// These overrides tell the inherited SQLDataHandler members to read from Title, keyed by
        /// te_id as an Int.
        /// </summary>
        protected override string ConnectionString()
        {
            return Config.getConnectionString();
        }
        protected override string DataFrom()
        {
            return "Title";
        }
        protected override string DataKey()
        {
            return "te_id";
        }
        protected override string DataTableName()
        {
            return "Title";
        }
        /// <summary>
        /// These match the columns Update writes, so an edit form filled from SelectEditItem covers
        /// exactly the editable fields.
        /// </summary>
        protected override string EditColumns()
        {
            return " [te_name], [te_sort]";
        }
        /// <summary>
        /// Passes the key and EditColumns to the inherited SelectItem, which reads te_name and
        /// te_sort for that row.
        /// </summary>
        public DataRow SelectEditItem(string editID)
        {
            return SelectItem(editID, EditColumns());
        }
        protected override SqlDbType KeyType()
        {
            return SqlDbType.Int;
        }
        #endregion
        #region 分页
        /// <summary>
        /// 分页
        /// </summary>
        /// <param name="pagesize"></param>
        /// <param name="pageindex"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public DataTable Paging(int pagesize, int pageindex, out int count)
        {
            // Passes ascending and descending orderings on te_sort then te_id, and count is set to
            // the total PageInfo reports.
            DataTable dt = PageInfo(pageindex, pagesize, "[te_id],[te_name], [te_sort], [te_show]", "te_sort,te_id", "te_sort desc,te_id desc", out count);
            if (dt.Rows.Count > 0)
            {
                // Sorting the DefaultView orders bound displays by ascending te_sort, then te_id,
                // while dt.Rows keeps the order it came back in. This is skipped when the page is
                // empty.
                dt.DefaultView.Sort = "te_sort,te_id";
            }
            return dt;
        }
        #endregion
        #region 查询分页
        /// <summary>
        /// 查询分页
        /// </summary>
        /// <param name="name"></param>
        /// <param name="pagesize"></param>
        /// <param name="pageindex"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public DataTable QueryPaging(object name, int pagesize, int pageindex, out int count)
        {
            SqlParameter[] pars = new SqlParameter[1];
            SqlParameter p = new SqlParameter("@name", SqlDbType.VarChar);
            // Builds a substring pattern, so "prof" becomes "%prof%". A null name becomes "%%",
            // matching every non-null te_name.
            p.Value = string.Format("%{0}%", name);
            pars[0] = p;
            // The LIKE clause compares against @name, so the search text stays a parameter value.
            DataTable dt = PageInfo(pageindex, pagesize, "[te_id],[te_name], [te_sort], [te_show]", "te_sort,te_id", "te_sort desc,te_id desc", "te_name like @name", pars, out count);
            if (dt.Rows.Count > 0)
            {
                dt.DefaultView.Sort = "te_sort,te_id";
            }
            return dt;
        }
        #endregion
        #region 是否显示的状态取反
        /// <summary>
        /// 是否显示的状态取反
        /// </summary>
        /// <param name="commendKey"></param>
        /// <returns></returns>
        public bool ToggleShow(string commendKey)
        {
            // The subquery fetches the current te_show bit and ~ flips it (1 to 0, 0 to 1) within
            // the single UPDATE.
            string SQL = "Update Title set  te_show=~(Select te_show From Title where te_id=@te_id) where te_id=@te_id";
            SqlParameter parameter1 = new SqlParameter("@te_id", SqlDbType.Int);
            // commendKey is a string but the parameter is Int, so the value is converted when the
            // command executes.
            parameter1.Value = commendKey;
            SqlParameter[] Pars = { parameter1 };
            if (SQLServerHepler.ExecuteNonQuery(Config.getConnectionString(), System.Data.CommandType.Text, SQL, Pars) > 0)
            {
                return true;
            }
            return false;
        }
        #endregion
        #region 是否存在
        /// <summary>
        /// Counts exact matches on te_name over every row, hidden ones included, and any count
        /// above zero returns true.
        /// </summary>
        public bool IsExist(string te_name)
        {
            string SQL = "Select Count(*) From Title where te_name=@te_name";
            SqlParameter parameter1 = new SqlParameter("@te_name", SqlDbType.VarChar);
            parameter1.Value = te_name;
            if (Convert.ToInt32(SQLServerHepler.ExecuteScalar(Config.getConnectionString(), System.Data.CommandType.Text, SQL, parameter1)) > 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 修改时候是否有重名数据
        /// </summary>
        /// <param name="name"></param>
        /// <param name="EditID"></param>
        /// <returns></returns>
        public bool IsExist(string name, string EditID)
        {
            // Excluding the edited row's own id lets an unchanged name pass. For example, te_id 7
            // named "X" with IsExist("X", "7") finds a clash only if another row is also named
            // "X".
            string SQL = "Select Count(*) From Title where te_name=@te_name AND te_id<>@te_id";
            SqlParameter parameter1 = new SqlParameter("@te_name", SqlDbType.VarChar);
            parameter1.Value = name;
            SqlParameter parameter2 = new SqlParameter("@te_id", SqlDbType.Int);
            parameter2.Value = EditID;
            if (Convert.ToInt32(SQLServerHepler.ExecuteScalar(Config.getConnectionString(), System.Data.CommandType.Text, SQL, parameter1, parameter2)) > 0)
            {
                return true;
            }
            return false;
        }
        #endregion

        #region Fill
        /// <summary>
        /// Returns all titles ordered by te_sort. EntryFill below keeps only rows with te_show = 1.
        /// </summary>
        public DataTable Fill()
        {
            string SQL = @"Select  [te_id],[te_name] From Title  Order by te_sort";
            return SQLServerHepler.DataTable(Config.getConnectionString(), System.Data.CommandType.Text, SQL);
        }
        #region 用于教师记录表录入
        public DataTable EntryFill()
        {
            string SQL = @"Select  [te_id],[te_name] From Title where te_show=1 Order by te_sort";
            return SQLServerHepler.DataTable(Config.getConnectionString(), System.Data.CommandType.Text, SQL);
        }
        #endregion

        #endregion
        #region 是否被引用
        /// <summary>
        /// 是否被引用
        /// </summary>
        /// <returns></returns>
        public bool ExistJoin(string deleteList)
        {
            // Builds one Int parameter per id in deleteList, and the names and parameters lists
            // grow together.
            List<string> parNames = new List<string>();
            List<SqlParameter> pars = new List<SqlParameter>();
            // A null list is treated as empty and split on commas.
            foreach (string item in (deleteList ?? string.Empty).Split(','))
            {
                int id;
                // Surrounding spaces and single quotes are removed before parsing, so "'2',9"
                // gives 2 and 9, and non-numeric items are ignored.
                if (int.TryParse(item.Trim().Trim('\''), out id))
                {
                    // Using pars.Count keeps parameter names consecutive from @id0, whatever items
                    // were skipped.
                    string parName = "@id" + pars.Count;
                    SqlParameter p = new SqlParameter(parName, SqlDbType.Int);
                    p.Value = id;
                    parNames.Add(parName);
                    pars.Add(p);
                }
            }
            // An empty or unparseable list returns false without touching the database.
            if (pars.Count == 0)
            {
                return false;
            }
            // The IN list holds only parameter names, and TeacherBasic rows linked through
            // tb_title decide the answer.
            string deleteListSql = string.Format(@"Select 1 Where 
            exists(Select * From TeacherBasic as tb inner join Title as title on tb.tb_title = title.te_id where te_id in({0}))", string.Join(",", parNames));

            object o = SQLServerHepler.ExecuteScalar(Config.getConnectionString(), CommandType.Text, deleteListSql, pars.ToArray());
            // The query returns a row only when the EXISTS condition holds, so a null scalar means
            // no TeacherBasic row uses these titles.
            if (o == null)
            {
                return false;
            }

            return true;
        }
        #endregion

        #region 获取对应名称的ID值
        /// <summary>
        /// 获取对应名称的ID值,换表时有用
        /// </summary>
        /// <param name="title"></param>
        /// <returns>ID值</returns>
        public object getTitleID(string title, SqlTransaction tran)
        {
            // Matches the name exactly. If several rows share it, the scalar is the first row's
            // te_id, and no ORDER BY fixes which row that is.
            string SQL = "Select te_id From Title where te_name=@te_name";
            SqlParameter parameter1 = new SqlParameter("@te_name", SqlDbType.VarChar);
            parameter1.Value = title;
            // Runs on the caller's transaction, so the lookup sees rows that transaction has
            // written but not yet committed, and commit or rollback stays with the caller.
            return SQLServerHepler.ExecuteScalar(tran, System.Data.CommandType.Text, SQL, parameter1);
        }
        #endregion

    }
    #region 教师状态
    /// <summary>
    /// The explicit values fix the integer each state converts to and from.
    /// </summary>
    public enum TeacherStateType
    {
        OnTheJob = 0,
        LeaveOffice = 1,
        Retirement = 2
    }
    #endregion
}
