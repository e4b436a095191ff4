/*
 * Exercises School_Service and SchoolUser_Service against the live database in the shared "Site"
 * collection, with each test building its own World so that counts and lookups only see rows it
 * made. Each test runs as one long sequence: later assertions depend on the inserts, toggles and
 * renames made by earlier ones.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using RecordDataService;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// L11 schools and L12 school user accounts.
    /// </summary>
    [Collection("Site")]
    public class SchoolTests
    {
        [Fact]
        public void Schools_EveryCall()
        {
            var world = new World();
            var schools = new School_Service();
            string name = TestEnvironment.Unique("校");
            // Inserted with false as the last argument, the school starts with isCancel true. It
            // is then missing from EntryFill but still listed by getSchoolNote, and ToggleShow
            // flips that state.
            Assert.True(schools.Insert(world.Classify, name, 2, false));
            int id = World.IdOf(schools.Fill(), name);
            Assert.DoesNotContain(name, LookupServiceTests.Names(schools.EntryFill()));
            Assert.Contains(name, LookupServiceTests.Names(schools.getSchoolNote()));
            Assert.True(schools.isCancel(id));
            Assert.True(schools.ToggleShow(id.ToString()));
            Assert.False(schools.isCancel(id));
            Assert.Contains(name, LookupServiceTests.Names(schools.EntryFill()));

            int count;
            DataTable found = schools.QueryPaging(name, 10, 1, out count);
            Assert.Equal(1, count);
            // The row carries the classify name, so QueryPaging joins the school to its classify
            // row.
            Assert.Equal(world.Tag + "类", found.Rows[0]["sc_name"]);
            Assert.Contains(name, TestEnvironment.Column(schools.Paging(10000, 1, out count), "sl_name"));

            Assert.True(schools.Update(world.Classify, name + "改", 3, id));
            Assert.Equal(name + "改", schools.SelectEditItem(id.ToString())["sl_name"]);
            Assert.Equal(name + "改", schools.SelectName(id.ToString()));
            // An id with no school gives null, not an empty string.
            Assert.Null(schools.SelectName("999999"));
            Assert.Equal(world.Tag + "类", schools.SelectNameAndClassify(id.ToString())["sc_name"]);
            Assert.True(schools.IsExist(name + "改"));
            // The second argument leaves out that id's own row, so a school keeping its own name
            // is not counted as a clash. World.SchoolName still counts because another school
            // holds it.
            Assert.False(schools.IsExist(name + "改", id.ToString()));
            Assert.True(schools.IsExist(world.SchoolName, id.ToString()));

            Assert.False(schools.ExistJoin(id.ToString()));
            new SchoolUser_Service().Insert(TestEnvironment.Unique("u"), id, TestEnvironment.Unique("n"), "pw", DateTime.Now, "");
            // ExistJoin takes a comma-separated id list and is true once any listed school has a
            // user. Here that is id, through the user inserted just above.
            Assert.True(schools.ExistJoin(id + "," + world.School));

            using (var conn = new SqlConnection(Config.getConnectionString()))
            {
                conn.Open();
                SqlTransaction tran = conn.BeginTransaction();
                // getSchoolID runs inside the caller's transaction. After the rename, the old name
                // yields string.Empty rather than null.
                Assert.Equal(id.ToString(), schools.getSchoolID(name + "改", tran));
                Assert.Equal(string.Empty, schools.getSchoolID(name, tran));
                tran.Commit();
            }
        }

        [Fact]
        public void SchoolUsers_EveryCall()
        {
            var world = new World();
            var users = new SchoolUser_Service();
            string id = TestEnvironment.Unique("u"), name = TestEnvironment.Unique("教务");
            Assert.True(users.Insert(id, world.School, name, "pw1", DateTime.Now, "备注"));
            // Login returns the user's row on a name and password match, and null otherwise.
            Assert.Equal(id, users.Login(name, "pw1")["ur_id"]);
            Assert.Null(users.Login(name, "pw2"));
            Assert.True(users.isExistUserName(name));
            // Passing the user's own id leaves that row out of the check, while an unrelated id
            // such as "other" does not.
            Assert.False(users.isExistUserName(name, id));
            Assert.True(users.isExistUserName(name, "other"));
            // The stored ur_password is encrypted, and DecryptPasss turns it back into "pw1".
            Assert.Equal("pw1", SchoolUser_Service.DecryptPasss((string)users.SelectEditItem(id)["ur_password"]));

            int count;
            // Substring(3) drops "教务" and the first hex digit. For "教务1a2b3c4d" the filter is
            // "a2b3c4d", so the expected count of 1 shows name search matches part of a name.
            DataTable found = users.Query(world.School.ToString(), name.Substring(3), 1, 10, out count);
            Assert.Equal(1, count);
            Assert.Equal(world.SchoolName, found.Rows[0]["sl_name"]);
            Assert.Equal(0, users.Query(world.School.ToString(), "没有此人", 1, 10, out count).Rows.Count);
            Assert.Contains(id, TestEnvironment.Column(users.Pageing(1, 10000, out count), "ur_id"));
            // Empty school and name filters apply no filtering, so at least this user comes back.
            Assert.True(users.Query(string.Empty, string.Empty, 1, 10000, out count).Rows.Count >= 1);

            Assert.True(users.isLogin(id));
            Assert.True(users.ToggleLogin(id));
            Assert.False(users.isLogin(id));
            // A disabled user still gets a row from Login, with ur_login false. The caller has to
            // check the flag itself, as login_Login does.
            Assert.False((bool)users.Login(name, "pw1")["ur_login"]);
            Assert.True(users.ToggleLogin(id));
            Assert.True(users.isLogin(id));

            // UpdatePassword changes both the password and the user name.
            Assert.True(users.UpdatePassword("pw3", name + "新", id));
            Assert.NotNull(users.Login(name + "新", "pw3"));
            Assert.True(users.Update(world.School, name, "pw4", "说明", id));
            Assert.NotNull(users.Login(name, "pw4"));
            // The overload without a password leaves "pw4" in place, as the next Login shows.
            Assert.True(users.Update(world.School, name + "2", "说明2", id));
            Assert.Equal("说明2", users.SelectEditItem(id)["ur_note"]);
            Assert.NotNull(users.Login(name + "2", "pw4"));
        }
    }
}
