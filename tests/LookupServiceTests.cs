/*
 * Runs one shared sequence of calls against each of nine lookup-list services, reached through
 * dynamic because they share method names but are used through no common type here. Exercise adds
 * a shown entry and a hidden one, then checks listing, searching, paging, editing, duplicate
 * checks, toggling visibility and ExistJoin. ExistJoin turns true only after the test attaches a
 * teacher or a performance record to an entry. Each test passes in how to make that reference and,
 * for degrees, majors and titles, how to look an id up by name inside a transaction.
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
    /// L2 to L10: the lookup lists, each through the same calls.
    /// </summary>
    [Collection("Site")]
    public class LookupServiceTests
    {
        /// <summary>
        /// Degrees are referenced by a teacher: the lambda gives World.AddTeacher the new id, and
        /// getDegreeID looks the id up by name on the given transaction.
        /// </summary>
        [Fact]
        public void Degrees() => Exercise(new Degree_Service(), (w, id) => w.AddTeacher(degree: id), (n, t) => new Degree_Service().getDegreeID(n, t));

        /// <summary>
        /// This list is referenced by a performance record, so the lambda adds a teacher first and
        /// then a record that uses the id.
        /// </summary>
        [Fact]
        public void ExamTypes() => Exercise(new ExamType_Service(), (w, id) => w.AddPerformance(w.AddTeacher(), 1, 1, 1, DateTime.Now, examType: id));

        [Fact]
        public void Grades() => Exercise(new Grade_Service(), (w, id) => w.AddPerformance(w.AddTeacher(), 1, 1, 1, DateTime.Now, grade: id));

        [Fact]
        public void Majors() => Exercise(new Major_Service(), (w, id) => w.AddTeacher(major: id), (n, t) => new Major_Service().getMajorID(n, t));

        [Fact]
        public void SchoolClassifies() => Exercise(new SchoolClassify_Service(), (w, id) => w.AddPerformance(w.AddTeacher(), 1, 1, 1, DateTime.Now, classify: id));

        [Fact]
        public void SchoolYears() => Exercise(new SchoolYear_Service(), (w, id) => w.AddPerformance(w.AddTeacher(), 1, 1, 1, DateTime.Now, year: id));

        [Fact]
        public void Subjects() => Exercise(new Subject_Service(), (w, id) => w.AddPerformance(w.AddTeacher(), 1, 1, 1, DateTime.Now, subject: id));

        [Fact]
        public void Terms() => Exercise(new Term_Service(), (w, id) => w.AddPerformance(w.AddTeacher(), 1, 1, 1, DateTime.Now, term: id));

        [Fact]
        public void Titles() => Exercise(new Title_Service(), (w, id) => w.AddTeacher(title: id), (n, t) => new Title_Service().getTitleID(n, t));

        [Fact]
        public void ExistJoin_OnAnEmptyOrInvalidList_FindsNothing()
        {
            // School_Service is included here even though it has no Exercise test of its own.
            foreach (dynamic service in new object[] { new Degree_Service(), new SchoolClassify_Service(), new SchoolYear_Service(), new Term_Service(), new Title_Service(), new School_Service() })
            {
                // Empty, null and a string that is not a list of ids all give false, not an
                // exception.
                Assert.False(service.ExistJoin(""));
                Assert.False(service.ExistJoin(null));
                Assert.False(service.ExistJoin("x,'y';drop table School"));
            }
        }

        internal static string[] Names(DataTable table)
        {
            // Column 1 is taken as the name, which assumes every listing keeps the id first and
            // the name second.
            return table.Rows.Cast<DataRow>().Select(r => r[1].ToString()).ToArray();
        }

        private static void Exercise(dynamic service, Action<World, int> addReference, Func<string, SqlTransaction, object> getId = null)
        {
            var world = new World();
            string tag = TestEnvironment.Unique("项");
            string first = tag + "甲", second = tag + "乙";
            // The first entry gets sort 2 and is shown, and the second gets sort 1 and is hidden.
            // EntryFill, which lists only shown entries, therefore has the first but not the
            // second.
            Assert.True(service.Insert(first, 2, true));
            Assert.True(service.Insert(second, 1, false));
            DataTable fill = service.Fill();
            // Ids are read from Fill by name, because Insert returns only success.
            int firstId = World.IdOf(fill, first), secondId = World.IdOf(fill, second);
            Assert.Contains(first, Names(service.EntryFill()));
            Assert.DoesNotContain(second, Names(service.EntryFill()));

            int count;
            // QueryPaging with page size 10 and page 1 finds both entries by tag and orders them
            // by sort. The sort-1 entry therefore comes first even though it was inserted second.
            DataTable found = service.QueryPaging(tag, 10, 1, out count);
            Assert.Equal(2, count);
            Assert.Equal(new[] { second, first }, found.DefaultView.Cast<DataRowView>().Select(r => r[1].ToString()));
            // A page size of 10000 lets the whole list fit on one page, so count can equal the
            // rows.
            DataTable all = service.Paging(10000, 1, out count);
            Assert.Equal(count, all.Rows.Count);
            Assert.Contains(first, Names(all));

            Assert.True(service.Update(first + "改", 3, firstId));
            // SelectEditItem puts the name at column 0, unlike the listings.
            Assert.Equal(first + "改", ((DataRow)service.SelectEditItem(firstId.ToString()))[0]);
            Assert.True(service.IsExist(first + "改"));
            Assert.False(service.IsExist(first));
            // The two-argument IsExist leaves out the given id: the renamed entry does not clash
            // with itself, but it does clash when another id is left out.
            Assert.False(service.IsExist(first + "改", firstId.ToString()));
            Assert.True(service.IsExist(first + "改", secondId.ToString()));

            // ToggleShow flips visibility on each call, so two calls leave the second entry hidden
            // again.
            Assert.True(service.ToggleShow(secondId.ToString()));
            Assert.Contains(second, Names(service.EntryFill()));
            Assert.True(service.ToggleShow(secondId.ToString()));
            Assert.DoesNotContain(second, Names(service.EntryFill()));

            // ExistJoin takes a comma-separated id list and is true when any listed id is in use.
            // Quotes around an id are accepted, and the unused second id alone gives false.
            Assert.False(service.ExistJoin(firstId + "," + secondId));
            addReference(world, firstId);
            Assert.True(service.ExistJoin("'" + firstId + "'," + secondId));
            Assert.False(service.ExistJoin(secondId.ToString()));

            if (getId != null)
            {
                using (var conn = new SqlConnection(Config.getConnectionString()))
                {
                    conn.Open();
                    SqlTransaction tran = conn.BeginTransaction();
                    // The looked-up id comes back as object, so it is converted with
                    // Convert.ToInt32; an unknown name gives null.
                    Assert.Equal(secondId, Convert.ToInt32(getId(second, tran)));
                    Assert.Null(getId(tag + "无", tran));
                    tran.Commit();
                }
            }
        }
    }
}
