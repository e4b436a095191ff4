/*
 * Reads and writes rows of the Exam_Type table, each holding a name, a sort number and a show
 * flag, through SQLServerHepler calls that take their connection string from Config. Insert,
 * Update and ToggleShow return true when the helper reports at least one affected row, and the two
 * IsExist overloads count rows with a given name. Paging, QueryPaging and SelectEditItem go
 * through inherited SQLDataHandler methods, which the overrides point at Exam_Type and its et_id
 * key. ExistJoin asks whether listed ids are still used by TeacherPerformance, after ToIdList has
 * reduced the raw list to integers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using DataAccessHelper;

namespace RecordDataService
{
    public class ExamType_Service : SQLDataHandler
    {

        #region 插入
        /// <summary>
        /// Adds a row with its show flag; within this class et_show is written only here and by
        /// ToggleShow, since Update leaves it alone.
        /// </summary>
        public bool Insert(Object et_name, Object et_sort, Object et_show)
        {
            string cmdText = " INSERT INTO [Exam_Type] ([et_name], [et_sort], [et_show]) VALUES (@et_name, @et_sort, @et_show)";
            SqlParameter paraName = new SqlParameter("@et_name", SqlDbType.VarChar);
            paraName.Value = et_name;
            SqlParameter paraSort = new SqlParameter("@et_sort", SqlDbType.Int);
            paraSort.Value = et_sort;
            SqlParameter paraShow = new SqlParameter("@et_show", SqlDbType.Bit);
            paraShow.Value = et_show;
            Boolean result = SQLServerHepler.ExecuteNonQuery(Config.getConnectionString(), CommandType.Text, cmdText, paraName, paraSort, paraShow) > 0;
            if (result)
                return true;
            return false;
        }
        #endregion

        #region 修改
        /// <summary>
        /// Changes name and sort number of the row with this et_id; an id with no row affects
        /// nothing, so the result is false rather than an error.
        /// </summary>
        public bool Update(Object et_name, Object et_sort, Object et_id)
        {
            string cmdText = " UPDATE [Exam_Type] SET [et_name] = @et_name, [et_sort] = @et_sort WHERE [et_id] = @et_id";
            SqlParameter paraName = new SqlParameter("@et_name", SqlDbType.VarChar);
            paraName.Value = et_name;
            SqlParameter paraSort = new SqlParameter("@et_sort", SqlDbType.Int);
            paraSort.Value = et_sort;
            SqlParameter paraId = new SqlParameter("@et_id", SqlDbType.Int);
            paraId.Value = et_id;

            Boolean result = SQLServerHepler.ExecuteNonQuery(Config.getConnectionString(), CommandType.Text, cmdText, paraName, paraSort, paraId) > 0;
            if (result)
                return true;
            return false;
        }

        #endregion


        #region 父类抽象方法
        /// <summary>
        /// These overrides give the SQLDataHandler base the connection string, the Exam_Type table,
        /// the et_id key and the columns read for an edit.
        /// </summary>
        protected override string ConnectionString()
        {
            return Config.getConnectionString();
        }

        protected override string DataFrom()
        {
            return "Exam_Type";
        }

        protected override string DataKey()
        {
            return "et_id";
        }

        protected override string DataTableName()
        {
            return "Exam_Type";
        }

        protected override string EditColumns()
        {
            return " [et_name], [et_sort]";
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
            // PageInfo takes the page index before the page size, the reverse of this method's
            // parameter order; an ascending and a descending order on et_sort, et_id are both
            // passed on.
            DataTable table = base.PageInfo(pageindex, pagesize, "[et_id],[et_name], [et_sort], [et_show]", "et_sort,et_id",
                "et_sort desc,et_id desc", out count);
            // Set only when rows came back: DefaultView sorts ascending by et_sort with ties
            // broken by et_id, while table.Rows keeps the returned order. Example: sorts 3, 1, 1
            // with ids 9, 4, 2 read through the view as ids 2, 4, 9.
            if (table.Rows.Count > 0)
                table.DefaultView.Sort = "et_sort,et_id";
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
            // The % on both sides makes LIKE match the text anywhere in et_name, so "term" becomes
            // "%term%" and matches "Midterm". A null name formats as empty, giving "%%", which
            // matches every non-null name; a % or _ typed in the name still acts as a wildcard.
            para_name.Value = string.Format("%{0}%", name);
            parameters[0] = para_name;

            DataTable table = base.PageInfo(pageindex, pagesize, "[et_id],[et_name], [et_sort], [et_show]", "et_sort,et_id", "et_sort desc,et_id desc", "et_name like @name", parameters, out count);
            if (table.Rows.Count > 0)
                table.DefaultView.Sort = "et_sort,et_id";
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
            // The bitwise NOT on a bit value turns 1 into 0 and 0 into 1 in one statement, reading
            // the current value by the same id; a NULL et_show stays NULL. The key is bound as
            // Int, so it must hold an integer.
            string cmdText = "Update Exam_Type set  et_show=~(Select et_show From Exam_Type where et_id=@et_id) where et_id=@et_id";
            SqlParameter paraID = new SqlParameter("@et_id", SqlDbType.Int);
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
        /// <param name="et_name"></param>
        /// <returns></returns>
        public bool IsExist(string et_name)
        {
            string cmdText = "Select Count(*) From Exam_Type where et_name=@et_name";
            SqlParameter paraName = new SqlParameter("@et_name", SqlDbType.VarChar);
            paraName.Value = et_name;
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
            // Leaves out the row being edited, so keeping its own name is no clash. Example: with
            // id 1 named "Final", IsExist("Final", "1") counts 0 and returns false, while
            // IsExist("Final", "2") counts 1 and returns true.
            string cmdText = "Select Count(*) From Exam_Type where et_name=@et_name AND et_id<>@et_id";
            SqlParameter paraName = new SqlParameter("@et_name", SqlDbType.VarChar);
            paraName.Value = name;
            SqlParameter para_ID = new SqlParameter("@et_id", SqlDbType.Int);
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
            // Every row, shown or hidden, as id and name in et_sort order; EntryFill is the same
            // query limited to et_show = 1.
            string cmdText = "Select et_id,et_name From Exam_Type Order by et_sort";
            return SQLServerHepler.DataTable(Config.getConnectionString(), CommandType.Text, cmdText);
        }
        #endregion

        #region 填充数据
        /// <summary>
        /// 录入页面的填充数据
        /// </summary>
        /// <returns></returns>
        public DataTable EntryFill()
        {
            string cmdText = "Select et_id,et_name From Exam_Type where et_show=1 Order by et_sort";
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
            // SELECT 1 WHERE EXISTS yields one row when any TeacherPerformance row points at a
            // listed id through tp_etid and no row otherwise, which makes the scalar null and the
            // result false. Example: "3,5" with a reference to 5 gives true; a list reduced to
            // NULL matches nothing.
            string cmdText = string.Format(@"SELECT 1 WHERE 
exists(Select * From TeacherPerformance as tp inner join Exam_Type as et on tp.tp_etid = et.et_id where et_id in({0}) )", ToIdList(deleteList));
            if (SQLServerHepler.ExecuteScalar(Config.getConnectionString(), CommandType.Text, cmdText) != null)
                return true;
            return false;
        }

        /// <summary>
        /// Splits a comma-separated list, trims spaces and single quotes from each item, and keeps
        /// only the items that parse as int. For example, "'3', 5,x" becomes "3,5". A list with
        /// none left gives NULL, which matches no id.
        /// </summary>
        private static string ToIdList(string list)
        {
            List<string> ids = new List<string>();
            foreach (string item in (list ?? string.Empty).Split(','))
            {
                int id;
                if (int.TryParse(item.Trim().Trim('\''), out id))
                    ids.Add(id.ToString());
            }
            return ids.Count > 0 ? string.Join(",", ids) : "NULL";
        }
        #endregion
    }
}
