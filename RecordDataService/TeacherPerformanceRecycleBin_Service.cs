/*
 * Lists and restores exam performance records held in TeacherPerformanceRecycleBin. Paging comes
 * from SQLDataHandler, which this class feeds through its overrides for the source, the key tp_id
 * and the key type. A restore copies the chosen rows into TeacherPerformance and deletes them from
 * the bin in one transaction. It returns the number of rows copied, or 0 on any error.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Data.SqlClient;
using DataAccessHelper;

namespace RecordDataService
{
    public class TeacherPerformanceRecycleBin_Service : SQLDataHandler
    {

        protected override string ConnectionString()
        {
            return Config.getConnectionString();
        }

        protected override string DataFrom()
        {
            // Inner joins drop a binned record from the list when any of its lookups is missing,
            // including a teacher that is not in TeacherBasic.
            return @"(((((((TeacherPerformanceRecycleBin tp inner join TeacherBasic as tbaisc on tp.tp_tbid = tbaisc.tb_id)
                    inner join School_Year as sy  on tp.tp_syid = sy.sy_id)
                    inner join Term as tm on tp.tp_term = tm.tm_id)
                    inner join School as sl on tp_slid=sl.sl_id)
                    inner join School_Classify as sc on tp.tp_scid = sc.sc_id)
                    inner join Grade as ge on tp.tp_geid = ge.ge_id)
                    inner join Subject as st on tp.tp_stid = st.st_id)
                    inner join Exam_Type as et on tp.tp_etid = et.et_id";
        }

        protected override string DataKey()
        {
            return "tp_id";
        }

        protected override string DataTableName()
        {
            return "TeacherPerformanceRecycleBin";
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
            DataTable table = PageInfo(pageindex, pagesize, "tp_id, tb_name,sy_name,tm_name,sl_name,sc_name,ge_name,tp_class,tp_studNumber,st_name,tp_avg,tp_pass,tp_er,et_name,tp_idate,tp_user,tp_rdate", "tp_rdate desc,tp_id desc", "tp_rdate,tp_id"
                , out count);
            if (table.Rows.Count > 0)
            {
                // Shows the most recent deletion first; only DefaultView is sorted, and an empty
                // page is left as it is.
                table.DefaultView.Sort = "tp_rdate desc,tp_id desc";
            }
            return table;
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
                    // For "'p1','p2'" this gives @tp_id0,@tp_id1 bound to p1 and p2; an empty list
                    // gives IN(NULL), so nothing is copied and re stays 0.
                    string i_list = SqlInList.Build(restoreList, "@tp_id", SqlDbType.VarChar, i_params);
                    string sql = string.Format(@"INSERT INTO TeacherPerformance
                    (tp_id,tp_tbid,tp_syid,tp_term,tp_slid,tp_scid,tp_geid,tp_class,tp_studNumber,tp_stid,tp_avg,tp_pass,tp_er,tp_etid,tp_idate,tp_user)
                    SELECT tp_id,tp_tbid,tp_syid,tp_term,tp_slid,tp_scid,tp_geid,tp_class,tp_studNumber,tp_stid,tp_avg,tp_pass,tp_er,tp_etid,tp_idate,tp_user
                    FROM TeacherPerformanceRecycleBin WHERE tp_id IN({0})", i_list);
                    // tp_rdate is not copied; the insert lists sixteen columns, and re counts the
                    // rows it added.
                    re = SQLServerHepler.ExecuteNonQuery(sqlTrans, CommandType.Text, sql, i_params.ToArray());
                    List<SqlParameter> d_params = new List<SqlParameter>();
                    // A new parameter set again, since the insert's command already holds the
                    // first set.
                    string d_list = SqlInList.Build(restoreList, "@tp_id", SqlDbType.VarChar, d_params);
                    string d_sql = string.Format("DELETE  FROM TeacherPerformanceRecycleBin where tp_id in({0})", d_list);
                    SQLServerHepler.ExecuteNonQuery(sqlTrans, CommandType.Text, d_sql, d_params.ToArray());

                    sqlTrans.Commit();

                }
                catch (Exception)
                {
                    // The rollback undoes the insert too, so a failed delete cannot leave a record
                    // in both tables.
                    sqlTrans.Rollback();
                    re = 0;
                }
                return re;

            }
        }
    }
}
