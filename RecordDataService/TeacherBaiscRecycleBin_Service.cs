/*
 * Lists, shows and restores teacher records held in the TeacherBasicRecycleBin table. DataFrom
 * joins the bin to its title, degree, major and school lookups for display, and SQLDataHandler
 * pages over that source with the string key tb_id. A restore copies the chosen rows back into
 * TeacherBasic and removes them from the bin inside one transaction, so a failure leaves both
 * tables as they were.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Data.SqlClient;
using DataAccessHelper;

namespace RecordDataService
{
    public class TeacherBaiscRecycleBin_Service : SQLDataHandler
    {

        protected override string ConnectionString()
        {
            return Config.getConnectionString();
        }

        protected override string DataFrom()
        {
            // Left outer joins keep a binned teacher in the list even when a lookup id is empty or
            // no longer exists. Degree and Major are joined more than once through subqueries that
            // rename their columns, so the entry and final degrees (de_name, final_deName) and the
            // three majors (mr_name, mr_name2, fmr_name) stay distinct.
            return @"((((((TeacherBasicRecycleBin as basic left outer join Title as title on basic.tb_title = title.te_id) 
                    left outer join Degree as de1 on  basic.tb_entryDegree = de1.de_id)
                    left outer join (Select de_id as final_deid, de_name as final_deName  From Degree) as de2 on basic.tb_FinalDegree = de2.final_deid)
                    left outer join Major as major1 on basic.tb_e_major  =major1.mr_id)
                    left outer join (Select mr_id as mr_id2,mr_name as mr_name2 From Major) as major2 on basic.tb_e_major2 = major2.mr_id2)
                    left outer join (Select mr_id as fmr_id,mr_name as fmr_name From Major) as fmajor on basic.tb_f_major = fmajor.fmr_id)
                    left outer join  School as sl on basic.tb_school = sl.sl_id
                ";
        }

        protected override string DataKey()
        {
            return "tb_id";
        }

        protected override string DataTableName()
        {
            return "TeacherBasicRecycleBin";
        }

        protected override string EditColumns()
        {
            return null;
        }

        protected override SqlDbType KeyType()
        {
            return SqlDbType.VarChar;
        }

        /// <summary>
        /// 分页记录
        /// </summary>
        /// <param name="pagesize"></param>
        /// <param name="pageindex"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public DataTable Paging(int pagesize, int pageindex, out int count)
        {
            DataTable table = PageInfo(pageindex, pagesize, "tb_id,sl_name,tb_name,tb_sex,tb_birth,tb_nation,tb_idNumber,de_name,tb_eg_school,final_deName,tb_fg_school,mr_name,mr_name2,fmr_name,tb_workTime,te_name,tb_state,tb_rdate", "tb_rdate desc ,tb_id desc ", "tb_rdate ,tb_id "
                , out count);
            if (table.Rows.Count > 0)
            {
                // Shows the most recent deletion first; only the view is sorted, and an empty page
                // is left as it is.
                table.DefaultView.Sort = "tb_rdate desc ,tb_id desc";
            }
            return table;
        }

        public DataRow SelectLookItem(string tbid)
        {
            // Selects tb_note instead of tb_rdate, from the same joined source the list uses.
            string sql = string.Format("Select {0} From {1} where tb_id=@tb_id", "tb_id,sl_name,tb_name,tb_sex,tb_birth,tb_nation,tb_idNumber,de_name,tb_eg_school,final_deName,tb_fg_school,mr_name,mr_name2,fmr_name,tb_workTime,te_name,tb_state,tb_note", DataFrom());
            SqlParameter p = new SqlParameter("@tb_id", SqlDbType.VarChar) { Value = tbid };
            return SQLServerHepler.DataRow(Config.getConnectionString(), CommandType.Text, sql,p);
        }
        /// <summary>
        /// 还原记录
        /// </summary>
        /// <param name="restoreList"></param>
        /// <returns></returns>
        public int setRestore(string restoreList)
        {
            int re = 0;
            using (SqlConnection conn = new SqlConnection(Config.getConnectionString()))
            {
                conn.Open();
                SqlTransaction sqlTrans = conn.BeginTransaction();
                try
                {
                    List<SqlParameter> i_params = new List<SqlParameter>();
                    // Quoted items are unwrapped, so "'a1','O''B'" becomes the values a1 and O'B,
                    // bound as @tb_id0 and @tb_id1.
                    string i_list = SqlInList.Build(restoreList, "@tb_id", SqlDbType.VarChar, i_params);
                    string sql = string.Format(@"INSERT INTO TeacherBasic([tb_id],[tb_school],[tb_name], [tb_sex], [tb_birth], [tb_nation], [tb_idNumber], [tb_entryDegree], [tb_eg_school], [tb_FinalDegree], [tb_fg_school], [tb_e_major], [tb_e_major2], [tb_f_major], [tb_workTime], [tb_title], [tb_state],[tb_note])
                SELECT [tb_id],[tb_school],[tb_name], [tb_sex], [tb_birth], [tb_nation], [tb_idNumber], [tb_entryDegree], [tb_eg_school], [tb_FinalDegree], [tb_fg_school], [tb_e_major], [tb_e_major2], [tb_f_major], [tb_workTime], [tb_title], [tb_state],[tb_note] FROM TeacherBasicRecycleBin WHERE tb_id IN({0})", i_list);
                    // re holds the number of rows copied; ids not found in the bin are skipped by
                    // the SELECT, so re can be smaller than the list. tb_rdate is not copied back.
                    re = SQLServerHepler.ExecuteNonQuery(sqlTrans, CommandType.Text, sql, i_params.ToArray());
                    List<SqlParameter> d_params = new List<SqlParameter>();
                    // The delete gets its own parameter set because one SqlParameter can belong to
                    // only one command's collection at a time.
                    string d_list = SqlInList.Build(restoreList, "@tb_id", SqlDbType.VarChar, d_params);
                   string d_sql=string.Format("DELETE  FROM TeacherBasicRecycleBin where tb_id in({0})", d_list);
                   // The delete runs only after the insert, so a failing insert reaches the catch
                   // before any row leaves the bin.
                   SQLServerHepler.ExecuteNonQuery(sqlTrans, CommandType.Text, d_sql, d_params.ToArray());

                   sqlTrans.Commit();

                }
                catch (Exception)
                {
                    // Any error rolls back both statements and is reported as 0 restored rows, the
                    // same result an empty list gives.
                    sqlTrans.Rollback();
                    re = 0;
                }
                return re;

            }
        }
    }
}
