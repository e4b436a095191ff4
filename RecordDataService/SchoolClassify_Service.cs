/*
 * Reads and writes School_Classify rows in SQL Server, each with a name, sort number and show
 * flag. Inserts, updates, show toggling, duplicate-name checks and delete checks each run their
 * own parameterised statement through SQLServerHepler, using the connection string from Config.
 * Paged listing and single-row lookup go through the SQLDataHandler base class. The protected
 * overrides give that base class the table, key column, key type and edit columns it needs.
 */
using DataAccessHelper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace RecordDataService
{
    /// <summary>
    /// 类SchoolClassifyService
    /// </summary>
    public class SchoolClassify_Service : SQLDataHandler
    {
        #region Insert
        /// <summary>
        /// Returns true when the insert affects at least one row; sc_id is not supplied here, so
        /// the table produces it.
        /// </summary>
        public bool Insert(object sc_name, object sc_sort, object sc_show)
        {
            string TSql = " INSERT INTO [School_Classify] ([sc_name], [sc_sort], [sc_show]) VALUES (@sc_name, @sc_sort, @sc_show)";
            
			SqlParameter paras_sc_name = new SqlParameter("@sc_name", SqlDbType.VarChar);			paras_sc_name.Value = sc_name;

			SqlParameter paras_sc_sort = new SqlParameter("@sc_sort", SqlDbType.Int);			paras_sc_sort.Value = sc_sort;

			SqlParameter paras_sc_show = new SqlParameter("@sc_show", SqlDbType.Bit);			paras_sc_show.Value = sc_show;

            if (SQLServerHepler.ExecuteNonQuery(Config.getConnectionString(), CommandType.Text, TSql, paras_sc_name, paras_sc_sort, paras_sc_show) > 0)
            {
                return true;
            }
            else { return false; }
        }
        #endregion

        #region Update
        /// <summary>
        /// Changes only name and sort order; the show flag is left alone and is changed only by
        /// ToggleShow. Returns false when no row has the given sc_id.
        /// </summary>
        public bool Update(object sc_name, object sc_sort, object sc_id)
        {
            string TSql = " UPDATE [School_Classify] SET [sc_name] = @sc_name, [sc_sort] = @sc_sort WHERE [sc_id] = @sc_id";
            
			SqlParameter paras_sc_name = new SqlParameter("@sc_name", SqlDbType.VarChar);			paras_sc_name.Value = sc_name;

			SqlParameter paras_sc_sort = new SqlParameter("@sc_sort", SqlDbType.Int);			paras_sc_sort.Value = sc_sort;

			SqlParameter paras_sc_id = new SqlParameter("@sc_id", SqlDbType.Int);			paras_sc_id.Value = sc_id;

            if (SQLServerHepler.ExecuteNonQuery(Config.getConnectionString(), CommandType.Text, TSql, paras_sc_name, paras_sc_sort, paras_sc_id) > 0)
            {
                return true;
            }
            else { return false; }
        }
        #endregion

        #region DataBase-Config

        /// <summary>
        /// These overrides give the inherited helpers (SelectItem, PageInfo) their table, key and
        /// column list; both DataFrom and DataTableName name the same table because this class
        /// reads with no join.
        /// </summary>
        protected override string ConnectionString()
        {
            return Config.getConnectionString();
            
        }

        protected override string DataFrom()
        {
            return "School_Classify";
        }

        protected override string DataKey()
        {
            return "sc_id";
        }

        protected override string DataTableName()
        {
            return "School_Classify";
        }

        /// <summary>
        /// SelectEditItem uses this list, so the edit row carries only name and sort order, not
        /// sc_id or sc_show.
        /// </summary>
        protected override string EditColumns()
        {
            return " [sc_name], [sc_sort]";
        }
        #endregion

        public DataRow SelectEditItem(string editID)
        {
            return SelectItem(editID, EditColumns());
        }

        /// <summary>
        /// Must match the type of sc_id so the base class binds the key parameter as an int.
        /// </summary>
        protected override System.Data.SqlDbType KeyType()
        {
            return SqlDbType.Int;
        }

        /// <summary>
        /// Passes two ordering strings to PageInfo, ascending then descending on sc_sort with sc_id
        /// as tie-breaker. Setting DefaultView.Sort orders only the view, not the table rows, so
        /// callers must bind to the view to see ascending sort order. An empty page skips the sort.
        /// </summary>
        public DataTable Paging(int pagesize, int pageindex, out int count)
        {
            DataTable dt = PageInfo(pageindex, pagesize, "[sc_id],[sc_name], [sc_sort], [sc_show]", "sc_sort,sc_id", "sc_sort desc,sc_id desc", out count);
            if (dt.Rows.Count > 0)
            {
                dt.DefaultView.Sort = "sc_sort,sc_id"; 
            }
            return dt;

        }

        /// <summary>
        /// The name is wrapped in % signs, so "art" matches any sc_name containing "art". A null
        /// name formats to "%%" and matches every non-null name.
        /// </summary>
        public DataTable QueryPaging(object name, int pagesize, int pageindex, out int count)
        {
            SqlParameter[] paras = new SqlParameter[1];
            SqlParameter paras_sc_name = new SqlParameter("@name", SqlDbType.VarChar); paras_sc_name.Value = string.Format("%{0}%",name);
            paras[0] = paras_sc_name;
            DataTable dt = PageInfo(pageindex, pagesize, "[sc_id],[sc_name], [sc_sort], [sc_show]", "sc_sort,sc_id", "sc_sort desc,sc_id desc", "sc_name like @name", paras, out count);
            if (dt.Rows.Count > 0)
            {
                dt.DefaultView.Sort = "sc_sort,sc_id";
            }
            return dt;
        }

        /// <summary>
        /// The bitwise NOT on the bit column flips 1 to 0 and 0 to 1; a NULL sc_show stays NULL.
        /// Returns false when no row has that id.
        /// </summary>
        public bool ToggleShow(string commendKey)
        {
            string tsql = "Update School_Classify set  sc_show=~(Select sc_show From School_Classify where sc_id=@sc_id) where sc_id=@sc_id";
            SqlParameter paras = new SqlParameter("@sc_id", SqlDbType.Int); paras.Value = commendKey;
            if (SQLServerHepler.ExecuteNonQuery(Config.getConnectionString(), CommandType.Text, tsql, paras) > 0)
            {
                return true;
            }
            else { return false; }
        }

        /// <summary>
        /// True when any row already uses the exact name; use it before Insert.
        /// </summary>
        public bool IsExist(string sc_name)
        {
            string tsql = "Select Count(*) From School_Classify where sc_name=@sc_name";
            SqlParameter paras = new SqlParameter("@sc_name", SqlDbType.VarChar); paras.Value = sc_name;
            if (Convert.ToInt32(SQLServerHepler.ExecuteScalar(Config.getConnectionString(), CommandType.Text, tsql, paras)) > 0)
            {
                return true;
            }
            else { return false; }
        }

        /// <summary>
        /// Leaves out the row being edited, so saving a category under its current name is not
        /// counted as a duplicate.
        /// </summary>
        public bool IsExist(string name,string EditID)
        {
            string tsql = "Select Count(*) From School_Classify where sc_name=@sc_name AND sc_id<>@sc_id";
            SqlParameter paras = new SqlParameter("@sc_name", SqlDbType.VarChar); paras.Value = name;
            SqlParameter paras1 = new SqlParameter("@sc_id", SqlDbType.Int); paras1.Value = EditID;
            if (Convert.ToInt32(SQLServerHepler.ExecuteScalar(Config.getConnectionString(), CommandType.Text, tsql, paras,paras1)) > 0)
            {
                return true;
            }
            else { return false; }
        }

        /// <summary>
        /// Every category, hidden ones included, ordered by sc_sort; EntryFill below returns only
        /// those with sc_show=1.
        /// </summary>
        public DataTable Fill()
        {
            string tsql = "Select sc_id,sc_name From School_Classify Order by sc_sort  ";
            return SQLServerHepler.DataTable(Config.getConnectionString(), CommandType.Text, tsql);
        }

        public DataTable EntryFill()
        {
            string tsql = "Select sc_id,sc_name From School_Classify where sc_show=1 Order by sc_sort  ";
            return SQLServerHepler.DataTable(Config.getConnectionString(), CommandType.Text, tsql);
        }

        /// <summary>
        /// True when any of the given ids is still referenced by a TeacherPerformance or School
        /// row, meaning the category is still in use.
        /// </summary>
        public bool ExistJoin(string deleteList)
        {
            List<string> ids = new List<string>();
            // Each piece is trimmed of spaces and single quotes and kept only if it parses as an
            // int, so "'3', 7,x" becomes 3 and 7. Only the digits of parsed ints reach the SQL
            // text below.
            foreach (string part in (deleteList ?? string.Empty).Split(','))
            {
                int id;
                if (int.TryParse(part.Trim().Trim('\''), out id))
                {
                    ids.Add(id.ToString());
                }
            }
            // With nothing to check the method reports no reference and sends no query.
            if (ids.Count == 0)
            {
                return false;
            }

            string tsql = string.Format(@"select 1 where 
            exists(Select * From TeacherPerformance as tp inner join  School_Classify  as sc  on  tp.tp_scid = sc.sc_id where sc_id in({0}))
            or 
            exists(Select * From School as sl inner join School_Classify as sc on sl.sl_scid = sc.sc_id where sc_id in ({0}) )", string.Join(",", ids));

            // The select yields a row only when one of the EXISTS tests holds; a null scalar is
            // read as no reference.
            if (SQLServerHepler.ExecuteScalar(Config.getConnectionString(), CommandType.Text, tsql) == null)
            {
                return false;
            }
            else { return true; }
        }

    }
}
