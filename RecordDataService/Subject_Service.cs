/*
 * Reads and writes the Subject lookup table: it inserts, renames and reorders rows, flips their
 * show flag, checks for name clashes and checks whether any TeacherPerformance row still points at
 * given ids. Paging and single-row reads come from SQLDataHandler, which this class feeds through
 * its overrides: the table name, the int key st_id and the edit columns. Each query fetches its
 * connection string from Config and sends values as typed parameters, so no state is kept between
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Data.SqlClient;
using DataAccessHelper;

namespace RecordDataService
{
    public class Subject_Service :SQLDataHandler
    {
        /// <summary>
        /// Returns true when the insert reports at least one affected row; st_show goes in as a
        /// bit, so the value must convert to one.
        /// </summary>
        public bool Insert(object st_name, object st_sort, object st_show)
        {
            string sql = @" INSERT INTO [Subject] ([st_name], [st_sort], [st_show]) VALUES (@st_name, @st_sort, @st_show)";
            SqlParameter p_st_name = new SqlParameter("@st_name", SqlDbType.VarChar) { Value = st_name };
            SqlParameter p_st_sort = new SqlParameter("@st_sort", SqlDbType.Int) { Value = st_sort };
            SqlParameter p_st_show = new SqlParameter("@st_show", SqlDbType.Bit) { Value = st_show };
            if (SQLServerHepler.ExecuteNonQuery(Config.getConnectionString(), CommandType.Text, sql, p_st_name, p_st_sort, p_st_show) > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Changes only name and sort order; the show flag is left to ToggleShow. False means no
        /// row had this st_id.
        /// </summary>
        public bool Update(object st_name, object st_sort,object st_id)
        {
            string sql = @" UPDATE [Subject] SET [st_name] = @st_name, [st_sort] = @st_sort WHERE [st_id] = @st_id";
            SqlParameter p_st_name = new SqlParameter("@st_name", SqlDbType.VarChar) { Value = st_name };
            SqlParameter p_st_sort = new SqlParameter("@st_sort", SqlDbType.Int) { Value = st_sort };
            SqlParameter p_st_id = new SqlParameter("@st_id", SqlDbType.Int) { Value = st_id };

            if (SQLServerHepler.ExecuteNonQuery(Config.getConnectionString(), CommandType.Text, sql, p_st_name, p_st_sort,p_st_id ) > 0)
            {
                return true;
            }
            return false;
        }
        #region 抽象方法实现
        protected override string ConnectionString()
        {
            return Config.getConnectionString();
        }

        protected override string DataFrom()
        {
            return "Subject";
        }

        protected override string DataKey()
        {
            return "st_id";
        }

        protected override string DataTableName()
        {
            return "Subject";
        }

        /// <summary>
        /// Column list that SelectEditItem hands to SelectItem, so the edit form gets name and sort
        /// but not the show flag.
        /// </summary>
        protected override string EditColumns()
        {
            return " [st_name], [st_sort]";
        }

        public DataRow SelectEditItem(string editID)
        {
            return SelectItem(editID, this.EditColumns());
        }
        protected override SqlDbType KeyType()
        {
            return SqlDbType.Int;
        }
        #endregion


        public DataTable Paging(int pagesize, int pageindex, out int count)
        {
            DataTable table = PageInfo(pageindex, pagesize, "[st_id],[st_name], [st_sort], [st_show]", "st_sort,st_id", "st_sort desc,st_id desc"
                , out count);
            // The view is sorted ascending by sort order, then id, for display; the Rows
            // collection keeps the order PageInfo returned, and an empty table is left as it is.
            if (table.Rows.Count > 0)
            {
                table.DefaultView.Sort = "st_sort,st_id";
            }
            return table;
        }

        public DataTable QueryPaging(object name, int pagesize, int pageindex, out int count)
        {
            // The name is wrapped for a contains match, so "math" becomes "%math%"; a null name
            // formats to "%%", which matches every row with a non-null st_name.
            SqlParameter p_name = new SqlParameter("@name", SqlDbType.VarChar) { Value = string.Format("%{0}%", name) };
            DataTable table = PageInfo(pageindex, pagesize, "[st_id],[st_name], [st_sort], [st_show]", "st_sort,st_id", "st_sort desc,st_id desc"
                , "st_name like @name", new SqlParameter[] { p_name }, out count);
            if (table.Rows.Count > 0)
            {
                table.DefaultView.Sort = "st_sort,st_id";
            }
            return table;
        }

        public bool ToggleShow(string commendKey)
        {
            // On a bit column, ~ inverts the value, so 1 becomes 0 and 0 becomes 1 in a single
            // statement; the subquery reads the same row's current value.
            string sql = "Update Subject set  st_show=~(Select st_show From Subject where st_id=@st_id) where st_id=@st_id";
            SqlParameter p_id = new SqlParameter("@st_id", SqlDbType.Int) { Value = commendKey };
            if (SQLServerHepler.ExecuteNonQuery(Config.getConnectionString(), CommandType.Text, sql, p_id) > 0)
            {
                return true;
            }
            return false;
        }



        /// <summary>
        /// Any row with exactly this name counts as a clash.
        /// </summary>
        public bool IsExist(string st_name)
        {
            string sql = "Select Count(*) From Subject where st_name=@st_name";
            SqlParameter p_name = new SqlParameter("@st_name", SqlDbType.VarChar) { Value = st_name };
            if (Convert.ToInt32(DataAccessHelper.SQLServerHepler.ExecuteScalar(Config.getConnectionString(), CommandType.Text, sql, p_name)) > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The row with the edited id is excluded, so saving a subject under its own unchanged name
        /// is not a clash.
        /// </summary>
        public bool IsExist(string name, string EditID)
        {
            string sql = "Select Count(*) From Subject where st_name=@st_name AND st_id<>@st_id";
            SqlParameter p_name = new SqlParameter("@st_name", SqlDbType.VarChar) { Value = name };
            SqlParameter p_id = new SqlParameter("@st_id", SqlDbType.Int) { Value = EditID };
            if (Convert.ToInt32(DataAccessHelper.SQLServerHepler.ExecuteScalar(Config.getConnectionString(), CommandType.Text, sql, p_name, p_id)) > 0)
            {
                return true;
            }
            return false;
        }



        public DataTable Fill()
        {
            string sql = "Select st_id,st_name  From Subject  Order by st_sort  ";
            return SQLServerHepler.DataTable(Config.getConnectionString(), CommandType.Text, sql);
        }

        /// <summary>
        /// Same as Fill, but returns only subjects whose show flag is 1, ordered by st_sort.
        /// </summary>
        public DataTable EntryFill()
        {
            string sql = "Select st_id,st_name  From Subject where st_show=1 Order by st_sort  ";
            return SQLServerHepler.DataTable(Config.getConnectionString(), CommandType.Text, sql);
        }

        /// <summary>
        /// Returns true when at least one listed subject id is referenced by a TeacherPerformance
        /// row.
        /// </summary>
        public bool ExistJoin(string deleteList)
        {
            List<SqlParameter> parameters = new List<SqlParameter>();
            // For "3,5" this yields "@st_id0,@st_id1" with two Int parameters; an empty or null
            // list yields NULL, so nothing matches and the method returns false.
            string inList = SqlInList.Build(deleteList, "@st_id", SqlDbType.Int, parameters);
            string sql = string.Format(@"select 1 where 
            exists(Select * From TeacherPerformance as tp inner join Subject as st on tp.tp_stid = st.st_id where st_id in({0}) )", inList);
            // The query returns one row holding 1 when a match exists and no row otherwise, so a
            // null scalar means no match.
            if (DataAccessHelper.SQLServerHepler.ExecuteScalar(Config.getConnectionString(), CommandType.Text, sql, parameters.ToArray()) == null)
            {
                return false;
            }
            return true;
        }

    }
}
