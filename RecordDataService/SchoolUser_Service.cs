/*
 * Keeps School_User accounts, each tied to a School row through ur_school. Passwords are encrypted
 * with EncryptString and the keys field before every write and before the login comparison, so the
 * column holds only encrypted values and matching is done on ciphertext. Listing and single-row
 * lookup go through the SQLDataHandler base class, which reads from a join with School so that
 * school names come back with users. The ur_login bit is flipped by ToggleLogin and read by
 * isLogin.
 */
using System;
using DataAccessHelper;
using System.Data;
using System.Data.SqlClient;
using System.Text;

namespace RecordDataService
{
    public class SchoolUser_Service : SQLDataHandler
    {
        /// <summary>
        /// Shared by DecryptPasss, Login, Insert, the password-writing Update and UpdatePassword;
        /// changing it leaves stored passwords unmatched by Login.
        /// </summary>
        private static readonly byte[] keys = {0x00, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09, 0x0A, 0x0B, 0x0C, 0x0D, 0x0E, 0x0F};

        /// <summary>
        /// Reverses the encryption applied on write, for example to show a password read through
        /// SelectEditItem or a paging query.
        /// </summary>
        public static string DecryptPasss(string pass)
        {
            return EncryptString.Decrypt(pass, keys);
        }

        /// <summary>
        /// 登录验证
        /// </summary>
        public DataRow Login(object username, object password)
        {
            SqlParameter paras_ur_username = new SqlParameter("@ur_username", SqlDbType.VarChar); paras_ur_username.Value = username;
            // The password is trimmed before encryption, as on every write, so " abc " and "abc"
            // log in alike. A null password throws NullReferenceException from ToString.
            SqlParameter paras_ur_password = new SqlParameter("@ur_password", SqlDbType.VarChar); paras_ur_password.Value = EncryptString.Encrypt(password.ToString().Trim(), keys);
            string TSql = "Select [ur_id],[ur_login],[ur_username],[ur_school] From School_User where  ur_username=@ur_username AND ur_password=@ur_password ";
            return SQLServerHepler.DataRow(Config.getConnectionString(), CommandType.Text, TSql, paras_ur_username, paras_ur_password);
        }

        /// <summary>
        /// ur_id is a caller-supplied string key, not generated by the database, and ur_cdate is
        /// also taken from the caller. Duplicate usernames are not blocked here; call
        /// isExistUserName first.
        /// </summary>
        public bool Insert(object ur_id, object ur_school, object ur_username, object ur_password, object ur_cdate, object ur_note)
        {
            string TSql = " INSERT INTO [School_User] ([ur_id], [ur_school], [ur_username], [ur_password], [ur_cdate], [ur_note]) VALUES (@ur_id, @ur_school, @ur_username, @ur_password, @ur_cdate, @ur_note)";

            SqlParameter paras_ur_id = new SqlParameter("@ur_id", SqlDbType.VarChar); paras_ur_id.Value = ur_id;

            SqlParameter paras_ur_school = new SqlParameter("@ur_school", SqlDbType.Int); paras_ur_school.Value = ur_school;

            SqlParameter paras_ur_username = new SqlParameter("@ur_username", SqlDbType.VarChar); paras_ur_username.Value = ur_username;

            SqlParameter paras_ur_password = new SqlParameter("@ur_password", SqlDbType.VarChar);
            paras_ur_password.Value = EncryptString.Encrypt(ur_password.ToString().Trim(), keys);

            SqlParameter paras_ur_cdate = new SqlParameter("@ur_cdate", SqlDbType.DateTime); paras_ur_cdate.Value = ur_cdate;

            SqlParameter paras_ur_note = new SqlParameter("@ur_note", SqlDbType.VarChar); paras_ur_note.Value = ur_note;

            if (SQLServerHepler.ExecuteNonQuery(Config.getConnectionString(), CommandType.Text, TSql, paras_ur_id, paras_ur_school, paras_ur_username, paras_ur_password, paras_ur_cdate, paras_ur_note) > 0)
            {
                return true;
            }
            else { return false; }
        }

        /// <summary>
        /// Expects the plain-text password, which is trimmed and encrypted before the write.
        /// </summary>
        public bool Update(object ur_school, object ur_username, object ur_password, object ur_note, object ur_id)
        {
            string TSql = " UPDATE [School_User] SET [ur_school] = @ur_school, [ur_username] = @ur_username, [ur_password] = @ur_password,[ur_note] = @ur_note WHERE [ur_id] = @ur_id";

            SqlParameter paras_ur_school = new SqlParameter("@ur_school", SqlDbType.Int); paras_ur_school.Value = ur_school;

            SqlParameter paras_ur_username = new SqlParameter("@ur_username", SqlDbType.VarChar); paras_ur_username.Value = ur_username;

            SqlParameter paras_ur_password = new SqlParameter("@ur_password", SqlDbType.VarChar);
            paras_ur_password.Value = EncryptString.Encrypt(ur_password.ToString().Trim(), keys);

            SqlParameter paras_ur_note = new SqlParameter("@ur_note", SqlDbType.VarChar); paras_ur_note.Value = ur_note;
            
            SqlParameter paras_ur_id = new SqlParameter("@ur_id", SqlDbType.VarChar); paras_ur_id.Value = ur_id;

            if (SQLServerHepler.ExecuteNonQuery(Config.getConnectionString(), CommandType.Text, TSql, paras_ur_school, paras_ur_username, paras_ur_password, paras_ur_note, paras_ur_id) > 0)
            {
                return true;
            }
            else { return false; }
        }

        /// <summary>
        /// Same as the overload above but leaves ur_password as it is, for edits that do not change
        /// the password.
        /// </summary>
        public bool Update(object ur_school, object ur_username,  object ur_note, object ur_id)
        {
            string TSql = " UPDATE [School_User] SET [ur_school] = @ur_school, [ur_username] = @ur_username, [ur_note] = @ur_note WHERE [ur_id] = @ur_id";

            SqlParameter paras_ur_school = new SqlParameter("@ur_school", SqlDbType.Int); paras_ur_school.Value = ur_school;

            SqlParameter paras_ur_username = new SqlParameter("@ur_username", SqlDbType.VarChar); paras_ur_username.Value = ur_username;

            SqlParameter paras_ur_note = new SqlParameter("@ur_note", SqlDbType.VarChar); paras_ur_note.Value = ur_note;

            SqlParameter paras_ur_id = new SqlParameter("@ur_id", SqlDbType.VarChar); paras_ur_id.Value = ur_id;

            if (SQLServerHepler.ExecuteNonQuery(Config.getConnectionString(), CommandType.Text, TSql, paras_ur_school, paras_ur_username, paras_ur_note, paras_ur_id) > 0)
            {
                return true;
            }
            else { return false; }
        }
        /// <summary>
        /// Counts exact matches of the username across all accounts.
        /// </summary>
        public bool isExistUserName(string username)
        {
            string tsql = "Select Count(*) From School_User where ur_username=@ur_username";
            SqlParameter paras = new SqlParameter("@ur_username", SqlDbType.VarChar); paras.Value = username;
            if (Convert.ToInt32(SQLServerHepler.ExecuteScalar(Config.getConnectionString(), CommandType.Text, tsql, paras)) > 0)
            {
                return true;
            }
            else { return false; }
        }

        /// <summary>
        /// Leaves out the account being edited, so keeping its own username is not reported as
        /// taken.
        /// </summary>
        public bool isExistUserName(string username, string editID)
        {
            string tsql = "Select Count(*) From School_User where ur_id<>@ur_id AND ur_username=@ur_username";
            SqlParameter paras1 = new SqlParameter("@ur_username", SqlDbType.VarChar); paras1.Value = username;
            SqlParameter paras = new SqlParameter("@ur_id", SqlDbType.VarChar); paras.Value = editID;
            if (Convert.ToInt32(SQLServerHepler.ExecuteScalar(Config.getConnectionString(), CommandType.Text, tsql, paras, paras1)) > 0)
            {
                return true;
            }
            else { return false; }
        }

        #region DataBase-Config

        protected override string ConnectionString()
        {
            return Config.getConnectionString();

        }

        /// <summary>
        /// The inner join means a user whose ur_school has no matching School row does not appear
        /// in paged or queried lists.
        /// </summary>
        protected override string DataFrom()
        {
            return "School_User as su inner join School as sl on su.ur_school = sl.sl_id ";
        }

        protected override string DataKey()
        {
            return "ur_id";
        }

        protected override string DataTableName()
        {
            return "School_User";
        }

        /// <summary>
        /// Includes ur_password, so SelectEditItem returns the encrypted value; pass it through
        /// DecryptPasss to show it.
        /// </summary>
        protected override string EditColumns()
        {
            return "[ur_School], [ur_username], [ur_password],[ur_note]";
        }
        #endregion
        
        /// <summary>
        /// The key is VarChar here, in line with the string ur_id used by every statement in this
        /// class.
        /// </summary>
        protected override System.Data.SqlDbType KeyType()
        {
            return SqlDbType.VarChar;
        }

        /// <summary>
        /// Takes pageindex before pagesize. PageInfo gets a descending order string first, the
        /// reverse of the category service, and the view is sorted newest ur_cdate first with ur_id
        /// as tie-breaker.
        /// </summary>
        public DataTable Pageing(int pageindex, int pagesize, out int count)
        {
            DataTable dt= PageInfo(pageindex, pagesize, "[ur_id], [sl_name], [ur_username], [ur_password],[ur_login], [ur_cdate], [ur_note]", "ur_cdate desc ,ur_id desc ", "ur_cdate ,ur_id ", out count);
            if (dt.Rows.Count > 0)
            {
                dt.DefaultView.Sort ="ur_cdate desc ,ur_id desc";
            }
            return dt;
        }

        public DataTable Query(string ur_School, string username, int pageindex, int pagesize, out int count)
        {
            // Each filter fills its own fixed slot, school at 0 and username at 1, so an unused
            // filter leaves its slot empty.
            SqlParameter[] paras = new SqlParameter[2];
            StringBuilder strW = new StringBuilder();
            // Only an empty string turns a filter off.
            if (ur_School!=string.Empty)
            {
                strW.Append("sl_id = @sl_id AND ");
                SqlParameter paras_sl_id = new SqlParameter("@sl_id", SqlDbType.Int);
                paras_sl_id.Value = ur_School;
                paras[0] = paras_sl_id;
            }
            if (username!=string.Empty)
            {
                strW.Append("ur_username like @ur_username AND ");
                SqlParameter paras_ur_username = new SqlParameter("@ur_username", SqlDbType.VarChar);
                paras_ur_username.Value = string.Format("%{0}%",username);
                paras[1] = paras_ur_username;
            }

            // Drops the trailing "AND " (four characters). With both filters, "sl_id = @sl_id AND
            // ur_username like @ur_username AND " becomes "sl_id = @sl_id AND ur_username like
            // @ur_username ". With neither, the where clause is empty.
            string strWhere = strW.Length > 0 ? strW.Remove(strW.Length - 4, 4).ToString() : string.Empty;

            // Uses the same columns and ordering as Pageing, so both results can bind to the same
            // grid.
            DataTable dt = PageInfo(pageindex, pagesize, "[ur_id], [sl_name], [ur_username], [ur_password],[ur_login],[ur_cdate], [ur_note]", "ur_cdate desc ,ur_id desc ", "ur_cdate ,ur_id ", strWhere, paras, out count);
            if (dt.Rows.Count > 0)
            {
                dt.DefaultView.Sort = "ur_cdate desc ,ur_id desc  ";
            }
            return dt;

        }

        public DataRow SelectEditItem(string editID)
        {
            return SelectItem(editID, EditColumns());
        }

        /// <summary>
        /// NOT on the bit flips ur_login between 0 and 1; a NULL value stays NULL and isLogin then
        /// returns false. Returns false when no row has that ur_id.
        /// </summary>
        public bool ToggleLogin(string ur_id)
        {
            string tsql = "Update School_User set ur_login=~(Select ur_login From School_User where ur_id=@ur_id ) where ur_id=@ur_id ";
            SqlParameter paras = new SqlParameter("@ur_id", SqlDbType.VarChar); paras.Value = ur_id;
            if (SQLServerHepler.ExecuteNonQuery(Config.getConnectionString(), CommandType.Text, tsql, paras) > 0)
            {
                return true;
            }
            else { return false; }
        }

        /// <summary>
        /// 判断是否已登录
        /// </summary>
        /// <param name="userid">用户编号</param>
        public bool isLogin(string userid)
        {
            // True only when the row exists and ur_login is exactly 1.
            string tsql = "Select Count(*) From School_User where ur_id=@ur_id AND ur_login=1";
            SqlParameter paras = new SqlParameter("@ur_id", SqlDbType.VarChar); paras.Value = userid;
            if (Convert.ToInt32(SQLServerHepler.ExecuteScalar(Config.getConnectionString(), CommandType.Text, tsql, paras)) > 0)
            {
                return true;
            }
            else { return false; }
        }

        /// <summary>
        /// Rewrites both username and password in one statement. The new password is trimmed and
        /// encrypted with the shared keys, and a null newPassword throws before any query runs.
        /// </summary>
        public bool UpdatePassword(string newPassword,string username,string ur_id)
        {
            string TSql = " UPDATE [School_User] SET [ur_username] = @ur_username, [ur_password] = @ur_password WHERE [ur_id] = @ur_id";

            SqlParameter paras_ur_username = new SqlParameter("@ur_username", SqlDbType.VarChar); paras_ur_username.Value = username;

            SqlParameter paras_ur_password = new SqlParameter("@ur_password", SqlDbType.VarChar);
            paras_ur_password.Value = EncryptString.Encrypt(newPassword.Trim(), keys);
 
            SqlParameter paras_ur_id = new SqlParameter("@ur_id", SqlDbType.VarChar); paras_ur_id.Value = ur_id;

            if (SQLServerHepler.ExecuteNonQuery(Config.getConnectionString(), CommandType.Text, TSql,  paras_ur_username, paras_ur_password, paras_ur_id) > 0)
            {
                return true;
            }
            else { return false; }
        }
    }
}
