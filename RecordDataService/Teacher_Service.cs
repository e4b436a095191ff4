/*
 * Reads and writes teacher records in the TeacherBasic table of a SQL Server database, for a data
 * handler base class and for callers that need inserts, updates, lookups, filtered paging, export
 * queries and a recycle-bin move. Each public method builds its SQL text and typed SqlParameter
 * objects, then runs them through the static helper either on the configured connection string or
 * on a transaction the caller supplies. The overridden base members give the table name, key
 * column, key type, editable columns and a joined source that adds school, title, degree and major
 * names. Query and QueryData share buildWhere for optional filters, while the recycle and export
 * methods turn comma-separated ID lists into numbered parameters through buildInList. The class
 * keeps no fields, so calls share no state and may come in any order.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlClient;
using System.Data;

namespace RecordDataService
{
	/// <summary>
	/// Holds no fields of its own. It fills in the abstract members that the inherited PageInfo and
	/// SelectItem calls depend on.
	/// </summary>
	public class Teacher_Service : DataAccessHelper.SQLDataHandler
	{
		#region Insert
		/// <summary>
		/// Insert
		/// </summary>
		/// <param name="tb_id"></param>
		/// <param name="tb_school"></param>
		/// <param name="tb_name"></param>
		/// <param name="tb_sex"></param>
		/// <param name="tb_birth"></param>
		/// <param name="tb_nation"></param>
		/// <param name="tb_idNumber"></param>
		/// <param name="tb_entryDegree"></param>
		/// <param name="tb_eg_school"></param>
		/// <param name="tb_FinalDegree"></param>
		/// <param name="tb_fg_school"></param>
		/// <param name="tb_e_major"></param>
		/// <param name="tb_e_major2"></param>
		/// <param name="tb_f_major"></param>
		/// <param name="tb_workTime"></param>
		/// <param name="tb_title"></param>
		/// <param name="tb_state"></param>
		/// <param name="tb_note"></param>
		/// <returns></returns>
		public bool Insert(object tb_id, object tb_school, object tb_name, object tb_sex, object tb_birth, object tb_nation, object tb_idNumber, object tb_entryDegree, object tb_eg_school, object tb_FinalDegree, object tb_fg_school, object tb_e_major, object tb_e_major2, object tb_f_major, object tb_workTime, object tb_title, object tb_state, object tb_note)
		{
			// The column list and the VALUES list follow the same order, and each parameter below
			// gets an explicit SqlDbType. The object arguments are therefore converted to that
			// type when the command runs: Int for school, work time, title and state, Bit for sex,
			// DateTime for birth, and VarChar for the rest.
			string strSql = " INSERT INTO [TeacherBasic] ([tb_id], [tb_school], [tb_name], [tb_sex], [tb_birth], [tb_nation], [tb_idNumber], [tb_entryDegree], [tb_eg_school], [tb_FinalDegree], [tb_fg_school], [tb_e_major], [tb_e_major2], [tb_f_major], [tb_workTime], [tb_title], [tb_state], [tb_note]) VALUES (@tb_id, @tb_school, @tb_name, @tb_sex, @tb_birth, @tb_nation, @tb_idNumber, @tb_entryDegree, @tb_eg_school, @tb_FinalDegree, @tb_fg_school, @tb_e_major, @tb_e_major2, @tb_f_major, @tb_workTime, @tb_title, @tb_state, @tb_note)";
			SqlParameter sp_tb_id = new SqlParameter("@tb_id", SqlDbType.VarChar);
			sp_tb_id.Value = tb_id;
			SqlParameter sp_tb_school = new SqlParameter("@tb_school", SqlDbType.Int);
			sp_tb_school.Value = tb_school;
			SqlParameter sp_tb_name = new SqlParameter("@tb_name", SqlDbType.VarChar);
			sp_tb_name.Value = tb_name;
			SqlParameter sp_tb_sex = new SqlParameter("@tb_sex", SqlDbType.Bit);
			sp_tb_sex.Value = tb_sex;
			SqlParameter sp_tb_birth = new SqlParameter("@tb_birth", SqlDbType.DateTime);
			sp_tb_birth.Value = tb_birth;
			SqlParameter sp_tb_nation = new SqlParameter("@tb_nation", SqlDbType.VarChar);
			sp_tb_nation.Value = tb_nation;
			SqlParameter sp_tb_idNumber = new SqlParameter("@tb_idNumber", SqlDbType.VarChar);
			sp_tb_idNumber.Value = tb_idNumber;
			SqlParameter sp_tb_entryDegree = new SqlParameter("@tb_entryDegree", SqlDbType.VarChar);
			sp_tb_entryDegree.Value = tb_entryDegree;
			SqlParameter sp_tb_eg_school = new SqlParameter("@tb_eg_school", SqlDbType.VarChar);
			sp_tb_eg_school.Value = tb_eg_school;
			SqlParameter sp_tb_FinalDegree = new SqlParameter("@tb_FinalDegree", SqlDbType.VarChar);
			sp_tb_FinalDegree.Value = tb_FinalDegree;
			SqlParameter sp_tb_fg_school = new SqlParameter("@tb_fg_school", SqlDbType.VarChar);
			sp_tb_fg_school.Value = tb_fg_school;
			SqlParameter sp_tb_e_major = new SqlParameter("@tb_e_major", SqlDbType.VarChar);
			sp_tb_e_major.Value = tb_e_major;
			SqlParameter sp_tb_e_major2 = new SqlParameter("@tb_e_major2", SqlDbType.VarChar);
			sp_tb_e_major2.Value = tb_e_major2;
			SqlParameter sp_tb_f_major = new SqlParameter("@tb_f_major", SqlDbType.VarChar);
			sp_tb_f_major.Value = tb_f_major;
			SqlParameter sp_tb_workTime = new SqlParameter("@tb_workTime", SqlDbType.Int);
			sp_tb_workTime.Value = tb_workTime;
			SqlParameter sp_tb_title = new SqlParameter("@tb_title", SqlDbType.Int);
			sp_tb_title.Value = tb_title;
			SqlParameter sp_tb_state = new SqlParameter("@tb_state", SqlDbType.Int);
			sp_tb_state.Value = tb_state;
			SqlParameter sp_tb_note = new SqlParameter("@tb_note", SqlDbType.VarChar);
			sp_tb_note.Value = tb_note;

            // Reports success only when the helper's returned count is above zero. A statement
            // that inserts no row yields false.
            if (DataAccessHelper.SQLServerHepler.ExecuteNonQuery(Config.getConnectionString(), CommandType.Text, strSql, new SqlParameter[] { sp_tb_id, sp_tb_school, sp_tb_name, sp_tb_sex, sp_tb_birth, sp_tb_nation, sp_tb_idNumber, sp_tb_entryDegree, sp_tb_eg_school, sp_tb_FinalDegree, sp_tb_fg_school, sp_tb_e_major, sp_tb_e_major2, sp_tb_f_major, sp_tb_workTime, sp_tb_title, sp_tb_state, sp_tb_note }) > 0)
            {
                return true;
            }
            return false;
		}

		/// <summary>
		/// Same statement as the overload above, but it runs inside the caller's transaction. The
		/// caller therefore owns the commit or rollback and keeps the connection open until then. A
		/// caller can pair it with the transaction overload of IsExistIdNumber so that the check
		/// and the insert share one transaction.
		/// </summary>
		public bool Insert(object tb_id, object tb_school, object tb_name, object tb_sex, object tb_birth, object tb_nation, object tb_idNumber, object tb_entryDegree, object tb_eg_school, object tb_FinalDegree, object tb_fg_school, object tb_e_major, object tb_e_major2, object tb_f_major, object tb_workTime, object tb_title, object tb_state, object tb_note, SqlTransaction tran)
		{
			string strSql = " INSERT INTO [TeacherBasic] ([tb_id], [tb_school], [tb_name], [tb_sex], [tb_birth], [tb_nation], [tb_idNumber], [tb_entryDegree], [tb_eg_school], [tb_FinalDegree], [tb_fg_school], [tb_e_major], [tb_e_major2], [tb_f_major], [tb_workTime], [tb_title], [tb_state], [tb_note]) VALUES (@tb_id, @tb_school, @tb_name, @tb_sex, @tb_birth, @tb_nation, @tb_idNumber, @tb_entryDegree, @tb_eg_school, @tb_FinalDegree, @tb_fg_school, @tb_e_major, @tb_e_major2, @tb_f_major, @tb_workTime, @tb_title, @tb_state, @tb_note)";
			SqlParameter sp_tb_id = new SqlParameter("@tb_id", SqlDbType.VarChar);
			sp_tb_id.Value = tb_id;
			SqlParameter sp_tb_school = new SqlParameter("@tb_school", SqlDbType.Int);
			sp_tb_school.Value = tb_school;
			SqlParameter sp_tb_name = new SqlParameter("@tb_name", SqlDbType.VarChar);
			sp_tb_name.Value = tb_name;
			SqlParameter sp_tb_sex = new SqlParameter("@tb_sex", SqlDbType.Bit);
			sp_tb_sex.Value = tb_sex;
			SqlParameter sp_tb_birth = new SqlParameter("@tb_birth", SqlDbType.DateTime);
			sp_tb_birth.Value = tb_birth;
			SqlParameter sp_tb_nation = new SqlParameter("@tb_nation", SqlDbType.VarChar);
			sp_tb_nation.Value = tb_nation;
			SqlParameter sp_tb_idNumber = new SqlParameter("@tb_idNumber", SqlDbType.VarChar);
			sp_tb_idNumber.Value = tb_idNumber;
			SqlParameter sp_tb_entryDegree = new SqlParameter("@tb_entryDegree", SqlDbType.VarChar);
			sp_tb_entryDegree.Value = tb_entryDegree;
			SqlParameter sp_tb_eg_school = new SqlParameter("@tb_eg_school", SqlDbType.VarChar);
			sp_tb_eg_school.Value = tb_eg_school;
			SqlParameter sp_tb_FinalDegree = new SqlParameter("@tb_FinalDegree", SqlDbType.VarChar);
			sp_tb_FinalDegree.Value = tb_FinalDegree;
			SqlParameter sp_tb_fg_school = new SqlParameter("@tb_fg_school", SqlDbType.VarChar);
			sp_tb_fg_school.Value = tb_fg_school;
			SqlParameter sp_tb_e_major = new SqlParameter("@tb_e_major", SqlDbType.VarChar);
			sp_tb_e_major.Value = tb_e_major;
			SqlParameter sp_tb_e_major2 = new SqlParameter("@tb_e_major2", SqlDbType.VarChar);
			sp_tb_e_major2.Value = tb_e_major2;
			SqlParameter sp_tb_f_major = new SqlParameter("@tb_f_major", SqlDbType.VarChar);
			sp_tb_f_major.Value = tb_f_major;
			SqlParameter sp_tb_workTime = new SqlParameter("@tb_workTime", SqlDbType.Int);
			sp_tb_workTime.Value = tb_workTime;
			SqlParameter sp_tb_title = new SqlParameter("@tb_title", SqlDbType.Int);
			sp_tb_title.Value = tb_title;
			SqlParameter sp_tb_state = new SqlParameter("@tb_state", SqlDbType.Int);
			sp_tb_state.Value = tb_state;
			SqlParameter sp_tb_note = new SqlParameter("@tb_note", SqlDbType.VarChar);
			sp_tb_note.Value = tb_note;

			// Passing tran instead of a connection string makes the insert part of that
			// transaction's work, so it stays uncommitted until the caller commits.
			if (DataAccessHelper.SQLServerHepler.ExecuteNonQuery(tran, CommandType.Text, strSql, new SqlParameter[] { sp_tb_id, sp_tb_school, sp_tb_name, sp_tb_sex, sp_tb_birth, sp_tb_nation, sp_tb_idNumber, sp_tb_entryDegree, sp_tb_eg_school, sp_tb_FinalDegree, sp_tb_fg_school, sp_tb_e_major, sp_tb_e_major2, sp_tb_f_major, sp_tb_workTime, sp_tb_title, sp_tb_state, sp_tb_note }) > 0)
			{
				return true;
			}
			return false;
		}
		#endregion

		#region Update
		/// <summary>
		/// Update
		/// </summary>
		/// <param name="tb_school"></param>
		/// <param name="tb_name"></param>
		/// <param name="tb_sex"></param>
		/// <param name="tb_birth"></param>
		/// <param name="tb_nation"></param>
		/// <param name="tb_idNumber"></param>
		/// <param name="tb_entryDegree"></param>
		/// <param name="tb_eg_school"></param>
		/// <param name="tb_FinalDegree"></param>
		/// <param name="tb_fg_school"></param>
		/// <param name="tb_e_major"></param>
		/// <param name="tb_e_major2"></param>
		/// <param name="tb_f_major"></param>
		/// <param name="tb_workTime"></param>
		/// <param name="tb_title"></param>
		/// <param name="tb_state"></param>
		/// <param name="tb_note"></param>
		/// <param name="tb_id"></param>
		/// <returns></returns>
		public bool Update(object tb_school, object tb_name, object tb_sex, object tb_birth, object tb_nation, object tb_idNumber, object tb_entryDegree, object tb_eg_school, object tb_FinalDegree, object tb_fg_school, object tb_e_major, object tb_e_major2, object tb_f_major, object tb_workTime, object tb_title, object tb_state, object tb_note, object tb_id)
		{
			// Overwrites every column except tb_id with the given values. A partial edit must
			// still pass the current value of every field, or that field is replaced.
			string strSql = " UPDATE [TeacherBasic] SET [tb_school] = @tb_school, [tb_name] = @tb_name, [tb_sex] = @tb_sex, [tb_birth] = @tb_birth, [tb_nation] = @tb_nation, [tb_idNumber] = @tb_idNumber, [tb_entryDegree] = @tb_entryDegree, [tb_eg_school] = @tb_eg_school, [tb_FinalDegree] = @tb_FinalDegree, [tb_fg_school] = @tb_fg_school, [tb_e_major] = @tb_e_major, [tb_e_major2] = @tb_e_major2, [tb_f_major] = @tb_f_major, [tb_workTime] = @tb_workTime, [tb_title] = @tb_title, [tb_state] = @tb_state, [tb_note] = @tb_note WHERE [tb_id] = @tb_id";
			SqlParameter sp_tb_school = new SqlParameter("@tb_school", SqlDbType.Int);
			sp_tb_school.Value = tb_school;
			SqlParameter sp_tb_name = new SqlParameter("@tb_name", SqlDbType.VarChar);
			sp_tb_name.Value = tb_name;
			SqlParameter sp_tb_sex = new SqlParameter("@tb_sex", SqlDbType.Bit);
			sp_tb_sex.Value = tb_sex;
			SqlParameter sp_tb_birth = new SqlParameter("@tb_birth", SqlDbType.DateTime);
			sp_tb_birth.Value = tb_birth;
			SqlParameter sp_tb_nation = new SqlParameter("@tb_nation", SqlDbType.VarChar);
			sp_tb_nation.Value = tb_nation;
			SqlParameter sp_tb_idNumber = new SqlParameter("@tb_idNumber", SqlDbType.VarChar);
			sp_tb_idNumber.Value = tb_idNumber;
			SqlParameter sp_tb_entryDegree = new SqlParameter("@tb_entryDegree", SqlDbType.VarChar);
			sp_tb_entryDegree.Value = tb_entryDegree;
			SqlParameter sp_tb_eg_school = new SqlParameter("@tb_eg_school", SqlDbType.VarChar);
			sp_tb_eg_school.Value = tb_eg_school;
			SqlParameter sp_tb_FinalDegree = new SqlParameter("@tb_FinalDegree", SqlDbType.VarChar);
			sp_tb_FinalDegree.Value = tb_FinalDegree;
			SqlParameter sp_tb_fg_school = new SqlParameter("@tb_fg_school", SqlDbType.VarChar);
			sp_tb_fg_school.Value = tb_fg_school;
			SqlParameter sp_tb_e_major = new SqlParameter("@tb_e_major", SqlDbType.VarChar);
			sp_tb_e_major.Value = tb_e_major;
			SqlParameter sp_tb_e_major2 = new SqlParameter("@tb_e_major2", SqlDbType.VarChar);
			sp_tb_e_major2.Value = tb_e_major2;
			SqlParameter sp_tb_f_major = new SqlParameter("@tb_f_major", SqlDbType.VarChar);
			sp_tb_f_major.Value = tb_f_major;
			SqlParameter sp_tb_workTime = new SqlParameter("@tb_workTime", SqlDbType.Int);
			sp_tb_workTime.Value = tb_workTime;
			SqlParameter sp_tb_title = new SqlParameter("@tb_title", SqlDbType.Int);
			sp_tb_title.Value = tb_title;
			SqlParameter sp_tb_state = new SqlParameter("@tb_state", SqlDbType.Int);
			sp_tb_state.Value = tb_state;
			SqlParameter sp_tb_note = new SqlParameter("@tb_note", SqlDbType.VarChar);
			sp_tb_note.Value = tb_note;
			// tb_id is built last, to match its place as the last parameter and its only use in
			// the WHERE clause.
			SqlParameter sp_tb_id = new SqlParameter("@tb_id", SqlDbType.VarChar);
			sp_tb_id.Value = tb_id;

			// Returns false when no row has the given tb_id, because the helper then reports zero
			// affected rows.
			if (DataAccessHelper.SQLServerHepler.ExecuteNonQuery(Config.getConnectionString(), CommandType.Text, strSql, new SqlParameter[] { sp_tb_school, sp_tb_name, sp_tb_sex, sp_tb_birth, sp_tb_nation, sp_tb_idNumber, sp_tb_entryDegree, sp_tb_eg_school, sp_tb_FinalDegree, sp_tb_fg_school, sp_tb_e_major, sp_tb_e_major2, sp_tb_f_major, sp_tb_workTime, sp_tb_title, sp_tb_state, sp_tb_note, sp_tb_id }) > 0)
			{
				return true;
			}
			return false;
		}
		#endregion

		#region Implemented abstract members of SQLDataHandler

		/// <summary>
		/// Returns the same configured connection string that the direct helper calls in this class
		/// use, so inherited queries hit the same database.
		/// </summary>
		protected override string ConnectionString()
		{
			return Config.getConnectionString();
		}

		protected override string DataFrom()
		{
            // Every join is a left outer join, so a teacher still appears when a title, degree,
            // major or school lookup is missing, and the name columns come back NULL. Degree is
            // joined twice and Major three times. The later copies are wrapped in subqueries that
            // rename their columns (final_deid/final_deName, mr_id2/mr_name2, fmr_id/fmr_name), so
            // select lists can name each copy's name column without ambiguity.
            return @"((((((TeacherBasic as basic left outer join Title as title on basic.tb_title = title.te_id) 
                    left outer join Degree as de1 on  basic.tb_entryDegree = de1.de_id)
                    left outer join (Select de_id as final_deid, de_name as final_deName  From Degree) as de2 on basic.tb_FinalDegree = de2.final_deid)
                    left outer join Major as major1 on basic.tb_e_major  =major1.mr_id)
                    left outer join (Select mr_id as mr_id2,mr_name as mr_name2 From Major) as major2 on basic.tb_e_major2 = major2.mr_id2)
                    left outer join (Select mr_id as fmr_id,mr_name as fmr_name From Major) as fmajor on basic.tb_f_major = fmajor.fmr_id)
                    left outer join  School as sl on basic.tb_school = sl.sl_id
                ";
		}

		/// <summary>
		/// The key column that the inherited members use. It matches the VarChar tb_id parameters
		/// in this class.
		/// </summary>
		protected override string DataKey()
		{
			return "tb_id";
		}

		protected override string DataTableName()
		{
			return "TeacherBasic";
		}

		/// <summary>
		/// Lists the raw TeacherBasic columns, with no joined names. SelectEditItem passes this
		/// list to SelectItem.
		/// </summary>
		protected override string EditColumns()
		{
            return "[tb_id],[tb_school],[tb_name], [tb_sex], [tb_birth], [tb_nation], [tb_idNumber], [tb_entryDegree], [tb_eg_school], [tb_FinalDegree], [tb_fg_school], [tb_e_major], [tb_e_major2], [tb_f_major], [tb_workTime], [tb_title], [tb_state],[tb_note]";
		}
        /// <summary>
        /// VarChar agrees with every tb_id parameter built in this class.
        /// </summary>
        protected override SqlDbType KeyType()
        {
            return SqlDbType.VarChar;
        }
		#endregion

		#region SelectPaging
        /// <summary>
        /// Returns one page of teachers for a single school, with the display columns taken from
        /// the joined source. The total match count goes out through count.
        /// </summary>
        public DataTable Paging(object school, int pagesize, int pageindex, out int count)
        {
            SqlParameter[] param = new SqlParameter[1];
            // Only one parameter is needed because the only filter is the school, matched against
            // the tb_school = @tb_school clause passed below.
            SqlParameter sp_schoolID = new SqlParameter("tb_school", SqlDbType.Int);
            sp_schoolID.Value = school;
            param[0] = sp_schoolID;
            // The column list adds tb_idate, which the edit list lacks, and it uses the renamed
            // join columns from DataFrom. The two order strings, ascending and descending by name
            // then id, go to the inherited PageInfo unchanged.
            DataTable dt = PageInfo(pageindex, pagesize, "tb_id,sl_name,tb_name,tb_sex,tb_birth,tb_nation,tb_idNumber,de_name,tb_eg_school,final_deName,tb_fg_school,mr_name,mr_name2,fmr_name,tb_workTime,te_name,tb_state,tb_idate", "tb_name,tb_id", "tb_name desc,tb_id desc", "tb_school = @tb_school", param, out count);
            if (dt.Rows.Count > 0)
            {
                // Setting DefaultView.Sort orders only the table's default view, ascending by name
                // then id. The rows in the table keep the order in which they were returned.
                dt.DefaultView.Sort = "tb_name,tb_id";
            }
            return dt;
        }
		#endregion

		#region set
		/// <summary>
		/// Changes only the state column of one teacher. Returns false when tb_id matches no row.
		/// </summary>
		public bool setState(string teacherID, TeacherStateType state)
		{
            string strSql = "Update TeacherBasic set tb_state=@tb_state Where tb_id=@tb_id";
            SqlParameter sp_State = new SqlParameter("@tb_state", SqlDbType.Int);
            // The enum is stored as its integer value. QueryData later turns the values 0, 1 and 2
            // into state labels.
            sp_State.Value = (int)state;
            SqlParameter sp_id = new SqlParameter("@tb_id", SqlDbType.VarChar);
            sp_id.Value = teacherID;

            if (DataAccessHelper.SQLServerHepler.ExecuteNonQuery(Config.getConnectionString(),CommandType.Text,strSql,new SqlParameter[]{ sp_State, sp_id})>0)
            {
                return true;
            }
            return false;
        }
		#endregion

		#region Exist
		public bool IsExistIdNumber(object tb_idnumber,object schoolid)
		{
			// SELECT 1 WHERE EXISTS gives a single row holding 1 when a teacher in the same school
			// already has this ID number, and no row otherwise. The same ID number in a different
			// school does not count.
			string strsql = "SELECT 1 WHERE EXISTS(Select * From TeacherBasic where tb_idNumber=@tb_idNumber AND tb_school=@tb_school)";
			SqlParameter sp_idnumber = new SqlParameter("@tb_idNumber", SqlDbType.VarChar);
			sp_idnumber.Value = tb_idnumber;
			SqlParameter sp_school = new SqlParameter("@tb_school", SqlDbType.Int);
			sp_school.Value = schoolid;
			// Relies on the helper's scalar being null when the query returns no row. Any returned
			// value means a duplicate was found.
			if (DataAccessHelper.SQLServerHepler.ExecuteScalar(Config.getConnectionString(), CommandType.Text, strsql, new SqlParameter[] { sp_idnumber, sp_school }) != null)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Used when editing: it finds another teacher in the same school with this ID number and
		/// skips the row whose tb_id is given. A record saved with its own unchanged ID number is
		/// therefore not reported as a duplicate.
		/// </summary>
		public bool IsExistIdNumber(object tb_idnumber,string tb_id,string schoolid)
		{
			string strsql = "SELECT 1  WHERE EXISTS(Select * From TeacherBasic where tb_idNumber=@tb_idNumber AND tb_id<>@tb_id AND tb_school=@tb_school)";
			SqlParameter sp_idnumber = new SqlParameter("@tb_idNumber", SqlDbType.VarChar);
			sp_idnumber.Value = tb_idnumber;
			SqlParameter sp_id = new SqlParameter("@tb_id", SqlDbType.VarChar);
			sp_id.Value = tb_id;
            SqlParameter sp_school = new SqlParameter("@tb_school", SqlDbType.Int);
            sp_school.Value = schoolid;
            if (DataAccessHelper.SQLServerHepler.ExecuteScalar(Config.getConnectionString(), CommandType.Text, strsql, new SqlParameter[] { sp_idnumber, sp_id, sp_school }) != null)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Same check as the first overload, run inside the caller's transaction so that it sees
		/// uncommitted rows from that transaction.
		/// </summary>
		public bool IsExistIdNumber(object tb_idnumber,object schoolid,SqlTransaction tran)
		{
            string strsql = "SELECT 1 WHERE EXISTS(Select * From TeacherBasic where tb_idNumber=@tb_idNumber AND tb_school=@tb_school)";
			SqlParameter sp_idnumber = new SqlParameter("@tb_idNumber", SqlDbType.VarChar);
			sp_idnumber.Value = tb_idnumber;
			SqlParameter sp_schoolid = new SqlParameter("@tb_school", SqlDbType.Int);
			sp_schoolid.Value = schoolid;
            if (DataAccessHelper.SQLServerHepler.ExecuteScalar(tran, CommandType.Text, strsql, new SqlParameter[] { sp_idnumber, sp_schoolid }) != null)
			{
				return true;
			}
			return false;
		}
		#endregion

		#region select
		public DataRow SelectEditItem(string editID)
		{
			// Delegates to the inherited SelectItem with the raw editable columns, so the row
			// holds ids rather than joined display names.
			return SelectItem(editID, EditColumns());
		}

		public DataTable getTeacherNodes(string school)
		{
			// Returns id, name and state for every teacher in the school, ordered by name. The
			// school string is bound as an Int parameter and converted when the command runs.
			string strSql = "Select tb_id,tb_name,tb_state From TeacherBasic where tb_school=@tb_school order by tb_name  ";
			SqlParameter sp_Key = new SqlParameter("@tb_school", SqlDbType.Int);
			sp_Key.Value = school;
			return DataAccessHelper.SQLServerHepler.DataTable(Config.getConnectionString(), CommandType.Text, strSql, new SqlParameter[] { sp_Key });
		}

		public DataRow SelectLookItem(string tbid)
		{
			// Builds the SELECT over the joined DataFrom source, so the row carries school,
			// degree, major and title names instead of their ids, plus tb_note. The unqualified
			// tb_id in the WHERE clause resolves to TeacherBasic, because the renamed subqueries
			// bring in no column with that name.
			string strsql = string.Format("Select {0} From {1} where tb_id=@tb_id", "tb_id,sl_name,tb_name,tb_sex,tb_birth,tb_nation,tb_idNumber,de_name,tb_eg_school,final_deName,tb_fg_school,mr_name,mr_name2,fmr_name,tb_workTime,te_name,tb_state,tb_note", DataFrom());
			SqlParameter spKey = new SqlParameter("@tb_id", SqlDbType.VarChar);
			spKey.Value = tbid;
			return DataAccessHelper.SQLServerHepler.DataRow(Config.getConnectionString(), CommandType.Text, strsql, new SqlParameter[] { spKey });
		}

		#endregion
		/// <summary>
		/// 填充添加老师通知表教师列表
		/// </summary>
		/// <param name="school"></param>
		/// <returns></returns>
		public DataTable Fill(string school)
		{
			// Returns only id and name, ordered by name; getTeacherNodes also returns the state.
			string sql = "Select tb_id,tb_name From TeacherBasic where tb_school=@tb_school Order by tb_name";
			SqlParameter sp = new SqlParameter("@tb_school", SqlDbType.Int);
			sp.Value = school;
			return DataAccessHelper.SQLServerHepler.DataTable(Config.getConnectionString(), CommandType.Text, sql, new SqlParameter[] { sp });
		}

        public DataRow SelectNameAndSchoolAndSchoolClass(string teacherID)
        {
            // Uses inner joins, so a teacher whose school, or whose school's classification row,
            // is missing yields no row at all.
            string strsql = "Select [sl_id],[sl_name],[tb_name],[sc_id],[sc_name] From (TeacherBasic as tb inner join School as sl on tb.tb_school = sl.sl_id) inner join School_Classify as sc on sl.sl_scid=sc.sc_id  where tb_id=@tb_id ";
            SqlParameter spKey = new SqlParameter("@tb_id", SqlDbType.VarChar);
            spKey.Value = teacherID;
            return DataAccessHelper.SQLServerHepler.DataRow(Config.getConnectionString(), CommandType.Text, strsql, new SqlParameter[] { spKey });
        }

		#region 查询 Query
        /// <summary>
        /// Paged search built from up to sixteen optional filters. An argument whose ToString() is
        /// empty turns its filter off. workTimeExp chooses the comparison for workTime and never
        /// becomes a parameter itself.
        /// </summary>
        public object Query(object school, object teacher, object sex, object birth, object idnumber, object startDegree, object degreeSchool, object endDegree, object endSchool, object startMajor1, object startMajor2, object endMajor, object title, object workTimeExp, object workTime, object idate, object state, int pagesize, int pageindex, out int count)
		{
			StringBuilder where = new StringBuilder();
			// One slot for each filter at a fixed index, filled by buildWhere. Slots for unused
			// filters stay null.
			SqlParameter[] param = new SqlParameter[16];
			buildWhere(where, param, school, teacher, sex, birth, idnumber, startDegree, degreeSchool, endDegree, endSchool, startMajor1, startMajor2, endMajor, title, workTimeExp, workTime, idate, state);

			// Every clause that buildWhere appends ends in "AND ", so the last four characters are
			// cut off. For example "tb_sex = @tb_sex AND " becomes "tb_sex = @tb_sex ". With no
			// filters the WHERE text is empty.
			string strWhere = where.Length > 0 ? where.Remove(where.Length - 4, 4).ToString() : "";

			// The columns and ordering match Paging; only the WHERE text and the parameters
			// differ.
			DataTable dt = PageInfo(pageindex, pagesize, "tb_id,sl_name,tb_name,tb_sex,tb_birth,tb_nation,tb_idNumber,de_name,tb_eg_school,final_deName,tb_fg_school,mr_name,mr_name2,fmr_name,tb_workTime,te_name,tb_state,tb_idate", "tb_name,tb_id", " tb_name desc,tb_id desc", strWhere, param, out count);
			if (dt.Rows.Count > 0)
			{
				// As in Paging, only the default view is sorted ascending, and only when the page
				// has rows.
				dt.DefaultView.Sort = "tb_name,tb_id";
			}
			return dt;
		}
		#endregion

		#region 导出查询 QueryData
        /// <summary>
        /// 导出查询
        /// </summary>
        /// <param name="school"></param>
        /// <param name="teacher"></param>
        /// <param name="sex"></param>
        /// <param name="birth"></param>
        /// <param name="idnumber"></param>
        /// <param name="startDegree"></param>
        /// <param name="degreeSchool"></param>
        /// <param name="endDegree"></param>
        /// <param name="endSchool"></param>
        /// <param name="startMajor1"></param>
        /// <param name="startMajor2"></param>
        /// <param name="endMajor"></param>
        /// <param name="title"></param>
        /// <param name="workTime"></param>
        /// <param name="idate"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        public DataTable QueryData(object school, object teacher, object sex, object birth, object idnumber, object startDegree, object degreeSchool, object endDegree, object endSchool, object startMajor1, object startMajor2, object endMajor, object title, object workTimeExp, object workTime, object idate, object state)
        {
            // Uses the same filters as Query, but returns every match unpaged, with export column
            // headers.
            StringBuilder where = new StringBuilder();
            SqlParameter[] param = new SqlParameter[16];
            buildWhere(where, param, school, teacher, sex, birth, idnumber, startDegree, degreeSchool, endDegree, endSchool, startMajor1, startMajor2, endMajor, title, workTimeExp, workTime, idate, state);

            // Same removal of the trailing "AND " as in Query.
            string strWhere = where.Length > 0 ? where.Remove(where.Length - 4, 4).ToString() : "";

            // The aliases become the export's column headers. Sex 1 maps to one label, and every
            // other value, NULL included, maps to the other. State 0, 1 and 2 map to three labels,
            // while any other state becomes NULL because that CASE has no ELSE. Birth is formatted
            // with style 23 (yyyy-mm-dd). The WHERE keyword is only added when strWhere is not
            // empty. Rows are ordered by ID number, then tb_id.
            string sql = string.Concat(string.Format("Select {0} From {1} {2} {3} ORDER BY {4}", "sl_name as '所在学校',tb_name as '教师姓名',Case tb_sex  WHEN 1 THEN '男' ELSE '女' END as  '性别',Convert(varchar(14),tb_birth,23) as '出生年月',"
                + "tb_nation as '民族',tb_idNumber as '身份证号码',de_name as '入职学历',tb_eg_school as '入职毕业学校',final_deName as '最终学历',tb_fg_school as '最终毕业学校',mr_name as '入职所学专业',"
                + "mr_name2 as '入职所学专业(2)',fmr_name as '最终所学专业',tb_workTime as '参加工作时间',te_name as '职称',Case tb_state WHEN 0 THEN '在职' WHEN 1 THEN '离职' WHEN 2 THEN '退休' END as '状态',tb_idate '录入时间'",
                DataFrom(), (strWhere == string.Empty ? "" : " WHERE "), strWhere, "tb_idNumber ,tb_id"
                ));
            // The whole sixteen-slot array is passed, including the null slots of unused filters.
            return DataAccessHelper.SQLServerHepler.DataTable(Config.getConnectionString(), CommandType.Text, sql, param);
        }
		#endregion

		#region Paging Query Where

        private void buildWhere(StringBuilder where, SqlParameter[] param, object school, object teacher, object sex, object birth, object idnumber, object startDegree, object degreeSchool, object endDegree, object endSchool, object startMajor1, object startMajor2, object endMajor, object title, object workTimeExp, object workTime, object idate, object state)
		{
			if (school.ToString() != string.Empty)
			{
				where.Append("tb_school = @tb_school AND ");
				SqlParameter sp_school = new SqlParameter("@tb_school", SqlDbType.Int);
				sp_school.Value = school;
				param[0] = sp_school;
			}
			if (teacher.ToString() != string.Empty)
			{
				where.Append("tb_id = @tb_id AND ");
				SqlParameter sp_teacher = new SqlParameter("@tb_id", SqlDbType.VarChar);
				sp_teacher.Value = teacher;
				param[1] = sp_teacher;
			}
			if (sex.ToString() != string.Empty)
			{
				where.Append("tb_sex = @tb_sex AND ");
				SqlParameter sp_sex = new SqlParameter("@tb_sex", SqlDbType.Bit);
				sp_sex.Value = sex;
				param[2] = sp_sex;
			}
			if (birth.ToString() != string.Empty)
			{
				where.Append("tb_birth = @tb_birth AND ");
				SqlParameter sp_birth = new SqlParameter("@tb_birth", SqlDbType.DateTime);
				sp_birth.Value = birth;
				param[3] = sp_birth;
			}
			if (idnumber.ToString() != string.Empty)
			{
				where.Append("tb_idNumber like @tb_idNumber AND ");
				SqlParameter sp_idnumber = new SqlParameter("@tb_idNumber", SqlDbType.VarChar);
				sp_idnumber.Value = string.Format("%{0}%", idnumber);
				param[4] = sp_idnumber;
			}
			if (startDegree.ToString() != string.Empty)
			{
				where.Append("tb_entryDegree = @tb_entryDegree AND ");
				SqlParameter sp_startDegree = new SqlParameter("@tb_entryDegree", SqlDbType.Int);
				sp_startDegree.Value = startDegree;
				param[5] = sp_startDegree;
			}
			if (degreeSchool.ToString() != string.Empty)
			{
				where.Append("tb_eg_school = @tb_eg_school AND ");
				SqlParameter sp_degreeSchool = new SqlParameter("@tb_eg_school", SqlDbType.VarChar);
				sp_degreeSchool.Value = degreeSchool;
				param[6] = sp_degreeSchool;
			}
			if (endDegree.ToString() != string.Empty)
			{
				where.Append("tb_FinalDegree = @tb_FinalDegree AND ");
				SqlParameter sp_endDegree = new SqlParameter("@tb_FinalDegree", SqlDbType.Int);
				sp_endDegree.Value = endDegree;
				param[7] = sp_endDegree;
			}
			if (endSchool.ToString() != string.Empty)
			{
				where.Append("tb_fg_school = @tb_fg_school AND ");
				SqlParameter sp_endSchool = new SqlParameter("@tb_fg_school", SqlDbType.VarChar);
				sp_endSchool.Value = endSchool;
				param[8] = sp_endSchool;
			}
			if (startMajor1.ToString() != string.Empty)
			{
				where.Append("tb_e_major = @tb_e_major AND ");
				SqlParameter sp_startMajor1 = new SqlParameter("@tb_e_major", SqlDbType.Int);
				sp_startMajor1.Value = startMajor1;
				param[9] = sp_startMajor1;
			}
			if (startMajor2.ToString() != string.Empty)
			{
				where.Append("tb_e_major2 = @tb_e_major2 AND ");
				SqlParameter sp_startMajor2 = new SqlParameter("@tb_e_major2", SqlDbType.Int);
				sp_startMajor2.Value = startMajor2;
				param[10] = sp_startMajor2;
			}
			if (endMajor.ToString() != string.Empty)
			{
				where.Append("tb_f_major = @tb_f_major AND ");
				SqlParameter sp_endMajor = new SqlParameter("@tb_f_major", SqlDbType.Int);
				sp_endMajor.Value = endMajor;
				param[11] = sp_endMajor;
			}
            if (title.ToString() != string.Empty)
            {
                where.Append("tb_title = @tb_title AND ");
                SqlParameter sp_title = new SqlParameter("@tb_title", SqlDbType.Int);
                sp_title.Value = title;
                param[12] = sp_title;
            }
			if (workTime.ToString() != string.Empty)
			{
                where.Append(string.Format("tb_workTime {0} @tb_workTime AND ",workTimeOperator(workTimeExp)));
				SqlParameter sp_workTime = new SqlParameter("@tb_workTime", SqlDbType.Int);
				sp_workTime.Value = workTime;
				param[13] = sp_workTime;
			}
			if (idate.ToString() != string.Empty)
			{
                where.Append("Convert(varchar(20),tb_idate,20) = @tb_idate AND ");
				SqlParameter sp_date = new SqlParameter("@tb_idate", SqlDbType.DateTime);
				sp_date.Value = idate;
				param[14] = sp_date;
			}
			if (state.ToString() != string.Empty)
			{
				where.Append("tb_state = @tb_state AND ");
				SqlParameter sp_state = new SqlParameter("@tb_state", SqlDbType.Int);
				sp_state.Value = state;
				param[15] = sp_state;
			}
		}

        /// <summary>
        /// Lets only the listed comparison operators through. Any other text falls back to "=", for
        /// example " &gt;= " becomes "&gt;=" while "like" becomes "=".
        /// </summary>
        private static string workTimeOperator(object workTimeExp)
        {
            // Convert.ToString turns null into an empty string, so a missing operator also ends at
            // the default "=".
            string op = Convert.ToString(workTimeExp).Trim();
            switch (op)
            {
                case "=":
                case "<":
                case ">":
                case "<=":
                case ">=":
                case "<>":
                case "!=":
                    return op;
                default:
                    return "=";
            }
        }

        /// <summary>
        /// Turns a comma-separated list of keys into a list of parameter names for an IN clause,
        /// and adds one VarChar parameter for each key to param.
        /// </summary>
        private static string buildInList(string list, List<SqlParameter> param)
        {
            List<string> names = new List<string>();
            if (list != null)
            {
                foreach (string item in list.Split(','))
                {
                    // Strips spaces and single quotes from each item, so quoted input such as
                    // "'a', 'b'" gives the values a and b. Items that end up empty are skipped.
                    string value = item.Trim().Trim('\'').Trim();
                    if (value == string.Empty)
                    {
                        continue;
                    }
                    // Names are numbered from the list's current count, so they stay unique if
                    // param already holds entries. For example "a,,b" on an empty list adds
                    // @key0=a and @key1=b.
                    string name = "@key" + param.Count;
                    SqlParameter sp = new SqlParameter(name, SqlDbType.VarChar);
                    sp.Value = value;
                    param.Add(sp);
                    names.Add(name);
                }
            }
            // Returns "@key0,@key1" for that example. When list is null or holds no non-empty item
            // this is an empty string, so callers must pass at least one key.
            return string.Join(",", names);
        }
		#endregion

		#region SelectExcalWriterInfos
		/// <summary>
		/// Returns one row for each tb_id in the comma-separated keys, with joined display names
		/// for export.
		/// </summary>
		public DataTable SelectExcalWriterInfos(string keys)
		{
            List<SqlParameter> param = new List<SqlParameter>();
            // Birth is formatted as yyyy-mm-dd text but keeps the column name tb_birth. The line
            // break inside the column list is only whitespace in the SQL.
            string sql = string.Format("Select {0} From {1} where tb_id in ({2})", ("tb_id,sl_name,tb_name,tb_sex,Convert(varchar(10),tb_birth,23)as tb_birth,tb_nation,tb_idNumber,de_name,tb_eg_school,final_deName,\r\n                            tb_fg_school,mr_name,mr_name2,fmr_name,tb_workTime,te_name,tb_state"), DataFrom(), buildInList(keys, param));
			return DataAccessHelper.SQLServerHepler.DataTable(Config.getConnectionString(), CommandType.Text, sql, param.ToArray());
		}
		#endregion

		#region setRecycle
		/// <summary>
		/// Copies the listed teachers into TeacherBasicRecycleBin and then deletes them from
		/// TeacherBasic, both inside one transaction, so either both steps take effect or neither
		/// does. It returns the number of rows copied. If any step throws, the work is rolled back,
		/// the exception is swallowed, and the value returned is 0.
		/// </summary>
		public int setRecycle(string deleteList)
		{
			// Holds the copied row count from the INSERT step, and is reset to 0 on failure.
			int reval = 0;
            using (SqlConnection conn = new SqlConnection(Config.getConnectionString()))
            {
                // Opening the connection and starting the transaction happen outside the try
                // block, so failures there reach the caller as exceptions rather than a return
                // value of 0.
                conn.Open();
                SqlTransaction tran = conn.BeginTransaction();
                try
                {
                    List<SqlParameter> param1 = new List<SqlParameter>();
                    // The copy has to run before the delete, since once the delete runs the rows
                    // are no longer in TeacherBasic to be selected.
                    string strSql1 = string.Format("INSERT INTO TeacherBasicRecycleBin([tb_id],[tb_school],[tb_name], [tb_sex], [tb_birth], [tb_nation], [tb_idNumber], [tb_entryDegree], [tb_eg_school], [tb_FinalDegree], [tb_fg_school], [tb_e_major], [tb_e_major2], [tb_f_major], [tb_workTime], [tb_title], [tb_state],[tb_note]) SELECT [tb_id],[tb_school],[tb_name], [tb_sex], [tb_birth], [tb_nation], [tb_idNumber], [tb_entryDegree], [tb_eg_school], [tb_FinalDegree], [tb_fg_school], [tb_e_major], [tb_e_major2], [tb_f_major], [tb_workTime], [tb_title], [tb_state],[tb_note] FROM TeacherBasic WHERE tb_id IN({0})", buildInList(deleteList, param1));
                    reval = DataAccessHelper.SQLServerHepler.ExecuteNonQuery(tran, CommandType.Text, strSql1, param1.ToArray());
                    // A second parameter list is built from the same input, so the DELETE gets its
                    // own SqlParameter objects, with the same @key names and values as the INSERT.
                    List<SqlParameter> param3 = new List<SqlParameter>();
                    string strSql3 = string.Format("DELETE  FROM TeacherBasic where tb_id in({0})", buildInList(deleteList, param3));
                    // Its row count is not checked. Only the INSERT's count reaches the caller.
                    DataAccessHelper.SQLServerHepler.ExecuteNonQuery(tran, CommandType.Text, strSql3, param3.ToArray());
                    // Nothing takes effect until this commit. An exception before it leads to the
                    // rollback below.
                    tran.Commit();
                }
                catch (Exception)
                {
                    tran.Rollback();
                    reval = 0;
                }
                // The return is inside the using block, so the connection is disposed after reval
                // is returned.
                return reval; 
            }
		}
		#endregion

		#region isRestoreExist 判断恢复的老师身份证号是否已存在
		/// <summary>
		/// Returns true when any recycled teacher in the comma-separated list has an ID number that
		/// a current TeacherBasic row already uses. Unlike IsExistIdNumber, this check does not
		/// look at the school.
		/// </summary>
		public bool isRestoreExistIDNumber(string restoreList)
		{
            List<SqlParameter> param = new List<SqlParameter>();
            // The inner join pairs current and recycled rows by equal ID numbers, and only the
            // recycled side is limited to the listed ids.
            string strsql = string.Format("SELECT 1 WHERE Exists(SELECT * FROM  TeacherBasic AS tr INNER JOIN TeacherBasicRecycleBin AS tbrb ON tr.tb_idNumber = tbrb.tb_idNumber where tbrb.tb_id in({0}) )", buildInList(restoreList, param));
            // No row means no clash, which the code reads as a null scalar and answers with false.
            if (DataAccessHelper.SQLServerHepler.ExecuteScalar(Config.getConnectionString(), CommandType.Text, strsql, param.ToArray()) == null)
			{
				return false;
			}
			return true;
		}
		#endregion
	}
}
