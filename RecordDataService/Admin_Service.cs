/*
 * Runs the admin table's data operations: account inserts, note, password and username updates,
 * login lookup, existence checks, paged listing, deletion, an islogin toggle and a lookup by
 * phone. Most public methods build parameterized SQL, get the connection string from
 * Config.getConnectionString and run both through SQLServerHepler, turning the outcome into a
 * bool, DataRow or DataTable. Every password written or compared is trimmed, lower-cased and
 * MD5-hashed with FormsAuthentication.HashPasswordForStoringInConfigFile, so Login matches only
 * rows written through these steps. The protected overrides describe the table, key and key type
 * to the SQLDataHandler base class used by Pageing and SelectEditItem.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web.Security;
using DataAccessHelper;

namespace RecordDataService
{
    /// <summary>
    /// Admin_Service 的摘要说明
    /// </summary>
    public class Admin_Service : SQLDataHandler
    {
        /// <summary>
        /// 返回是否插入成功
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="adminName"></param>
        /// <param name="note"></param>
        /// <param name="islogin"></param>
        /// <param name="isSystemAdmin"></param>
        /// <param name="cdate"></param>
        /// <returns></returns>
        public bool Insert(object username, object password, object adminName, object note, object islogin, object isSystemAdmin, object cdate)
        {
            // Values are bound through named parameters, so the order in which the SqlParameter
            // objects are passed below does not have to match the column order in this text.
            string sql = @" INSERT INTO [admin] ([username], [password], [adminName], [note], [islogin], [isSystemAdmin], [cdate]) VALUES (@username, @password, @adminName, @note, @islogin, @isSystemAdmin, @cdate)";

            SqlParameter para_username = new SqlParameter("@username", SqlDbType.VarChar);
            para_username.Value = username;
            SqlParameter para_password = new SqlParameter("@password", SqlDbType.VarChar);
            // The stored value is the MD5 hex of the trimmed, lower-cased text, so " Secret " and
            // "secret" give the same hash. Login applies the same steps, and changing them here
            // alone would stop new accounts from logging in. A null password throws at ToString
            // before any SQL runs.
            para_password.Value = FormsAuthentication.HashPasswordForStoringInConfigFile(password.ToString().Trim().ToLower(), "MD5");
            SqlParameter para_adminName = new SqlParameter("@adminName", SqlDbType.VarChar);
            para_adminName.Value = adminName;
            SqlParameter para_note = new SqlParameter("@note", SqlDbType.VarChar);
            para_note.Value = note;
            SqlParameter para_islogin = new SqlParameter("@islogin", SqlDbType.Bit);
            para_islogin.Value = islogin;
            SqlParameter para_isSystemAdmin = new SqlParameter("@isSystemAdmin", SqlDbType.Bit);
            para_isSystemAdmin.Value = isSystemAdmin;
            SqlParameter para_cdate = new SqlParameter("@cdate", SqlDbType.DateTime);
            para_cdate.Value = cdate;
            // The helper's return is compared with zero: any positive count reports success, and
            // zero reports failure.
            if (SQLServerHepler.ExecuteNonQuery(Config.getConnectionString(), CommandType.Text, sql, para_username, para_password, para_adminName, para_note, para_islogin, para_isSystemAdmin, para_cdate) > 0)
            {
                //已成功添加至数据库
                return true;
            }
            else
            {
                return false;
            }
        }




        /// <summary>
        /// 返回是否插入成功
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="adminName"></param>
        /// <param name="note"></param>
        /// <param name="islogin"></param>
        /// <param name="isSystemAdmin"></param>
        /// <param name="cdate"></param>
        /// <returns></returns>
        public bool Insert(object username, object password, object answer, object question, object phone, object adminName, object note, object islogin, object isSystemAdmin, object cdate)
        {
            // This overload also fills answer, question and phone. Apart from those three columns
            // it writes the same values, with the same password treatment, as the shorter Insert.
            string sql = @" INSERT INTO [admin] ([username], [password], [adminName], [note], [islogin], [isSystemAdmin],[answer],[question],[phone], [cdate]) VALUES (@username, @password, @adminName, @note, @islogin, @isSystemAdmin,@answer,@question,@phone, @cdate)";

            SqlParameter para_username = new SqlParameter("@username", SqlDbType.VarChar);
            para_username.Value = username;
            SqlParameter para_password = new SqlParameter("@password", SqlDbType.VarChar);
            para_password.Value = FormsAuthentication.HashPasswordForStoringInConfigFile(password.ToString().Trim().ToLower(), "MD5");
            SqlParameter para_adminName = new SqlParameter("@adminName", SqlDbType.VarChar);
            para_adminName.Value = adminName;
            SqlParameter para_note = new SqlParameter("@note", SqlDbType.VarChar);
            para_note.Value = note;
            SqlParameter para_islogin = new SqlParameter("@islogin", SqlDbType.Bit);
            para_islogin.Value = islogin;
            SqlParameter para_isSystemAdmin = new SqlParameter("@isSystemAdmin", SqlDbType.Bit);
            para_isSystemAdmin.Value = isSystemAdmin;
            SqlParameter para_cdate = new SqlParameter("@cdate", SqlDbType.DateTime);
            para_cdate.Value = cdate;

            // The three extra columns are bound as NVarChar, while the other text columns in this
            // method are VarChar.
            SqlParameter para_answer = new SqlParameter("@answer", SqlDbType.NVarChar);
            para_answer.Value = answer;

            SqlParameter para_question = new SqlParameter("@question", SqlDbType.NVarChar);
            para_question.Value = question;

            SqlParameter para_phone = new SqlParameter("@phone", SqlDbType.NVarChar);
            para_phone.Value = phone;

            if (SQLServerHepler.ExecuteNonQuery(Config.getConnectionString(), CommandType.Text, sql, para_username, para_password, para_adminName, para_note, para_islogin, para_isSystemAdmin, para_answer, para_question, para_phone, para_cdate) > 0)
            {
                //已成功添加至数据库
                return true;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// 执行更新存在的数据行，返回是否更新成功
        /// </summary>
        /// <param name="note"></param>
        /// <param name="username"></param>
        /// <returns></returns>
        public bool Update(object note, object username)
        {
            // Only the note column changes. If no row has this username, nothing is updated and
            // the method returns false.
            string sql = @" UPDATE [admin] SET [note] = @note WHERE [username] = @username";

            SqlParameter para_note = new SqlParameter("@note", SqlDbType.VarChar);
            para_note.Value = note;
            SqlParameter para_username = new SqlParameter("@username", SqlDbType.VarChar);
            para_username.Value = username;
            if (SQLServerHepler.ExecuteNonQuery(Config.getConnectionString(), CommandType.Text, sql, para_note, para_username) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// 执行更新存在的数据行，返回是否更新成功
        /// </summary>
        /// <param name="note"></param>
        /// <param name="username"></param>
        /// <returns></returns>
        public bool Update(object password, object note, object username)
        {
            string sql = @" UPDATE [admin] SET [password]=@password,[note] = @note WHERE [username] = @username";

            SqlParameter para_note = new SqlParameter("@note", SqlDbType.VarChar);
            para_note.Value = note;
            SqlParameter para_username = new SqlParameter("@username", SqlDbType.VarChar);
            para_username.Value = username;

            SqlParameter para_password = new SqlParameter("@password", SqlDbType.VarChar);
            // The caller passes the plain new password. It is normalized and hashed here exactly
            // as in Insert, so a later Login with the same text matches.
            para_password.Value = FormsAuthentication.HashPasswordForStoringInConfigFile(password.ToString().Trim().ToLower(), "MD5");

            if (SQLServerHepler.ExecuteNonQuery(Config.getConnectionString(), CommandType.Text, sql, para_password, para_note, para_username) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// 执行更新存在的数据行，返回是否更新成功
        /// </summary>
        /// <param name="password"></param>
        /// <param name="username"></param>
        /// <returns></returns>
        public bool UpdateUserPass(object password, object username, object key)
        {
            // key is the current username and username is the new one, so one statement both
            // renames the account and replaces its password. For example, key "alice" with
            // username "bob" turns the alice row into bob with the new hash.
            // isExistUserName(username, key) answers whether the new name is already taken by
            // another row.
            string sql = @" UPDATE [admin] SET [password]=@password,[username] = @username WHERE [username] = @key";

            SqlParameter para_username = new SqlParameter("@username", SqlDbType.VarChar);
            para_username.Value = username;

            SqlParameter para_password = new SqlParameter("@password", SqlDbType.VarChar);
            para_password.Value = FormsAuthentication.HashPasswordForStoringInConfigFile(password.ToString().Trim().ToLower(), "MD5");

            SqlParameter para_key = new SqlParameter("@key", SqlDbType.VarChar);
            para_key.Value = key;

            if (SQLServerHepler.ExecuteNonQuery(Config.getConnectionString(), CommandType.Text, sql, para_password, para_username, para_key) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// 执行登陆操作，返回登陆用户信息
        /// </summary>
        /// <param name="SysUserUser"></param>
        /// <param name="SysUserPass"></param>
        /// <returns></returns>
        public DataRow Login(object SysUserUser, object SysUserPass)
        {
            // Only these four columns come back, so the password hash never leaves the database
            // through this method.
            string sql = @"SELECT [username], [isSystemAdmin],[islogin],[adminName] FROM [admin] where [username]=@username AND [password]=@password";

            SqlParameter para_username = new SqlParameter("@username", SqlDbType.NVarChar);
            // The username is trimmed and lower-cased before matching, and the password goes
            // through the same hash as when it was stored.
            para_username.Value = SysUserUser.ToString().Trim().ToLower();

            SqlParameter para_password = new SqlParameter("@password", SqlDbType.NVarChar);
            para_password.Value = FormsAuthentication.HashPasswordForStoringInConfigFile(SysUserPass.ToString().Trim().ToLower(), "MD5");
            DataTable dt = SQLServerHepler.DataTable(Config.getConnectionString(), CommandType.Text, sql, para_username, para_password);
            if (dt.Rows.Count > 0)
            {
                // When several rows match, only the first is returned.
                return dt.Rows[0];
            }
            else
            {
                // null means no row has this username and password pair; callers must check for it
                // before reading columns.
                return null;
            }
        }

        /// <summary>
        /// 更改密码是否成功
        /// </summary>
        /// <param name="newPassword"></param>
        /// <param name="username"></param>
        /// <returns></returns>
        public bool UpdatePassword(string newPassword, string username)
        {
            string sql = @" UPDATE [admin] SET [password] = @password WHERE [username] = @username";

            SqlParameter para_username = new SqlParameter("@username", SqlDbType.NVarChar);
            // Both arguments are strings and are trimmed here, so a null username or newPassword
            // throws before the update runs.
            para_username.Value = username.Trim().ToLower();
            SqlParameter para_password = new SqlParameter("@password", SqlDbType.NVarChar);
            para_password.Value = FormsAuthentication.HashPasswordForStoringInConfigFile(newPassword.Trim().ToLower(), "MD5");

            if (SQLServerHepler.ExecuteNonQuery(Config.getConnectionString(), CommandType.Text, sql, para_password, para_username) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// 是否已经登陆
        /// </summary>
        /// <param name="sysUser"></param>
        /// <returns></returns>
        public bool isLogin(object sysUser)
        {
            // Only the existence of the username is counted. The islogin column is not read, so
            // any existing admin gives true whatever its flag holds.
            string sql = "Select Count(*) From admin where [username]=@username";
            SqlParameter para_username = new SqlParameter("@username", SqlDbType.NVarChar);
            para_username.Value = sysUser;

            if (Convert.ToInt32(SQLServerHepler.ExecuteScalar(Config.getConnectionString(), CommandType.Text, sql, para_username)) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 是否存在此用户
        /// </summary>
        /// <param name="username"></param>
        /// <returns></returns>
        public bool isExistUserName(string username)
        {
            // The outer SELECT yields one row holding 1 when a match exists and no row otherwise,
            // which the null check below turns into true or false.
            string sql = "Select 1  where exists (Select * From admin where username=@username )";
            SqlParameter para_username = new SqlParameter("@username", SqlDbType.VarChar);
            para_username.Value = username;

            if (SQLServerHepler.ExecuteScalar(Config.getConnectionString(), CommandType.Text, sql, para_username) != null)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 是否存在此用户
        /// </summary>
        /// <param name="username"></param>
        /// <returns></returns>
        public bool isExistUserName(string username, string key)
        {
            // key is the name the edited row has now, so that row is left out of the check. With
            // key "alice", username "alice" gives false, while username "bob" gives true when
            // another row is bob.
            string sql = "Select 1 where exists (Select * From admin where username=@username AND username<>@key )";
            SqlParameter para_username = new SqlParameter("@username", SqlDbType.VarChar);
            para_username.Value = username;

            SqlParameter para_key = new SqlParameter("@key", SqlDbType.VarChar);
            para_key.Value = key;

            if (SQLServerHepler.ExecuteScalar(Config.getConnectionString(), CommandType.Text, sql, para_username, para_key) != null)
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// 根据分页返回指定数据
        /// </summary>
        /// <param name="pagesize"></param>
        /// <param name="pageindex"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public DataTable Pageing(int pageindex, int pagesize, out int count)
        {
            SqlParameter[] param = new SqlParameter[1];

            SqlParameter para_isSystemAdmin = new SqlParameter("@isSystemAdmin", SqlDbType.Bit);
            // The filter binds false, so only rows that are not system administrators are listed.
            para_isSystemAdmin.Value = false;

            param[0] = para_isSystemAdmin;

            // PageInfo receives the page index and size, the column list, two orderings in
            // opposite directions, the filter text and its parameters, and it fills count through
            // the out argument. The filter names @isSystemAdmin, so the parameter in param must
            // use the same name.
            DataTable dt = PageInfo(pageindex, pagesize, "[username], [adminName], [note], [islogin], [cdate]", "cdate desc, username desc ",
                "cdate,username ", "[isSystemAdmin]=@isSystemAdmin", param, out  count);
            if (dt.Rows.Count > 0)
            {
                // Only the DefaultView is sorted and the rows of dt keep their order, so consumers
                // see cdate and then username descending only when they read through the view.
                dt.DefaultView.Sort = "cdate desc,username desc";
            }
            return dt;
        }

        /// <summary>
        /// 根据username删除用户信息
        /// </summary>
        /// <param name="username"></param>
        /// <returns></returns>
        public bool DeleteUser(string user)
        {
            // Deleting a username that does not exist affects no row and returns false.
            string sql = "Delete From admin where [username]=@username ";
            SqlParameter para_username = new SqlParameter("@username", SqlDbType.VarChar);
            para_username.Value = user;
            if (SQLServerHepler.ExecuteNonQuery(Config.getConnectionString(), CommandType.Text, sql, para_username) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        #region 以下为抽象类必须实现的方法


        /// <summary>
        /// These overrides tell the SQLDataHandler base class which connection, table, key column
        /// and key type to use. They must stay in step with the literal table and column names in
        /// this class's own SQL.
        /// </summary>
        protected override string ConnectionString()
        {
            return Config.getConnectionString();

        }

        protected override string DataFrom()
        {
            return "admin";
        }

        protected override string DataKey()
        {
            return "username";
        }

        protected override string DataTableName()
        {
            return "admin";
        }

        protected override string EditColumns()
        {
            // Only note is editable, matching Update(note, username), which writes that one field.
            return "[note]";
        }

        protected override SqlDbType KeyType()
        {
            return SqlDbType.VarChar;
        }

        #endregion
        /// <summary>
        /// 返回编辑的数据信息
        /// </summary>
        /// <param name="editID"></param>
        /// <returns></returns>
        public DataRow SelectEditItem(string editID)
        {
            // Passes editID with the EditColumns list to the base class's SelectItem, whose
            // DataKey and KeyType here are username and VarChar.
            return SelectItem(editID, EditColumns());
        }

        public bool ToggleLogin(string username)
        {

            // ~ is bitwise NOT, which turns a bit value of 0 into 1 and 1 into 0, with the
            // subquery supplying the current value of the same row. A NULL flag stays NULL, and an
            // unknown username updates nothing and returns false.
            string sql = "Update admin set islogin=~(Select islogin From admin where username=@username ) where username=@username ";
            SqlParameter para_username = new SqlParameter("@username", SqlDbType.VarChar);
            para_username.Value = username;
            if (SQLServerHepler.ExecuteNonQuery(Config.getConnectionString(), CommandType.Text, sql, para_username) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }



        public DataRow GetPhoneModel(string phone)
        {
            // SELECT * returns every column of the matched row, so callers also receive the
            // password hash column.
            string sql = @"SELECT * FROM [admin] where [phone]=@phone";

            SqlParameter para_phone = new SqlParameter("@phone", SqlDbType.NVarChar);
            para_phone.Value = phone;

            // The helper's DataRow result is returned directly, without the row-count check that
            // Login makes.
            return SQLServerHepler.DataRow(Config.getConnectionString(), CommandType.Text, sql, para_phone);
        }

    }
}
