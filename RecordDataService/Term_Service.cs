/*
 * Maintains the Term lookup table in SQL Server: it inserts terms, renames and reorders them,
 * flips their visibility flag, checks names for duplicates, lists terms for selection and pages
 * through them, and reports whether terms are still referenced by TeacherPerformance. Each method
 * builds a parameterised SQL statement and runs it through SQLServerHepler, using the connection
 * string from Config. Paging and single-row reads go through the inherited SQLDataHandler members,
 * and the protected overrides point those members at Term and its integer key tm_id. The IsExist
 * overloads and ExistJoin only return answers, and nothing here blocks an Insert, Update or delete
 * on their result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using DataAccessHelper;

namespace RecordDataService
{
    public class Term_Service : SQLDataHandler
    {
        #region Insert
        /// <summary>
        /// 添加
        /// </summary>
        /// <param name="tm_name"></param>
        /// <param name="tm_sort"></param>
        /// <param name="tm_show"></param>
        /// <returns></returns>
        public bool Insert(object tm_name, object tm_sort, object tm_show)
        {
            // Insert takes tm_show from the caller, but Update never writes it, so after a row is
            // created only ToggleShow changes its visibility.
            string SQL = @" INSERT INTO [Term] ([tm_name], [tm_sort], [tm_show]) VALUES (@tm_name, @tm_sort, @tm_show)";
            SqlParameter parameter1 = new SqlParameter("@tm_name", SqlDbType.VarChar);
            parameter1.Value = tm_name;
            SqlParameter parameter2 = new SqlParameter("@tm_sort", SqlDbType.Int);
            parameter2.Value = tm_sort;
            SqlParameter parameter3 = new SqlParameter("@tm_show", SqlDbType.Bit);
            parameter3.Value = tm_show;
            SqlParameter[] Pars = { parameter1, parameter2, parameter3 };
            // ExecuteNonQuery returns the affected row count; one inserted row gives 1, so the
            // method returns true.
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
        /// <param name="tm_name"></param>
        /// <param name="tm_sort"></param>
        /// <param name="tm_id"></param>
        /// <returns></returns>
        public bool Update(object tm_name, object tm_sort, object tm_id)
        {
            // Only the name and sort order change. A tm_id that matches no row updates nothing,
            // and the method returns false instead of throwing.
            string SQL = @" UPDATE [Term] SET [tm_name] = @tm_name, [tm_sort] = @tm_sort WHERE [tm_id] = @tm_id";
            SqlParameter parameter1 = new SqlParameter("@tm_name", SqlDbType.VarChar);
            parameter1.Value = tm_name;
            SqlParameter parameter2 = new SqlParameter("@tm_sort", SqlDbType.Int);
            parameter2.Value = tm_sort;
            SqlParameter parameter3 = new SqlParameter("@tm_id", SqlDbType.Int);
            parameter3.Value = tm_id;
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
        /// These overrides give the inherited SQLDataHandler members the source, table name, key
        /// column and key type they work on, and all of them name Term and tm_id.
        /// </summary>
        protected override string ConnectionString()
        {
            return Config.getConnectionString();
        }
        protected override string DataFrom()
        {
            return "Term";
        }
        protected override string DataKey()
        {
            return "tm_id";
        }
        protected override string DataTableName()
        {
            return "Term";
        }
        /// <summary>
        /// These are the same two columns that Update writes, so SelectEditItem reads back exactly
        /// what an edit can change.
        /// </summary>
        protected override string EditColumns()
        {
            return " [tm_name], [tm_sort]";
        }
        /// <summary>
        /// Passes editID and EditColumns to the inherited SelectItem, so the returned row carries
        /// tm_name and tm_sort for that key.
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
            // Passes two orderings, ascending and descending on tm_sort then tm_id, and count
            // receives the total that PageInfo reports.
            DataTable dt = PageInfo(pageindex, pagesize, "[tm_id],[tm_name], [tm_sort], [tm_show]", "tm_sort,tm_id", "tm_sort desc,tm_id desc", out count);
            if (dt.Rows.Count > 0)
            {
                // Setting DefaultView.Sort reorders only the view, not dt.Rows. Controls bound to
                // the view therefore list ascending tm_sort, with tm_id breaking ties. An empty
                // page skips this step.
                dt.DefaultView.Sort = "tm_sort,tm_id";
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
            // Wraps the search text for a contains match, so "spring" becomes "%spring%". A null
            // name formats as "%%", which matches every non-null tm_name.
            p.Value = string.Format("%{0}%", name);
            pars[0] = p;
            // The filter refers to @name, so the caller's text reaches the query only as a
            // parameter value, never as SQL.
            DataTable dt = PageInfo(pageindex, pagesize, "[tm_id],[tm_name], [tm_sort], [tm_show]", "tm_sort,tm_id", "tm_sort desc,tm_id desc", "tm_name like @name", pars, out count);
            if (dt.Rows.Count > 0)
            {
                dt.DefaultView.Sort = "tm_sort,tm_id";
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
            // The subquery reads the row's current bit and ~ inverts it, turning 1 into 0 and 0
            // into 1, all in one statement with no separate read from C#.
            string SQL = "Update Term set  tm_show=~(Select tm_show From Term where tm_id=@tm_id) where tm_id=@tm_id";
            SqlParameter parameter1 = new SqlParameter("@tm_id", SqlDbType.Int);
            // The string key is placed in an Int parameter and is converted when the command runs.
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
        /// Counts exact name matches across all rows, so a match on a row hidden by tm_show still
        /// returns true.
        /// </summary>
        public bool IsExist(string tm_name)
        {
            string SQL = "Select Count(*) From Term where tm_name=@tm_name";
            SqlParameter parameter1 = new SqlParameter("@tm_name", SqlDbType.VarChar);
            parameter1.Value = tm_name;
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
            // Leaves out the row being edited, so saving a term under its own current name is not
            // a duplicate. For example, for tm_id 4 named "A", IsExist("A", "4") counts only other
            // rows named "A".
            string SQL = "Select Count(*) From Term where tm_name=@tm_name AND tm_id<>@tm_id";
            SqlParameter parameter1 = new SqlParameter("@tm_name", SqlDbType.VarChar);
            parameter1.Value = name;
            SqlParameter parameter2 = new SqlParameter("@tm_id", SqlDbType.Int);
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
        /// Lists every term, shown or hidden, ordered by tm_sort. EntryFill below narrows the list
        /// to rows with tm_show = 1.
        /// </summary>
        public DataTable Fill()
        {
            string SQL = @"Select [tm_id],[tm_name] From Term Order by tm_sort ";
            return SQLServerHepler.DataTable(Config.getConnectionString(), System.Data.CommandType.Text, SQL);
        }
        #region EntryFill
        /// <summary>
        /// 教师录入用
        /// </summary>
        /// <returns></returns>
        public DataTable EntryFill()
        {
            string SQL = @"Select [tm_id],[tm_name] From Term where tm_show=1 Order by tm_sort ";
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
            List<string> parNames = new List<string>();
            List<SqlParameter> pars = new List<SqlParameter>();
            // deleteList is a comma-separated id list. A null list is treated as empty, and items
            // that do not parse are skipped rather than rejected.
            foreach (string item in (deleteList ?? string.Empty).Split(','))
            {
                int id;
                // Trims spaces and single quotes, so "'3', 5 ,x" yields 3 and 5 and drops x.
                if (int.TryParse(item.Trim().Trim('\''), out id))
                {
                    // Names come from pars.Count, so they stay consecutive (@id0, @id1) even when
                    // items are skipped.
                    string parName = "@id" + pars.Count;
                    SqlParameter p = new SqlParameter(parName, SqlDbType.Int);
                    p.Value = id;
                    parNames.Add(parName);
                    pars.Add(p);
                }
            }
            // When no id is usable, no query runs and the result is "not referenced".
            if (pars.Count == 0)
            {
                return false;
            }
            // Only the generated parameter names are spliced into the IN list, and the ids
            // themselves travel as parameters.
            string SQL = string.Format(@"select 1 where 
            exists(Select * From TeacherPerformance as tp inner join  Term  as tm  on  tp.tp_term = tm.tm_id where tm_id in({0}))", string.Join(",", parNames));

            object o = SQLServerHepler.ExecuteScalar(Config.getConnectionString(), System.Data.CommandType.Text, SQL, pars.ToArray());
            // The select yields a row only when the EXISTS test holds, so a null scalar is read as
            // "no reference" and any returned row as "referenced".
            if (o == null)
            {
                return false;
            }
            return true;
        }
        #endregion
    }
}
