/*
 * Covers Teacher_Service and TeacherBaiscRecycleBin_Service on the live database. Each test builds
 * its own World school, so paging counts and name lists only see the teachers it adds. ByWorkTime
 * runs Query with every filter empty except the work-time operator and value. The recycle-bin test
 * moves teachers out and back, then uses a database trigger to make one deletion fail.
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
    /// L13 teacher records and L14 the teacher recycle bin.
    /// </summary>
    [Collection("Site")]
    public class TeacherTests
    {
        private readonly Teacher_Service teachers = new Teacher_Service();

        private static string[] Names(DataTable table)
        {
            return TestEnvironment.Column(table, "tb_name");
        }

        private DataTable ByWorkTime(World world, string op, string workTime)
        {
            int count;
            // The operator and year are the only non-empty filters, so the result is every teacher
            // of this school that passes the work-time comparison.
            return (DataTable)teachers.Query(world.School, "", "", "", "", "", "", "", "", "", "", "", "", op, workTime, "", "", 10, 1, out count);
        }

        [Fact]
        public void Teachers_EveryCall()
        {
            var world = new World();
            string idNumber = TestEnvironment.Unique("id");
            string first = world.AddTeacher("B老师", idNumber, workTime: 2001);
            string second = TestEnvironment.Unique("t");
            using (var conn = new SqlConnection(Config.getConnectionString()))
            {
                conn.Open();
                SqlTransaction tran = conn.BeginTransaction();
                // The check runs inside the caller's transaction before the insert, so "甲证" is not
                // yet taken in this school.
                Assert.False(teachers.IsExistIdNumber("甲证", world.School, tran));
                // Gender false is later exported as "女". World.AddTeacher always passes true.
                Assert.True(teachers.Insert(second, world.School, "A老师", false, new DateTime(1990, 1, 2), "回", "甲证", world.Degree, "",
                    world.Degree, "", world.Major, world.Major, world.Major, 2010, world.Title, 0, "", tran));
                tran.Commit();
            }

            int count;
            DataTable page = teachers.Paging(world.School, 10, 1, out count);
            Assert.Equal(2, count);
            // A老师 comes first even though B老师 was inserted first.
            Assert.Equal(new[] { "A老师", "B老师" }, page.DefaultView.Cast<DataRowView>().Select(r => (string)r["tb_name"]));
            Assert.Equal(new[] { "A老师", "B老师" }, Names(teachers.getTeacherNodes(world.School.ToString())));
            Assert.Equal(new[] { "A老师", "B老师" }, Names(teachers.Fill(world.School.ToString())));

            Assert.True(teachers.IsExistIdNumber(idNumber, world.School));
            // Passing the teacher's own id leaves that teacher out. Passing another id does not,
            // and a different school never matches.
            Assert.False(teachers.IsExistIdNumber(idNumber, first, world.School.ToString()));
            Assert.True(teachers.IsExistIdNumber(idNumber, second, world.School.ToString()));
            Assert.False(teachers.IsExistIdNumber(idNumber, world.School + 1000));

            Assert.True(teachers.Update(world.School, "B老师改", true, new DateTime(1981, 2, 3), "汉", idNumber, world.Degree, "学院", world.Degree,
                "大学", world.Major, world.Major, world.Major, 2001, world.Title, 0, "新备注", first));
            // Retirement is stored as tb_state 2.
            Assert.True(teachers.setState(first, TeacherStateType.Retirement));
            DataRow edit = teachers.SelectEditItem(first);
            Assert.Equal("B老师改", edit["tb_name"]);
            Assert.Equal(2, edit["tb_state"]);
            Assert.Equal(new DateTime(1981, 2, 3), edit["tb_birth"]);

            DataRow look = teachers.SelectLookItem(first);
            Assert.Equal(world.SchoolName, look["sl_name"]);
            Assert.Equal(world.Tag + "学历", look["de_name"]);
            // Both degree slots and all three major slots were given the same World rows, so each
            // joined name is the tag plus the same suffix.
            Assert.Equal(world.Tag + "学历", look["final_deName"]);
            Assert.Equal(world.Tag + "专业", look["mr_name2"]);
            Assert.Equal(world.Tag + "专业", look["fmr_name"]);
            Assert.Equal(world.Tag + "职称", look["te_name"]);
            Assert.Equal(world.Tag + "类", teachers.SelectNameAndSchoolAndSchoolClass(first)["sc_name"]);

            // A老师 started in 2010 and passes "> 2005". B started in 2001 and passes only "<=
            // 2001".
            Assert.Equal(new[] { "A老师" }, Names(ByWorkTime(world, ">", "2005")));
            Assert.Equal(new[] { "B老师改" }, Names(ByWorkTime(world, "<=", "2001")));
            // The "False" argument keeps only the teacher inserted with gender false. The export
            // uses Chinese column headers, writes dates as yyyy-MM-dd, and shows state 0 as "在职".
            DataTable exported = teachers.QueryData(world.School, "", "False", "", "", "", "", "", "", "", "", "", "", "", "", "", "");
            Assert.Equal("A老师", exported.Rows.Cast<DataRow>().Single()["教师姓名"]);
            Assert.Equal("女", exported.Rows[0]["性别"]);
            Assert.Equal("1990-01-02", exported.Rows[0]["出生年月"]);
            Assert.Equal("在职", exported.Rows[0]["状态"]);

            // The id list is SQL-style, and here a quoted and an unquoted id are mixed. Both rows
            // are still returned.
            DataTable infos = teachers.SelectExcalWriterInfos("'" + first + "'," + second);
            Assert.Equal(2, infos.Rows.Count);
            Assert.Contains("1981-02-03", TestEnvironment.Column(infos, "tb_birth"));
        }

        [Fact]
        public void Query_TakesOnlyComparisonOperators()
        {
            var world = new World();
            world.AddTeacher("早", workTime: 1995);
            world.AddTeacher("晚", workTime: 2015);
            Assert.Equal(new[] { "晚" }, Names(ByWorkTime(world, ">=", "2000")));
            Assert.Equal(new[] { "早" }, Names(ByWorkTime(world, "<>", "2015")));
            Assert.Equal(new[] { "早" }, Names(ByWorkTime(world, "!=", "2015")));
            // Text outside the comparison set behaves as an exact match here: only the 1995
            // teacher comes back.
            Assert.Equal(new[] { "早" }, Names(ByWorkTime(world, "or 1=1 --", "1995")));
        }

        [Fact]
        public void RecycleBin_MovesTeachersOutAndBack()
        {
            var world = new World();
            string idNumber = TestEnvironment.Unique("id");
            string first = world.AddTeacher("回收甲", idNumber);
            string second = world.AddTeacher("回收乙");
            var bin = new TeacherBaiscRecycleBin_Service();

            // setRecycle returns how many teachers it moved. Moved teachers disappear from
            // SelectEditItem.
            Assert.Equal(2, teachers.setRecycle(first + ",'" + second + "'"));
            Assert.Null(teachers.SelectEditItem(first));
            int count;
            DataTable binned = bin.Paging(10000, 1, out count);
            Assert.Contains(first, TestEnvironment.Column(binned, "tb_id"));
            Assert.Equal(world.SchoolName, bin.SelectLookItem(second)["sl_name"]);

            Assert.False(teachers.isRestoreExistIDNumber(first));
            world.AddTeacher("同证号", idNumber);
            // True once any listed binned teacher shares an id number with a teacher still in the
            // main table.
            Assert.True(teachers.isRestoreExistIDNumber(first + "," + second));

            // setRestore returns the number restored. Only the second teacher comes back; the
            // first stays in the bin.
            Assert.Equal(1, bin.setRestore("'" + second + "'"));
            Assert.Equal("回收乙", teachers.SelectEditItem(second)["tb_name"]);
            Assert.DoesNotContain(second, TestEnvironment.Column(bin.Paging(10000, 1, out count), "tb_id"));
            Assert.Contains(first, TestEnvironment.Column(bin.Paging(10000, 1, out count), "tb_id"));

            World.RefuseDeletingUndeletable();
            string kept = world.AddTeacher(World.Undeletable);
            // The trigger aborts the delete, so setRecycle reports 0. The teacher stays in the
            // main table and is not copied to the bin.
            Assert.Equal(0, teachers.setRecycle(kept));
            Assert.NotNull(teachers.SelectEditItem(kept));
            Assert.DoesNotContain(kept, TestEnvironment.Column(bin.Paging(10000, 1, out count), "tb_id"));
        }
    }
}
