/*
 * Tests teacher performance records against the database: adding, editing, listing, filtered
 * searching and export, moving records to the recycle bin and back, and the statistics by teacher,
 * term, subject and grade. Each test builds its own school and lookup entries through World, so
 * records from other tests do not enter the counts. The Query helper calls the long QueryPaging
 * with every filter empty except the school, the average, the date and the name, and returns the
 * record ids it finds.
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
    /// L15 performance records, L16 their recycle bin and L17 the statistics.
    /// </summary>
    [Collection("Site")]
    public class PerformanceTests
    {
        private readonly TeacherPerformance_Service performances = new TeacherPerformance_Service();

        private string[] Query(World world, string avgExp = "", string avg = "", string dateExp = "", string date = "", string name = "")
        {
            int count;
            // An empty string leaves a filter off. The operator and value of each filter go in
            // separate arguments, and the page is size 10, page 1.
            var table = (DataTable)performances.QueryPaging(world.School, "", "", "", "", "", "", "", "", "", "", avgExp, avg, "", "", "", "", dateExp, date, "", name, "", 10, 1, out count);
            return TestEnvironment.Column(table, "tp_id");
        }

        [Fact]
        public void Performances_EveryCall()
        {
            var world = new World();
            string teacher = world.AddTeacher("李老师");
            string first = world.AddPerformance(teacher, 80, 90, 30, new DateTime(2024, 3, 1, 10, 0, 0));
            // The second record is inserted directly, inside a transaction that is committed
            // before the record is read.
            string second = TestEnvironment.Unique("p");
            using (var conn = new SqlConnection(Config.getConnectionString()))
            {
                conn.Open();
                SqlTransaction tran = conn.BeginTransaction();
                Assert.True(performances.Insert(second, teacher, world.Year, world.Term, world.School, world.Classify, world.Grade, "二班", 40,
                    world.Subject, 60.5, 70, 10, world.ExamType, new DateTime(2024, 6, 1), "录入员", tran));
                tran.Commit();
            }

            // Update moves the first record to another class with an average of 85, which the
            // later average and class filters depend on.
            Assert.True(performances.Update(teacher, world.Year, world.Term, world.School, world.Classify, world.Grade, "一班", 45,
                world.Subject, 85, 90, 30, world.ExamType, first));
            Assert.Equal(85.0, performances.SelectEditItem(first)["tp_avg"]);

            int count;
            // Both of the teacher's records are counted, with the second listed first in the view.
            DataTable page = performances.Paging(teacher, 10, 1, out count);
            Assert.Equal(2, count);
            Assert.Equal(new[] { second, first }, page.DefaultView.Cast<DataRowView>().Select(r => (string)r["tp_id"]));
            Assert.Equal(world.Tag + "考试", page.Rows[0]["et_name"]);

            // After the update the first average is 85 and the second is 60.5, so only the first
            // is above 70.
            Assert.Equal(new[] { first }, Query(world, ">", "70"));
            Assert.Equal(new[] { second }, Query(world, dateExp: ">=", date: "2024-05-01"));
            // An equality date filter with the full time matches the first record, whose time of
            // day was stored with it.
            Assert.Equal(new[] { first }, Query(world, dateExp: "=", date: "2024-03-01 10:00:00"));
            // The name filter matches part of a name: "李" finds both records of "李老师", and "王"
            // finds none.
            Assert.Equal(2, Query(world, name: "李").Length);
            Assert.Empty(Query(world, name: "王"));

            // QueryData returns export columns with Chinese headings. Filtering on class "二班"
            // leaves only the second record, with its average kept as 60.5.
            DataTable exported = performances.QueryData(world.School, teacher, "", "", "", "", "", "二班", "", "", "", "", "", "", "", "", "", "", "", "", "", "");
            Assert.Equal("李老师", exported.Rows.Cast<DataRow>().Single()["教师名称"]);
            Assert.Equal(60.5, exported.Rows[0]["平均分"]);

            // isTeacherExistPerformance takes a quoted id, and a teacher with no records gives
            // false.
            Assert.True(performances.isTeacherExistPerformance("'" + teacher + "'"));
            Assert.False(performances.isTeacherExistPerformance(world.AddTeacher()));
        }

        [Fact]
        public void QueryPaging_TakesOnlyComparisonOperators()
        {
            var world = new World();
            string teacher = world.AddTeacher();
            string low = world.AddPerformance(teacher, 60, 1, 1, DateTime.Now);
            string high = world.AddPerformance(teacher, 90, 1, 1, DateTime.Now);
            // With averages of 60 and 90, "<" and "<>" against 90 keep only the 60 record, while
            // ">=" keeps only the 90 one.
            Assert.Equal(new[] { low }, Query(world, "<", "90"));
            Assert.Equal(new[] { low }, Query(world, "<>", "90"));
            Assert.Equal(new[] { high }, Query(world, ">=", "90"));
            // With "like", only the record at 90 is expected, the same result an exact match on 90
            // would give.
            Assert.Equal(new[] { high }, Query(world, "like", "90"));
        }

        [Fact]
        public void RecycleBin_MovesRecordsOutAndBack()
        {
            var world = new World();
            string teacher = world.AddTeacher("回收");
            string record = world.AddPerformance(teacher, 70, 80, 20, DateTime.Now);
            var bin = new TeacherPerformanceRecycleBin_Service();

            // setRecycle takes quoted ids and returns how many records it moved. A moved record is
            // gone from the records and shows in the bin, with its teacher's name as tb_name.
            Assert.Equal(1, performances.setRecycle("'" + record + "'"));
            Assert.Null(performances.SelectEditItem(record));
            int count;
            DataRow binned = bin.Paging(10000, 1, out count).Rows.Cast<DataRow>().Single(r => (string)r["tp_id"] == record);
            Assert.Equal("回收", binned["tb_name"]);

            // setRestore takes the bare id and puts the record back with its average unchanged,
            // removing it from the bin.
            Assert.Equal(1, bin.setRestore(record));
            Assert.Equal(70.0, performances.SelectEditItem(record)["tp_avg"]);
            Assert.DoesNotContain(record, TestEnvironment.Column(bin.Paging(10000, 1, out count), "tp_id"));

            // After World.RefuseDeletingUndeletable, a record of the teacher named
            // World.Undeletable is expected to stay where it is. setRecycle gives 0, the record is
            // still found and the bin does not hold it, so no copy is left behind when the record
            // cannot be moved.
            World.RefuseDeletingUndeletable();
            string kept = world.AddPerformance(world.AddTeacher(World.Undeletable), 70, 80, 20, DateTime.Now);
            Assert.Equal(0, performances.setRecycle(kept));
            Assert.NotNull(performances.SelectEditItem(kept));
            Assert.DoesNotContain(kept, TestEnvironment.Column(bin.Paging(10000, 1, out count), "tp_id"));
        }

        [Fact]
        public void Statistics_AverageTheRatesToTwoPlaces()
        {
            var world = new World();
            string teacher = world.AddTeacher("统计");
            string idle = world.AddTeacher("无成绩");
            // Pass rates of 80.1 and 90.456 average to 85.278, shown as 85.28. The other rates, 10
            // and 20, average to 15.00.
            world.AddPerformance(teacher, 70, 80.1, 10, DateTime.Now);
            world.AddPerformance(teacher, 80, 90.456, 20, DateTime.Now);
            string school = world.School.ToString();

            // getStatistics_1 gives one row per teacher of the school, with the rates as percent
            // strings. A teacher without records still has a row, with DBNull rates, and giving a
            // year keeps only teachers with records in that year.
            DataTable byTeacher = performances.getStatistics_1(school, "");
            DataRow row = byTeacher.Rows.Cast<DataRow>().Single(r => (string)r["tb_name"] == "统计");
            Assert.Equal("85.28%", row["tp_pass"]);
            Assert.Equal("15.00%", row["tp_er"]);
            Assert.Equal(world.Tag + "年", row["sy_name"]);
            Assert.Equal(DBNull.Value, byTeacher.Rows.Cast<DataRow>().Single(r => (string)r["tb_name"] == "无成绩")["tp_pass"]);
            Assert.Single(performances.getStatistics_1(school, world.Year.ToString()).Rows);

            // getStatistics_2 groups by term and gives the rates as numbers, not strings; an empty
            // school lists all schools.
            DataRow byTerm = performances.getStatistics_2(school).Rows.Cast<DataRow>().Single();
            Assert.Equal(world.Tag + "学期", byTerm["tm_name"]);
            Assert.Equal(85.28, byTerm["tp_pass"]);
            Assert.Equal(15.0, byTerm["tp_er"]);
            Assert.Contains(world.SchoolName, TestEnvironment.Column(performances.getStatistics_2(""), "sl_name"));

            // By subject and by grade, the rates are percent strings again.
            DataRow bySubject = performances.getStatistics_3(school).Rows.Cast<DataRow>().Single();
            Assert.Equal(world.Tag + "学科", bySubject["st_name"]);
            Assert.Equal("85.28%", bySubject["tp_pass"]);

            DataRow byGrade = performances.getStatistics_4(school).Rows.Cast<DataRow>().Single();
            Assert.Equal(world.Tag + "年级", byGrade["ge_name"]);
            Assert.Equal("15.00%", byGrade["tp_er"]);
        }
    }
}
