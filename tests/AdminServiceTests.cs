/*
 * Drives the admin account service and the sign-in checks against a live SQL Server database, with
 * fresh names from TestEnvironment.Unique in each test. One test runs every Admin_Service call on
 * a single account in order, because each step relies on the state the one before left. Another
 * signs in through encrypted cookies and then changes the database under them. The last two check
 * the paging arithmetic and that work done inside a rolled-back transaction leaves no row.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using RecordDataService;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// L1, L19 and L20 against the SQL Server stand-in, and the rules the data jobs rest on.
    /// </summary>
    [Collection("Site")]
    public class AdminServiceTests
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, so every test gets its own service
        /// object and no state is shared through this field.
        /// </summary>
        private readonly Admin_Service admins = new Admin_Service();

        [Fact]
        public void AdminAccounts_EveryCall()
        {
            // The next assertion needs this name to be absent before the insert, so every run must
            // get a name not yet in the table.
            string user = TestEnvironment.Unique("adm");
            Assert.False(admins.isExistUserName(user));
            Assert.True(admins.Insert(user, "Secret1", "王校长", "", true, false, DateTime.Now));
            Assert.True(admins.isExistUserName(user));
            Assert.True(admins.isLogin(user));

            // Upper-casing the user name, and padding and lower-casing the password, still signs
            // in. The test therefore expects Login to match user names regardless of case and to
            // compare the password trimmed and case-insensitively; a wrong password gives null,
            // not an exception.
            DataRow row = admins.Login(user.ToUpper(), " secret1 ");
            Assert.Equal("王校长", row["adminName"]);
            Assert.True((bool)row["islogin"]);
            Assert.Null(admins.Login(user, "wrong"));

            // The two-argument Update changes only the note, while the three-argument form also
            // replaces the password, which the next Login checks in lower case.
            Assert.True(admins.Update("说明", user));
            Assert.Equal("说明", admins.SelectEditItem(user)["note"]);
            Assert.True(admins.Update("Secret2", "说明2", user));
            Assert.NotNull(admins.Login(user, "secret2"));
            Assert.True(admins.UpdatePassword("Secret3", user));
            Assert.NotNull(admins.Login(user, "secret3"));

            // ToggleLogin flips islogin on each call, so two calls bring it back to true. Login
            // still returns the row while the flag is false, so refusing a disabled account is
            // left to whoever reads islogin.
            Assert.True(admins.ToggleLogin(user));
            Assert.False((bool)admins.Login(user, "secret3")["islogin"]);
            Assert.True(admins.ToggleLogin(user));
            Assert.True((bool)admins.Login(user, "secret3")["islogin"]);

            int count;
            // Count can equal the rows returned only while every listed account fits on the one
            // page these arguments ask for.
            DataTable page = admins.Pageing(1, 1000, out count);
            Assert.Contains(user, TestEnvironment.Column(page, "username"));
            Assert.Equal(count, page.Rows.Count);

            string phoneUser = TestEnvironment.Unique("adm");
            string phone = TestEnvironment.Unique("139");
            // This longer Insert overload also stores a phone number, which GetPhoneModel looks
            // up, giving null for an unknown number. Accounts added through it are expected to
            // stay out of the Pageing listing.
            Assert.True(admins.Insert(phoneUser, "pw", "答案", "问题", phone, "管理员", "", true, true, DateTime.Now));
            Assert.Equal(phoneUser, admins.GetPhoneModel(phone)["username"]);
            Assert.Null(admins.GetPhoneModel("no such phone"));
            Assert.DoesNotContain(phoneUser, TestEnvironment.Column(admins.Pageing(1, 1000, out count), "username"));

            string renamed = TestEnvironment.Unique("adm");
            // UpdateUserPass renames the account and sets a new password in one call. The
            // two-argument isExistUserName leaves out the account named second: the new name does
            // not clash with itself but does clash when another account is left out.
            Assert.True(admins.UpdateUserPass("NewPass", renamed, phoneUser));
            Assert.NotNull(admins.Login(renamed, "newpass"));
            Assert.False(admins.isExistUserName(renamed, renamed));
            Assert.True(admins.isExistUserName(renamed, user));

            // DeleteUser gives true only when a row went, so a second delete of the same name
            // gives false.
            Assert.True(admins.DeleteUser(renamed));
            Assert.False(admins.isExistUserName(renamed));
            Assert.False(admins.DeleteUser(renamed));
        }

        [Fact]
        public void SignInChecks_FollowTheCookies()
        {
            string user = TestEnvironment.Unique("adm");
            admins.Insert(user, "pw", "管理员", "", true, false, DateTime.Now);
            var world = new World();
            string schoolUser = TestEnvironment.Unique("u");
            new SchoolUser_Service().Insert(schoolUser, world.School, TestEnvironment.Unique("name"), "pw", DateTime.Now, "");

            // A fresh request with no cookies must count as signed out for both roles.
            TestEnvironment.NewContext();
            Assert.False(SystemLogin.isAdminLogin(HttpContext.Current.Request));
            Assert.False(SystemLogin.isUserLogin(HttpContext.Current.Request));
            AddCookie(SystemLogin.Admin, user);
            AddCookie(SystemLogin.Teacher, schoolUser);
            Assert.True(SystemLogin.isAdminLogin(HttpContext.Current.Request));
            Assert.True(SystemLogin.isUserLogin(HttpContext.Current.Request));

            // The cookies stay the same while the database changes: the school user's sign-in flag
            // is turned off and the admin is deleted. Both checks must then fail, so each one
            // looks the account up again rather than trusting the cookie alone.
            new SchoolUser_Service().ToggleLogin(schoolUser);
            admins.DeleteUser(user);
            Assert.False(SystemLogin.isAdminLogin(HttpContext.Current.Request));
            Assert.False(SystemLogin.isUserLogin(HttpContext.Current.Request));
        }

        private static void AddCookie(string key, string value)
        {
            // The cookie name is URL-encoded, as response cookies are keyed in the cookie tests,
            // and the value is encrypted, so the sign-in checks can read it back.
            HttpContext.Current.Request.Cookies.Add(new HttpCookie(HttpUtility.UrlEncode(key), EncryptString.Encrypt(value)));
        }

        [Fact]
        public void PageInfo_GivesTheRequestedPageAndTheCountOfAll()
        {
            // Five names share one tag and are inserted with sorts 5, 3, 1, 4, 2, so the paging
            // has to follow the sort value and not the insertion order.
            string tag = TestEnvironment.Unique("页");
            var degrees = new Degree_Service();
            foreach (int sort in new[] { 5, 3, 1, 4, 2 })
            {
                degrees.Insert(tag + sort, sort, true);
            }
            int count;
            // The first number is the page size and the second is the page. With size 2, page 2
            // holds the third and fourth rows by sort, sorts 3 and 4, while count stays at all 5
            // matches. Page 4 would start at the seventh row, past the five, so it is empty.
            DataTable page = degrees.QueryPaging(tag, 2, 2, out count);
            Assert.Equal(5, count);
            Assert.Equal(new[] { tag + 3, tag + 4 }, page.DefaultView.Cast<DataRowView>().Select(r => (string)r["de_name"]));
            Assert.Empty(degrees.QueryPaging(tag, 2, 4, out count).Rows);
        }

        [Fact]
        public void RolledBackTransaction_LeavesNothingBehind()
        {
            var world = new World();
            var teachers = new Teacher_Service();
            string idNumber = TestEnvironment.Unique("id");
            // Insert and IsExistIdNumber take the transaction, so they run on its connection and
            // the new teacher is visible inside it.
            using (var conn = new SqlConnection(Config.getConnectionString()))
            {
                conn.Open();
                SqlTransaction tran = conn.BeginTransaction();
                Assert.True(teachers.Insert(TestEnvironment.Unique("t"), world.School, "回滚", true, DateTime.Today, "汉", idNumber, world.Degree, "",
                    world.Degree, "", world.Major, world.Major, world.Major, 2000, world.Title, 0, "", tran));
                Assert.True(teachers.IsExistIdNumber(idNumber, world.School, tran));
                tran.Rollback();
            }
            // After the rollback, a check without the transaction, on its own connection, must not
            // find the ID number.
            Assert.False(teachers.IsExistIdNumber(idNumber, world.School));
        }
    }
}
