/*
 * Reads and writes rows of the TeacherPerformance table, keyed by the string tp_id, and builds
 * reports over it. Insert and Update bind each column as a typed SqlParameter and return true when
 * at least one row is affected. Overrides of the SQLDataHandler hooks supply the connection
 * string, the joined FROM clause, the key, the table name and the editable columns, and paging and
 * single-row reads go through the inherited PageInfo and SelectItem. QueryPaging and QueryData
 * share buildWhere, which fills a StringBuilder and a fixed 17-slot parameter array. setRecycle
 * moves rows to TeacherPerformanceRecycleBin in one transaction, and the getStatistics methods
 * average tp_pass and tp_er by school with period, subject or grade.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using System.Data;
using DataAccessHelper;

namespace RecordDataService
{
    /// <summary>
    /// 该类型封装了对TeacherPerformance表的常规数据库访问，如查询、编辑、删除等。
    /// </summary>
    public class TeacherPerformance_Service : SQLDataHandler
    {
        #region Insert 方法
        /// <summary>
        /// Insert方法用于向数据库插入一条新的记录
        /// </summary>
        /// <param name='tp_id'>tp_id字段,数据库类型 VarChar，非空</param>
        /// <param name='tp_tbid'>tp_tbid字段，教师(编号) id ，数据库类型 VarChar，非空</param>
        /// <param name='tp_syid'>tp_syid字段，年度(编号) id ，数据库类型 Int，非空</param>
        /// <param name='tp_term'>tp_term字段，学期(编号) id ，数据库类型 Int，非空</param>
        /// <param name='tp_slid'>tp_slid字段，学校(编号) id ，数据库类型 Int，非空</param>
        /// <param name='tp_scid'>tp_scid字段，学校分类(编号) id ，数据库类型 Int，非空</param>
        /// <param name='tp_geid'>tp_geid字段，年级(编号) id ，数据库类型 Int，非空</param>
        /// <param name='tp_class'>tp_class字段，班级 ，数据库类型 VarChar，非空</param>
        /// <param name='tp_studNumber'>tp_studNumber字段，学生数 ，数据库类型 Int，非空</param>
        /// <param name='tp_stid'>tp_stid字段，任教学科(编号) id ，数据库类型 Int，非空</param>
        /// <param name='tp_avg'>tp_avg字段，平均分 ，数据库类型 Float，非空</param>
        /// <param name='tp_pass'>tp_pass字段，及格率 ，数据库类型 Float，非空</param>
        /// <param name='tp_er'>tp_er字段，优生率 ，数据库类型 Float，非空</param>
        /// <param name='tp_etid'>tp_etid字段，考试类别(编号) id ，数据库类型 Int，非空</param>
        /// <param name='tp_idate'>tp_idate字段，提交日期 ，数据库类型 DateTime，非空</param>
        /// <param name='tp_user'>tp_user字段，提交用户 ，数据库类型 VarChar，非空</param>
        /// <param name='tran'>数据库事务</param>
        /// <returns>bool</returns>
        public bool Insert(object tp_id, object tp_tbid, object tp_syid, object tp_term, object tp_slid, object tp_scid, object tp_geid, object tp_class, object tp_studNumber, object tp_stid, object tp_avg, object tp_pass, object tp_er, object tp_etid, object tp_idate, object tp_user, SqlTransaction tran)
        {
            #region Insert SQL 语句
            // The column list and the VALUES list name all sixteen columns in the same order, so a
            // column added to one must be added at the same position in the other. Each parameter
            // is matched to its placeholder by name, so the order of the array below does not
            // matter to SQL Server.
            string insertSql = @" INSERT INTO [TeacherPerformance] ([tp_id], [tp_tbid], [tp_syid], [tp_term], [tp_slid], [tp_scid" +
            @"], [tp_geid], [tp_class], [tp_studNumber], [tp_stid], [tp_avg], [tp_pass], [tp_er], [tp_etid], [tp_idate], [tp_user]) VALUES (@tp_id, @tp_tbid, @tp_" +
            @"syid, @tp_term, @tp_slid, @tp_scid, @tp_geid, @tp_class, @tp_studNumber, @tp_stid, @tp_avg, @tp_pass, @tp_er, @tp_etid, @tp_idate, @tp_user)";
            #endregion

            #region SqlParameter 参数构建
            // Each value arrives as object and is assigned unchanged, so a caller may pass
            // DBNull.Value or an already typed value. Conversion to the declared SqlDbType happens
            // when the command runs, and a value that cannot convert fails at that point rather
            // than here.
            SqlParameter para_tp_id = new SqlParameter("@tp_id", SqlDbType.VarChar);
            para_tp_id.Value = tp_id;

            SqlParameter para_tp_tbid = new SqlParameter("@tp_tbid", SqlDbType.VarChar);
            para_tp_tbid.Value = tp_tbid;

            SqlParameter para_tp_syid = new SqlParameter("@tp_syid", SqlDbType.Int);
            para_tp_syid.Value = tp_syid;

            SqlParameter para_tp_term = new SqlParameter("@tp_term", SqlDbType.Int);
            para_tp_term.Value = tp_term;

            SqlParameter para_tp_slid = new SqlParameter("@tp_slid", SqlDbType.Int);
            para_tp_slid.Value = tp_slid;

            SqlParameter para_tp_scid = new SqlParameter("@tp_scid", SqlDbType.Int);
            para_tp_scid.Value = tp_scid;

            SqlParameter para_tp_geid = new SqlParameter("@tp_geid", SqlDbType.Int);
            para_tp_geid.Value = tp_geid;

            SqlParameter para_tp_class = new SqlParameter("@tp_class", SqlDbType.VarChar);
            para_tp_class.Value = tp_class;

            SqlParameter para_tp_studNumber = new SqlParameter("@tp_studNumber", SqlDbType.Int);
            para_tp_studNumber.Value = tp_studNumber;

            SqlParameter para_tp_stid = new SqlParameter("@tp_stid", SqlDbType.Int);
            para_tp_stid.Value = tp_stid;

            SqlParameter para_tp_avg = new SqlParameter("@tp_avg", SqlDbType.Float);
            para_tp_avg.Value = tp_avg;

            SqlParameter para_tp_pass = new SqlParameter("@tp_pass", SqlDbType.Float);
            para_tp_pass.Value = tp_pass;

            SqlParameter para_tp_er = new SqlParameter("@tp_er", SqlDbType.Float);
            para_tp_er.Value = tp_er;

            SqlParameter para_tp_etid = new SqlParameter("@tp_etid", SqlDbType.Int);
            para_tp_etid.Value = tp_etid;

            SqlParameter para_tp_idate = new SqlParameter("@tp_idate", SqlDbType.DateTime);
            para_tp_idate.Value = tp_idate;

            SqlParameter para_tp_user = new SqlParameter("@tp_user", SqlDbType.VarChar);
            para_tp_user.Value = tp_user;

            SqlParameter[] insertParameters = { para_tp_id, para_tp_tbid, para_tp_syid, para_tp_term, para_tp_slid, para_tp_scid, para_tp_geid, para_tp_class, para_tp_studNumber, para_tp_stid, para_tp_avg, para_tp_pass, para_tp_er, para_tp_etid, para_tp_idate, para_tp_user };
            #endregion

            // Runs on the caller's transaction, so the connection, the commit and any rollback
            // belong to the caller, and this insert can be grouped with other writes. The returned
            // count decides the result: 1 gives true and 0 gives false.
            int influence = SQLServerHepler.ExecuteNonQuery(tran, CommandType.Text, insertSql, insertParameters);
            if (influence > 0)
                return true;
            else
                return false;
        }
        /// <summary>
        /// Insert方法用于向数据库插入一条新的记录
        /// </summary>
        /// <param name='tp_id'>tp_id字段,数据库类型 VarChar，非空</param>
        /// <param name='tp_tbid'>tp_tbid字段，教师(编号) id ，数据库类型 VarChar，非空</param>
        /// <param name='tp_syid'>tp_syid字段，年度(编号) id ，数据库类型 Int，非空</param>
        /// <param name='tp_term'>tp_term字段，学期(编号) id ，数据库类型 Int，非空</param>
        /// <param name='tp_slid'>tp_slid字段，学校(编号) id ，数据库类型 Int，非空</param>
        /// <param name='tp_scid'>tp_scid字段，学校分类(编号) id ，数据库类型 Int，非空</param>
        /// <param name='tp_geid'>tp_geid字段，年级(编号) id ，数据库类型 Int，非空</param>
        /// <param name='tp_class'>tp_class字段，班级 ，数据库类型 VarChar，非空</param>
        /// <param name='tp_studNumber'>tp_studNumber字段，学生数 ，数据库类型 Int，非空</param>
        /// <param name='tp_stid'>tp_stid字段，任教学科(编号) id ，数据库类型 Int，非空</param>
        /// <param name='tp_avg'>tp_avg字段，平均分 ，数据库类型 Float，非空</param>
        /// <param name='tp_pass'>tp_pass字段，及格率 ，数据库类型 Float，非空</param>
        /// <param name='tp_er'>tp_er字段，优生率 ，数据库类型 Float，非空</param>
        /// <param name='tp_etid'>tp_etid字段，考试类别(编号) id ，数据库类型 Int，非空</param>
        /// <param name='tp_idate'>tp_idate字段，提交日期 ，数据库类型 DateTime，非空</param>
        /// <param name='tp_user'>tp_user字段，提交用户 ，数据库类型 VarChar，非空</param>
        /// <returns>bool</returns>
        public bool Insert(object tp_id, object tp_tbid, object tp_syid, object tp_term, object tp_slid, object tp_scid, object tp_geid, object tp_class, object tp_studNumber, object tp_stid, object tp_avg, object tp_pass, object tp_er, object tp_etid, object tp_idate, object tp_user)
        {
            #region Insert SQL 语句
            // Same statement and bindings as the transactional overload; the two differ only at
            // the execute call.
            string insertSql = @" INSERT INTO [TeacherPerformance] ([tp_id], [tp_tbid], [tp_syid], [tp_term], [tp_slid], [tp_scid" +
            @"], [tp_geid], [tp_class], [tp_studNumber], [tp_stid], [tp_avg], [tp_pass], [tp_er], [tp_etid], [tp_idate], [tp_user]) VALUES (@tp_id, @tp_tbid, @tp_" +
            @"syid, @tp_term, @tp_slid, @tp_scid, @tp_geid, @tp_class, @tp_studNumber, @tp_stid, @tp_avg, @tp_pass, @tp_er, @tp_etid, @tp_idate, @tp_user)";
            #endregion

            #region SqlParameter 参数构建
            SqlParameter para_tp_id = new SqlParameter("@tp_id", SqlDbType.VarChar);
            para_tp_id.Value = tp_id;

            SqlParameter para_tp_tbid = new SqlParameter("@tp_tbid", SqlDbType.VarChar);
            para_tp_tbid.Value = tp_tbid;

            SqlParameter para_tp_syid = new SqlParameter("@tp_syid", SqlDbType.Int);
            para_tp_syid.Value = tp_syid;

            SqlParameter para_tp_term = new SqlParameter("@tp_term", SqlDbType.Int);
            para_tp_term.Value = tp_term;

            SqlParameter para_tp_slid = new SqlParameter("@tp_slid", SqlDbType.Int);
            para_tp_slid.Value = tp_slid;

            SqlParameter para_tp_scid = new SqlParameter("@tp_scid", SqlDbType.Int);
            para_tp_scid.Value = tp_scid;

            SqlParameter para_tp_geid = new SqlParameter("@tp_geid", SqlDbType.Int);
            para_tp_geid.Value = tp_geid;

            SqlParameter para_tp_class = new SqlParameter("@tp_class", SqlDbType.VarChar);
            para_tp_class.Value = tp_class;

            SqlParameter para_tp_studNumber = new SqlParameter("@tp_studNumber", SqlDbType.Int);
            para_tp_studNumber.Value = tp_studNumber;

            SqlParameter para_tp_stid = new SqlParameter("@tp_stid", SqlDbType.Int);
            para_tp_stid.Value = tp_stid;

            SqlParameter para_tp_avg = new SqlParameter("@tp_avg", SqlDbType.Float);
            para_tp_avg.Value = tp_avg;

            SqlParameter para_tp_pass = new SqlParameter("@tp_pass", SqlDbType.Float);
            para_tp_pass.Value = tp_pass;

            SqlParameter para_tp_er = new SqlParameter("@tp_er", SqlDbType.Float);
            para_tp_er.Value = tp_er;

            SqlParameter para_tp_etid = new SqlParameter("@tp_etid", SqlDbType.Int);
            para_tp_etid.Value = tp_etid;

            SqlParameter para_tp_idate = new SqlParameter("@tp_idate", SqlDbType.DateTime);
            para_tp_idate.Value = tp_idate;

            SqlParameter para_tp_user = new SqlParameter("@tp_user", SqlDbType.VarChar);
            para_tp_user.Value = tp_user;

            SqlParameter[] insertParameters = { para_tp_id, para_tp_tbid, para_tp_syid, para_tp_term, para_tp_slid, para_tp_scid, para_tp_geid, para_tp_class, para_tp_studNumber, para_tp_stid, para_tp_avg, para_tp_pass, para_tp_er, para_tp_etid, para_tp_idate, para_tp_user };
            #endregion

            // Executes against its own connection built from Config.getConnectionString(), so this
            // insert is not part of any caller's transaction.
            int influence = SQLServerHepler.ExecuteNonQuery(Config.getConnectionString(), CommandType.Text, insertSql, insertParameters);
            if (influence > 0)
                return true;
            else
                return false;
        }
        #endregion


        #region Update 方法
        /// <summary>
        /// Update方法用于根据关键字来更新数据
        /// </summary>
        /// <param name='tp_tbid'>tp_tbid字段，教师(编号) id ，数据库类型 VarChar，非空</param>
        /// <param name='tp_syid'>tp_syid字段，年度(编号) id ，数据库类型 Int，非空</param>
        /// <param name='tp_term'>tp_term字段，学期(编号) id ，数据库类型 Int，非空</param>
        /// <param name='tp_slid'>tp_slid字段，学校(编号) id ，数据库类型 Int，非空</param>
        /// <param name='tp_scid'>tp_scid字段，学校分类(编号) id ，数据库类型 Int，非空</param>
        /// <param name='tp_geid'>tp_geid字段，年级(编号) id ，数据库类型 Int，非空</param>
        /// <param name='tp_class'>tp_class字段，班级 ，数据库类型 VarChar，非空</param>
        /// <param name='tp_studNumber'>tp_studNumber字段，学生数 ，数据库类型 Int，非空</param>
        /// <param name='tp_stid'>tp_stid字段，任教学科(编号) id ，数据库类型 Int，非空</param>
        /// <param name='tp_avg'>tp_avg字段，平均分 ，数据库类型 Float，非空</param>
        /// <param name='tp_pass'>tp_pass字段，及格率 ，数据库类型 Float，非空</param>
        /// <param name='tp_er'>tp_er字段，优生率 ，数据库类型 Float，非空</param>
        /// <param name='tp_etid'>tp_etid字段，考试类别(编号) id ，数据库类型 Int，非空</param>
        /// <param name='tp_id'>tp_id字段，数据库类型 VarChar，非空</param>
        /// <returns>bool</returns>
        public bool Update(object tp_tbid, object tp_syid, object tp_term, object tp_slid, object tp_scid, object tp_geid, object tp_class, object tp_studNumber, object tp_stid, object tp_avg, object tp_pass, object tp_er, object tp_etid, object tp_id)
        {
            #region Update SQL 语句
            // Rewrites the thirteen editable columns, the same set EditColumns returns, for the
            // row whose tp_id matches. tp_id, tp_idate and tp_user are never changed, so the
            // original submission date and user survive an edit.
            string updateSql = @" UPDATE [TeacherPerformance] SET [tp_tbid] = @tp_tbid, [tp_syid] = @tp_syid, [tp_term] = @tp_term, [tp_slid] = @tp_slid," +
            @" [tp_scid] = @tp_scid, [tp_geid] = @tp_geid, [tp_class] = @tp_class, [tp_studNumber] = @tp_studNumber, [tp_stid] = @tp_stid, [tp_avg] = @tp_avg, [tp_pass] = @tp_pass," +
            @" [tp_er] = @tp_er, [tp_etid] = @tp_etid WHERE [tp_id] = @tp_id";
            #endregion

            #region SqlParameter 参数
            SqlParameter para_tp_tbid = new SqlParameter("@tp_tbid", SqlDbType.VarChar);
            para_tp_tbid.Value = tp_tbid;

            SqlParameter para_tp_syid = new SqlParameter("@tp_syid", SqlDbType.Int);
            para_tp_syid.Value = tp_syid;

            SqlParameter para_tp_term = new SqlParameter("@tp_term", SqlDbType.Int);
            para_tp_term.Value = tp_term;

            SqlParameter para_tp_slid = new SqlParameter("@tp_slid", SqlDbType.Int);
            para_tp_slid.Value = tp_slid;

            SqlParameter para_tp_scid = new SqlParameter("@tp_scid", SqlDbType.Int);
            para_tp_scid.Value = tp_scid;

            SqlParameter para_tp_geid = new SqlParameter("@tp_geid", SqlDbType.Int);
            para_tp_geid.Value = tp_geid;

            SqlParameter para_tp_class = new SqlParameter("@tp_class", SqlDbType.VarChar);
            para_tp_class.Value = tp_class;

            SqlParameter para_tp_studNumber = new SqlParameter("@tp_studNumber", SqlDbType.Int);
            para_tp_studNumber.Value = tp_studNumber;

            SqlParameter para_tp_stid = new SqlParameter("@tp_stid", SqlDbType.Int);
            para_tp_stid.Value = tp_stid;

            SqlParameter para_tp_avg = new SqlParameter("@tp_avg", SqlDbType.Float);
            para_tp_avg.Value = tp_avg;

            SqlParameter para_tp_pass = new SqlParameter("@tp_pass", SqlDbType.Float);
            para_tp_pass.Value = tp_pass;

            SqlParameter para_tp_er = new SqlParameter("@tp_er", SqlDbType.Float);
            para_tp_er.Value = tp_er;

            SqlParameter para_tp_etid = new SqlParameter("@tp_etid", SqlDbType.Int);
            para_tp_etid.Value = tp_etid;

            // tp_id is used only in the WHERE clause and is not part of the SET list.
            SqlParameter para_tp_id = new SqlParameter("@tp_id", SqlDbType.VarChar);
            para_tp_id.Value = tp_id;

            SqlParameter[] updateParameters = { para_tp_tbid, para_tp_syid, para_tp_term, para_tp_slid, para_tp_scid, para_tp_geid, para_tp_class, para_tp_studNumber, para_tp_stid, para_tp_avg, para_tp_pass, para_tp_er, para_tp_etid, para_tp_id };
            #endregion
            // A missing tp_id is not an error: the UPDATE matches 0 rows and the method returns
            // false.
            int influence = SQLServerHepler.ExecuteNonQuery(Config.getConnectionString(), CommandType.Text, updateSql, updateParameters);
            if (influence > 0)
                return true;
            else
                return false;
        }
        #endregion
        /// <summary>
        /// 该方法用于返回数据库连接字符串
        /// </summary>
        /// <returns>返回连接字符串</returns>
        protected override string ConnectionString()
        {

            // Uses the same Config.getConnectionString() source that the methods of this class
            // call directly, so inherited queries and local ones reach one database.
            return Config.getConnectionString();

        }


        /// <summary>
        /// 该方法用于返回DataFrom代码，如表名称加其他连接字符串等等.
        /// </summary>
        /// <returns>返回用于访问的表名称</returns>
        protected override string DataFrom()
        {

            // Every join is an INNER JOIN, so a performance row shows up in paged or QueryData
            // results only if its teacher, year, term, school, school classification, grade,
            // subject and exam type all have matching rows. Columns such as tb_name, sy_name and
            // et_name, used unqualified elsewhere in this class, come from these joined tables.
            return @"(((((((TeacherPerformance tp inner join TeacherBasic as tbaisc on tp.tp_tbid = tbaisc.tb_id)
                    inner join School_Year as sy  on tp.tp_syid = sy.sy_id)
                    inner join Term as tm on tp.tp_term = tm.tm_id)
                    inner join School as sl on tp_slid=sl.sl_id)
                    inner join School_Classify as sc on tp.tp_scid = sc.sc_id)
                    inner join Grade as ge on tp.tp_geid = ge.ge_id)
                    inner join Subject as st on tp.tp_stid = st.st_id)
                    inner join Exam_Type as et on tp.tp_etid = et.et_id";

        }


        /// <summary>
        /// 该方法用于返回表的关键字
        /// </summary>
        /// <returns>主键</returns>
        protected override string DataKey()
        {

            // tp_id is the key that Update filters on, and KeyType below declares it as VarChar to
            // match.
            return "tp_id";

        }


        /// <summary>
        /// 该方法用于返回表的名称
        /// </summary>
        /// <returns>表名</returns>
        protected override string DataTableName()
        {

            return "TeacherPerformance";

        }


        /// <summary>
        /// 该方法返回需要编辑的列
        /// </summary>
        /// <returns>需要编辑的列</returns>
        protected override string EditColumns()
        {

            // Lists the thirteen columns that Update writes, in the same order as its SET clause;
            // SelectEditItem reads these columns, so a column added to Update belongs here too.
            return "[tp_tbid], [tp_syid], [tp_term], [tp_slid], [tp_scid], [tp_geid], [tp_class], [tp_studNumber], [tp_stid], [tp_avg], [tp_pass], [tp_er], [tp_etid]";

        }


        /// <summary>
        /// 该方法用于返回表的主键类型
        /// </summary>
        /// <returns>SqlDbType</returns>
        protected override SqlDbType KeyType()
        {

            // Matches the VarChar binding that tp_id gets in Insert and Update.
            return SqlDbType.VarChar;

        }



        /// <summary>
        /// 该方法用于获取分页数据
        /// </summary>
        /// <param name="pagesize">每页记录数</param>
        /// <param name="pageindex">当前页码数</param>
        /// <param name="count">out型参数，输出记录总数给客户端</param>
        /// <returns>DataTable，包含分页之后的数据集合</returns>
        public DataTable Paging(object teacherid, int pagesize, int pageindex, out int count)
        {
            // Lists one teacher's records; the single @tp_tbid parameter backs the fixed filter
            // text "tp_tbid=@tp_tbid" passed to PageInfo.
            SqlParameter[] param = new SqlParameter[1];
            SqlParameter p_tp_tbid = new SqlParameter("@tp_tbid", SqlDbType.VarChar);
            p_tp_tbid.Value = teacherid;
            param[0] = p_tp_tbid;

            // The column list includes lookup fields such as tb_name and et_name, which exist only
            // through the joins in DataFrom. PageInfo sets count through the out parameter, and
            // the ordering strings sort by submission date with tp_id as the second key.
            DataTable table = PageInfo(pageindex, pagesize, "tp_id, tb_name,sy_name,tm_name,sl_name,sc_name,ge_name,tp_class,tp_studNumber,st_name,tp_avg,tp_pass,tp_er,et_name,tp_idate,tp_user", "tp_idate desc,tp_id desc", "tp_idate,tp_id", "tp_tbid=@tp_tbid", param, out count);
            if (table.Rows.Count > 0)
            {
                // DefaultView.Sort changes only views bound to table.DefaultView, not the order of
                // table.Rows, and it is skipped when the page is empty.
                table.DefaultView.Sort = "tp_idate desc,tp_id desc";
            }

            return table;
        }


        /// <summary>
        /// 该方法用于获取需要编辑的数据
        /// </summary>
        /// <param name='editID'>主键</param>
        /// <returns>DataRow，返回一行数据</returns>
        public DataRow SelectEditItem(string editID)
        {

            // Passes editID as the key value and EditColumns() as the column list to the inherited
            // SelectItem, so only the editable columns are read.
            return SelectItem(editID, EditColumns());

        }
        /// <summary>
        /// Paged form of the search in QueryData: buildWhere turns each non-empty filter into a
        /// condition and a parameter, then PageInfo fetches one page and sets count. It is declared
        /// to return object, but the value returned is the DataTable from PageInfo.
        /// </summary>
        public object QueryPaging(object schoolid, object teacherID, object term,
            object schoolYear, object sclassify, object grade,
            object examtype, object cls, object snumberExp,
            object snumber, object subject, object avgExp,
            object avg, object passExp, object pass,
            object erExp, object er, object dateExp,
            object cdate, object user,
            object ltname, object ltIDNumber, int pagesize,
            int pageindex, out int count)
        {
            // The array has one fixed slot for each filter that buildWhere can set (indices 0 to
            // 16), and slots for unused filters stay null, so its length must stay in step with
            // buildWhere.
            StringBuilder where = new StringBuilder();
            SqlParameter[] param = new SqlParameter[17];
            buildWhere(where, param, schoolid, teacherID, term, schoolYear, sclassify, grade, examtype, cls, snumberExp, snumber, subject, avgExp, avg, passExp, pass, erExp, er, dateExp, cdate, user, ltname, ltIDNumber);
            // buildWhere ends every condition with "AND ", so removing the last four characters
            // drops the final connector; for example, " tp_slid=@tp_slid AND " becomes "
            // tp_slid=@tp_slid ". With no filters the builder is empty, and the Length check
            // avoids a Remove at index -4, which would throw.
            String tempWhere = where.Length > 0 ? where.Remove(where.Length - 4, 4).ToString() : "";


            // tb_id and tb_idNumber are added to the columns that Paging uses, and both come from
            // the TeacherBasic join; rows are ordered by teacher (tb_id) and then by tp_id.
            DataTable table = PageInfo(pageindex, pagesize, "tp_id,tb_id, tb_name,tb_idNumber,sy_name,tm_name,sl_name,sc_name,ge_name,tp_class,tp_studNumber,st_name,tp_avg,tp_pass,tp_er,et_name,tp_idate,tp_user", "tb_id ,tp_id", "tb_id desc,tp_id desc", tempWhere, param, out count);
            if (table.Rows.Count > 0)
            {
                // As in Paging, only the default view is sorted, and only when rows came back.
                table.DefaultView.Sort = "tb_id ,tp_id";
            }

            return table;
        }

        /// <summary>
        /// Returns every matching row without paging, using the same filters as QueryPaging. Its
        /// columns carry display aliases, so callers see those headings as the DataTable column
        /// names.
        /// </summary>
        public DataTable QueryData(object schoolid, object teacherID,
            object term, object schoolYear, object sclassify,
            object grade, object examtype, object cls,
            object snumberExp, object snumber, object subject,
            object avgExp, object avg, object passExp, object pass,
            object erExp, object er, object dateExp, object cdate,
            object user, object ltname,
            object ltIDNumber)
        {
            StringBuilder where = new StringBuilder();
            SqlParameter[] param = new SqlParameter[17];
            buildWhere(where, param, schoolid, teacherID, term, schoolYear, sclassify, grade, examtype, cls, snumberExp, snumber, subject, avgExp, avg, passExp, pass, erExp, er, dateExp, cdate, user, ltname, ltIDNumber);

            String tempWhere = where.Length > 0 ? where.Remove(where.Length - 4, 4).ToString() : "";
            // 定义返回前台的列名：
            string columns = "tb_name as '教师名称',tb_idNumber as '身份证号码',sy_name as '年度',tm_name as '学期',sl_name as '任教学校',sc_name as '学校分类',ge_name as '年级',tp_class as '班级',tp_studNumber as '学生数',st_name as '任教学科',tp_avg as '平均分',tp_pass as '及格率',tp_er '优生率',et_name as '考试类别',tp_idate as '提交日期',tp_user as '提交用户'";
            // WHERE is inserted only when a filter exists; with no filters the format yields
            // "Select ... From (joins)   ORDER BY tb_id ,tp_id". Because DataFrom uses inner
            // joins, rows that lack any lookup record are left out.
            string selectSql = String.Format("Select {0} From {1} {2} {3} ORDER BY {4}", columns, DataFrom(), tempWhere == String.Empty ? "" : " WHERE ", tempWhere, "tb_id ,tp_id");

            // The full 17-slot array is passed, including null slots for filters that were not
            // set.
            return SQLServerHepler.DataTable(Config.getConnectionString(), CommandType.Text, selectSql, param);
        }

        /// <summary>
        /// 只允许比较运算符进入查询语句，其他值按等于处理
        /// </summary>
        /// <param name="exp">比较运算符</param>
        /// <returns>运算符</returns>
        private static String comparisonOperator(object exp)
        {
            // A null expression, and any text not listed below, falls through to "=", so an
            // operator supplied by the caller reaches the SQL only when it matches one of these
            // seven literals. For example, " >= " trims to ">=" and is used, while "LIKE" becomes
            // "=".
            String op = exp == null ? String.Empty : exp.ToString().Trim();
            switch (op)
            {
                case "=":
                case ">":
                case "<":
                case ">=":
                case "<=":
                case "<>":
                case "!=":
                    return op;
                default:
                    return "=";
            }
        }

        /// <summary>
        /// Appends one condition for each non-empty filter and stores its parameter at that
        /// filter's fixed index in param. tp_studNumber, tp_avg, tp_pass, tp_er and the date take
        /// their operator from the matching *Exp argument, the name and ID-number filters use LIKE,
        /// and all others use equality. Every filter argument must be non-null because each test
        /// calls ToString(); an empty string skips that filter. The caller must strip the final
        /// "AND ".
        /// </summary>
        private void buildWhere(StringBuilder where, SqlParameter[] param,
            object schoolid, object teacherID, object term,
            object schoolYear, object sclassify, object grade,
            object examtype, object cls, object snumberExp,
            object snumber, object subject, object avgExp,
            object avg, object passExp, object pass, object erExp,
            object er, object dateExp, object cdate, object user,
            object ltname, object ltIDNumber)
        {
            #region 构建查询条件...

            // DBNull.Value.ToString() also returns an empty string, so passing DBNull skips a
            // filter just as an empty string does.
            if (schoolid.ToString() != string.Empty)
            {
                where.Append(" tp_slid=@tp_slid AND ");
                SqlParameter para_param = new SqlParameter("@tp_slid", SqlDbType.Int);
                para_param.Value = schoolid;
                param[0] = para_param;
            }
            if (teacherID.ToString() != string.Empty)
            {
                where.Append(" tp_tbid=@tp_tbid AND ");
                SqlParameter para_param = new SqlParameter("@tp_tbid", SqlDbType.VarChar);
                para_param.Value = teacherID;
                param[1] = para_param;
            }
            if (term.ToString() != string.Empty)
            {
                where.Append(" tp_term=@tp_term AND ");
                SqlParameter para_param = new SqlParameter("@tp_term", SqlDbType.Int);
                para_param.Value = term;
                param[2] = para_param;
            }
            if (schoolYear.ToString() != string.Empty)
            {
                where.Append(" tp_syid=@tp_syid AND ");
                SqlParameter para_param = new SqlParameter("@tp_syid", SqlDbType.Int);
                para_param.Value = schoolYear;
                param[3] = para_param;
            }
            if (sclassify.ToString() != string.Empty)
            {
                where.Append(" tp_scid=@tp_scid AND ");
                SqlParameter para_param = new SqlParameter("@tp_scid", SqlDbType.Int);
                para_param.Value = sclassify;
                param[4] = para_param;
            }
            if (grade.ToString() != string.Empty)
            {
                where.Append(" tp_geid=@tp_geid AND ");
                SqlParameter para_param = new SqlParameter("@tp_geid", SqlDbType.Int);
                para_param.Value = grade;
                param[5] = para_param;
            }
            if (examtype.ToString() != string.Empty)
            {
                where.Append(" tp_etid=@tp_etid AND ");
                SqlParameter para_param = new SqlParameter("@tp_etid", SqlDbType.Int);
                para_param.Value = examtype;
                param[6] = para_param;
            }
            if (cls.ToString() != string.Empty)
            {
                where.Append(" tp_class=@tp_class AND ");
                SqlParameter para_param = new SqlParameter("@tp_class", SqlDbType.VarChar);
                para_param.Value = cls;
                param[7] = para_param;
            }
            // snumberExp is read only when snumber is non-empty; with snumberExp ">" and snumber
            // 30 the clause becomes " tp_studNumber > @tp_studNumber AND ", and the parameter
            // holds 30.
            if (snumber.ToString() != string.Empty)
            {
                where.Append(String.Format(" tp_studNumber {0} @tp_studNumber AND ", comparisonOperator(snumberExp)));
                SqlParameter para_param = new SqlParameter("@tp_studNumber", SqlDbType.Int);
                para_param.Value = snumber;
                param[8] = para_param;
            }
            if (subject.ToString() != string.Empty)
            {
                where.Append(" tp_stid = @tp_stid AND ");
                SqlParameter para_param = new SqlParameter("@tp_stid", SqlDbType.Int);
                para_param.Value = subject;
                param[9] = para_param;
            }
            // The value is bound as Float, so text such as "85.5" is converted when the command
            // runs, and text that cannot be converted fails at that point.
            if (avg.ToString() != string.Empty)
            {
                where.Append(String.Format(" tp_avg {0} @tp_avg AND ", comparisonOperator(avgExp)));
                SqlParameter para_param = new SqlParameter("@tp_avg", SqlDbType.Float);
                para_param.Value = avg;
                param[10] = para_param;
            }
            if (pass.ToString() != string.Empty)
            {
                where.Append(String.Format(" tp_pass {0} @tp_pass AND ", comparisonOperator(passExp)));
                SqlParameter para_param = new SqlParameter("@tp_pass", SqlDbType.Float);
                para_param.Value = pass;
                param[11] = para_param;
            }
            if (er.ToString() != string.Empty)
            {
                where.Append(String.Format(" tp_er {0} @tp_er AND ", comparisonOperator(erExp)));
                SqlParameter para_param = new SqlParameter("@tp_er", SqlDbType.Float);
                para_param.Value = er;
                param[12] = para_param;
            }
            // The date column is turned into style-20 text (yyyy-mm-dd hh:mi:ss) before it is
            // compared with the DateTime parameter, so SQL Server's type precedence converts that
            // text back to datetime for the comparison. This condition has no leading space, but
            // it still joins correctly because every earlier condition ends with "AND ".
            if (cdate.ToString() != string.Empty)
            {
                where.Append(String.Format("CONVERT(varchar(20), tp_idate, 20) {0} @tp_idate AND ", comparisonOperator(dateExp)));
                SqlParameter para_param = new SqlParameter("@tp_idate", SqlDbType.DateTime);
                para_param.Value = cdate;
                param[13] = para_param;
            }
            if (user.ToString() != string.Empty)
            {
                where.Append(" tp_user = @tp_user AND ");
                SqlParameter para_param = new SqlParameter("@tp_user", SqlDbType.VarChar);
                para_param.Value = user;
                param[14] = para_param;
            }


            // The name is wrapped in % for a substring match, so "Li" becomes "%Li%"; any % or _
            // in the input also acts as a LIKE wildcard. tb_name comes from the TeacherBasic join,
            // so this filter depends on the joined FROM clause.
            if (ltname.ToString() != string.Empty)
            {
                where.Append(" tb_name like @tb_name AND ");
                SqlParameter para_param = new SqlParameter("@tb_name", SqlDbType.VarChar);
                para_param.Value = String.Format("%{0}%", ltname);
                param[15] = para_param;
            }
            // The same substring match on tb_idNumber, stored in the last slot, index 16.
            if (ltIDNumber.ToString() != string.Empty)
            {
                where.Append(" tb_idNumber like @tb_idNumber AND ");
                SqlParameter para_param = new SqlParameter("@tb_idNumber", SqlDbType.VarChar);
                para_param.Value = String.Format("%{0}%", ltIDNumber);
                param[16] = para_param;
            }


            #endregion
        }

        /// <summary>
        /// 将逗号分隔的编号集合转换为参数列表
        /// </summary>
        /// <param name="list">编号集合</param>
        /// <param name="names">输出参数名称，以逗号分隔</param>
        /// <returns>SqlParameter数组</returns>
        private static SqlParameter[] buildInParameters(String list, out String names)
        {
            // Builds one VarChar parameter for each list entry so that an IN list is bound rather
            // than spliced into the SQL. For "'a', 'b',,c" the entries trim to a, b and c, the
            // empty entry is skipped, and names becomes "@id0,@id1,@id2".
            List<SqlParameter> parameters = new List<SqlParameter>();
            List<String> parameterNames = new List<String>();
            if (list != null)
            {
                foreach (String item in list.Split(','))
                {
                    String value = item.Trim().Trim('\'');
                    if (value == String.Empty)
                        continue;
                    // The name uses the number of parameters already added, not the loop position,
                    // so skipped entries leave no gaps in the numbering.
                    String name = "@id" + parameters.Count;
                    SqlParameter para_param = new SqlParameter(name, SqlDbType.VarChar);
                    para_param.Value = value;
                    parameters.Add(para_param);
                    parameterNames.Add(name);
                }
            }
            // A null or all-empty list gives no parameters and an empty names string, which makes
            // the caller's SQL read "IN ()", a form SQL Server rejects.
            names = String.Join(",", parameterNames);
            return parameters.ToArray();
        }

        /// <summary>
        /// 判断删除的教师（编号）是否存在教师绩效
        /// </summary>
        /// <param name="deleteList">教师编号 集合</param>
        /// <returns>boolean</returns>
        public bool isTeacherExistPerformance(String deleteList)
        {
            // Takes a comma-separated list of teacher ids, matched against tp_tbid, and reports
            // whether any performance row refers to one of them.
            String names;
            SqlParameter[] idParameters = buildInParameters(deleteList, out names);
            // The outer SELECT has no FROM, so it returns exactly one row when EXISTS finds a
            // match and no rows otherwise; Rows.Count > 0 turns that into the bool.
            String sql = String.Format("Select  1 where exists (Select * From TeacherPerformance where tp_tbid in ({0}) ) ", names);

            return SQLServerHepler.DataTable(Config.getConnectionString(), CommandType.Text, sql, idParameters).Rows.Count > 0;
        }




        /// <summary>
        /// 将数据转存到TeacherPerformanceRecycleBin数据表
        /// </summary>
        /// <param name="deleteList">绩效编号集合</param>
        /// <returns>int </returns>
        public int setRecycle(String deleteList)
        {
            // Moves the listed rows, matched by tp_id, into TeacherPerformanceRecycleBin: the
            // INSERT ... SELECT copies them and the DELETE removes them, both on one transaction,
            // so either both take effect or neither does.
            int result = 0;

            using (SqlConnection connection = new SqlConnection(Config.getConnectionString()))
            {
                connection.Open();
                // The same transaction is passed to both ExecuteNonQuery calls, and the copy must
                // run before the delete because the INSERT reads the rows from TeacherPerformance.
                SqlTransaction tran = connection.BeginTransaction();
                try
                {
                    String names;
                    SqlParameter[] insertParameters = buildInParameters(deleteList, out names);
                    // All sixteen TeacherPerformance columns are copied by name into the recycle
                    // bin, and ids in the list that match no row are simply not copied.
                    string insertBatchSql = String.Format(@"INSERT INTO TeacherPerformanceRecycleBin(tp_id,tp_tbid,tp_syid,tp_term,tp_slid,tp_scid,tp_geid,tp_class
	,tp_studNumber,tp_stid,tp_avg,tp_pass,tp_er,tp_etid,tp_idate,tp_user)
                    SELECT tp_id,tp_tbid,tp_syid,tp_term,tp_slid,tp_scid,tp_geid,tp_class,tp_studNumber,tp_stid
	,tp_avg	,tp_pass,tp_er,tp_etid,tp_idate,tp_user FROM TeacherPerformance WHERE tp_id IN({0})", names);
                    result = SQLServerHepler.ExecuteNonQuery(tran, CommandType.Text, insertBatchSql, insertParameters);

                    // ADO.NET throws if a SqlParameter already held in one command's collection is
                    // added to another, so fresh objects are built here; the same list yields the
                    // same @id names.
                    SqlParameter[] deleteParameters = buildInParameters(deleteList, out names);
                    string deleteSQL = String.Format("DELETE  FROM TeacherPerformance where tp_id in({0})", names);
                    // The number of deleted rows is not kept.
                    SQLServerHepler.ExecuteNonQuery(tran, CommandType.Text, deleteSQL, deleteParameters);
                    tran.Commit();
                }
                catch (Exception)
                {
                    // Any exception from either statement rolls back both the copy and the delete;
                    // it is not rethrown, so the caller sees only a 0 result.
                    tran.Rollback();
                    result = 0;
                }

                // The value returned is the number of rows the INSERT copied into the recycle bin,
                // not the number deleted, and 0 after a rollback.
                return result;
            }
        }

        /// <summary>
        /// 获取统计数据1
        /// </summary>
        /// <param name="school">学校编号</param>
        /// <param name="year">年度编号</param>
        /// <returns>DataTable</returns>
        public DataTable getStatistics_1(String school, String year)
        {
            // Gives per-teacher averages of tp_pass and tp_er for each school, year and term,
            // optionally limited to one school and one year; an empty string means no filter for
            // that field.
            StringBuilder where = new StringBuilder();
            SqlParameter[] param = new SqlParameter[2];


            if (school != String.Empty)
            {
                where.Append("sl_id=@sl_id AND ");
                SqlParameter para_param = new SqlParameter("@sl_id", SqlDbType.Int);
                para_param.Value = school;
                param[0] = para_param;

            }
            if (year != String.Empty)
            {
                where.Append("sy_id=@sy_id AND ");
                SqlParameter para_param = new SqlParameter("@sy_id", SqlDbType.Int);
                para_param.Value = year;
                param[1] = para_param;

            }

            // Unlike the callers of buildWhere, this method adds the WHERE keyword itself; with
            // both filters the text becomes "WHERE sl_id=@sl_id AND sy_id=@sy_id ".
            string tempWhere = where.Length > 0 ? String.Format("WHERE {0}", where.Remove(where.Length - 4, 4)) : String.Empty;
            // All joins start from School and are LEFT OUTER, so teachers without performance rows
            // still appear with NULL averages. When a year filter is set, sy_id for those teachers
            // is NULL and they drop out. Each average is rounded to two decimals and suffixed with
            // %, so 87.456 becomes "87.46%". A NULL average stays NULL under SQL Server's default
            // concatenation setting. Teachers are linked to schools here through tb_school, not
            // tp_slid.
            string selectSql = String.Format(@"Select sl_name,sy_name ,tb_idNumber,tb_name,tm_name,cast(cast(avg(tp_pass) as   numeric(10,2)) as varchar  )+'%'   as tp_pass,cast(cast(avg(tp_er) as   numeric(10,2)) as varchar  )+'%' as tp_er From 
                (((School as sl left outer join TeacherBasic as tb on sl.sl_id = tb.tb_school) 
                left outer join TeacherPerformance as tp on  tb.tb_id = tp.tp_tbid) 
                left outer join Term as tm on tm.tm_id = tp.tp_term)
                left outer join School_Year as sy on sy.sy_id = tp.tp_syid
                {0}
                Group by tb_id,tb_name,sy_id,sy_name,tb_idNumber,sl_name,tm_name,sl_sort order by sl_sort,sy_id", tempWhere);
            // Both slots are passed even when a filter is unused, which leaves a null entry in the
            // array.
            return SQLServerHepler.DataTable(Config.getConnectionString(), CommandType.Text, selectSql, param);
        }

        /// <summary>
        /// 获取统计数据3
        /// </summary>
        /// <param name="school">学校编号</param>
        /// <returns>DataTable</returns>
        public DataTable getStatistics_3(String school)
        {
            // Averages tp_pass and tp_er for each school and subject, optionally for one school;
            // an empty school string means all schools.
            string tempWhere = String.Empty;


            SqlParameter para_param = null;
            if (school != String.Empty)
            {
                tempWhere = " WHERE sl_id=@sl_id  ";
                para_param = new SqlParameter("@sl_id", SqlDbType.Int);
                para_param.Value = school;


            }
            // Starting from Subject with outer joins keeps subjects that have no performance rows,
            // grouped under a NULL school name. This holds only without a school filter, because
            // the WHERE on sl_id rejects their NULL school. Averages are formatted as text with
            // two decimals and a % sign, as in getStatistics_1.
            string selectSql = String.Format(@"Select sl_name ,st_name ,cast(cast(avg(tp_pass) as   numeric(10,2)) as varchar  )+'%'   as tp_pass,cast(cast(avg(tp_er) as   numeric(10,2)) as varchar  )+'%' as tp_er  From 
                (Subject as st left outer join TeacherPerformance  as tp on st.st_id = tp.tp_stid)
                left outer join School as sl on  sl.sl_id = tp.tp_slid 
                {0} 
                Group by sl_name,st_name,sl_sort order by sl_sort,st_name", tempWhere);

            // When school is empty, the array still holds one element, and that element is null.
            return SQLServerHepler.DataTable(Config.getConnectionString(), CommandType.Text, selectSql, new SqlParameter[] { para_param });
        }

        /// <summary>
        /// 获取统计数据4
        /// </summary>
        /// <param name="school">学校编号</param>
        /// <returns>DataTable</returns>
        public DataTable getStatistics_4(String school)
        {
            // Averages tp_pass and tp_er for each school and grade, starting from School so that
            // schools with no performance rows still appear with a NULL grade and NULL averages;
            // results are ordered by sl_sort and then ge_id.
            string tempWhere = String.Empty;

            SqlParameter para_param = null;
            if (school != String.Empty)
            {
                tempWhere = " WHERE sl_id=@sl_id  ";
                para_param = new SqlParameter("@sl_id", SqlDbType.Int);
                para_param.Value = school;


            }
            // The school filter tests sl_id from School, the base table of the outer joins, so a
            // filtered school with no performance rows is still returned.
            string selectSql = String.Format(@"Select sl_name,ge_name,cast(cast(avg(tp_pass) as   numeric(10,2)) as varchar  )+'%'   as tp_pass,cast(cast(avg(tp_er) as   numeric(10,2)) as varchar  )+'%' as tp_er  From 
                            (School as sl left outer join TeacherPerformance as tp on  sl.sl_id = tp.tp_slid)
                            left outer join Grade as ge on ge.ge_id = tp_geid
                            {0}
                            Group by sl_name,ge_id,ge_name,sl_sort order by sl_sort,ge_id", tempWhere);

            // The same single-element array as in getStatistics_3, which holds null when no school
            // was given.
            return SQLServerHepler.DataTable(Config.getConnectionString(), CommandType.Text, selectSql, new SqlParameter[] { para_param });
        }

        /// <summary>
        /// 获取统计数据2
        /// </summary>
        /// <param name="school">学校编号</param>
        /// <returns>DataTable</returns>
        public DataTable getStatistics_2(String school)
        {
            // Averages tp_pass and tp_er for each school, year and term. Unlike the other reports
            // it starts from TeacherPerformance, so only year and term pairs that have data
            // appear.
            string tempWhere = String.Empty;


            SqlParameter para_param = null;
            if (school != String.Empty)
            {
                tempWhere = " WHERE sl_id=@sl_id  ";
                para_param = new SqlParameter("@sl_id", SqlDbType.Int);
                para_param.Value = school;


            }
            // The averages stay numeric(10,2) with no % text, so 87.456 comes back as the number
            // 87.46. Rows are ordered by the sl_sort, sy_sort and tm_sort columns rather than by
            // names.
            string selectSql = String.Format(@"Select sl_name ,sy_name,tm_name ,cast(avg(tp_pass) as   numeric(10,2))   as tp_pass,cast(avg(tp_er) as   numeric(10,2)) as tp_er  From 
                                ((TeacherPerformance as tp left outer join School_Year as sy on sy.sy_id = tp.tp_syid)
                                left outer join Term as tm on tm.tm_id = tp.tp_term)
                                left outer join School as sl on sl.sl_id = tp.tp_slid
                                {0}
                                Group by sl_name,sy_id,sy_name,tm_name,tm_sort,sl_sort,sy_sort order by sl_sort,sy_sort,tm_sort
                                ", tempWhere);


            // When no school was given, the array's single element is null, as in the other
            // single-school reports.
            return SQLServerHepler.DataTable(Config.getConnectionString(), CommandType.Text, selectSql, new SqlParameter[] { para_param });
        }


    }
}
