using System;
using System.Data;
using DataAccessHelper;
using RecordDataService;

namespace BackEnd.Tests
{
    /// <summary>
    /// A school with one row of every lookup list, made through the services, for tests to hang
    /// teachers and performance records on.
    /// </summary>
    public sealed class World
    {
        public readonly string Tag = TestEnvironment.Unique("w");
        public readonly int Classify, School, Year, Term, Grade, Subject, ExamType, Degree, Major, Title;
        public readonly string SchoolName;

        public World()
        {
            Classify = Lookup(new SchoolClassify_Service(), "类");
            SchoolName = Tag + "中学";
            new School_Service().Insert(Classify, SchoolName, 1, true);
            School = IdOf(new School_Service().Fill(), SchoolName);
            Year = Lookup(new SchoolYear_Service(), "年");
            Term = Lookup(new Term_Service(), "学期");
            Grade = Lookup(new Grade_Service(), "年级");
            Subject = Lookup(new Subject_Service(), "学科");
            ExamType = Lookup(new ExamType_Service(), "考试");
            Degree = Lookup(new Degree_Service(), "学历");
            Major = Lookup(new Major_Service(), "专业");
            Title = Lookup(new Title_Service(), "职称");
        }

        /// <summary>
        /// Inserts a row named by the tag into a lookup list and returns its id.
        /// </summary>
        public int Lookup(dynamic service, string name)
        {
            service.Insert(Tag + name, 1, true);
            return IdOf(service.Fill(), Tag + name);
        }

        public static int IdOf(DataTable fill, string name)
        {
            foreach (DataRow row in fill.Rows)
            {
                if (row[1].ToString() == name)
                {
                    return Convert.ToInt32(row[0]);
                }
            }
            throw new InvalidOperationException(name + " not found");
        }

        public string AddTeacher(string name = "张老师", string idNumber = null, int? degree = null, int? major = null, int? title = null, int workTime = 2000)
        {
            string id = TestEnvironment.Unique("t");
            new Teacher_Service().Insert(id, School, name, true, new DateTime(1980, 5, 6), "汉", idNumber ?? TestEnvironment.Unique("id"),
                degree ?? Degree, "师范学院", degree ?? Degree, "师范大学", major ?? Major, major ?? Major, major ?? Major, workTime,
                title ?? Title, (int)TeacherStateType.OnTheJob, "备注");
            return id;
        }

        public string AddPerformance(string teacher, double avg, double pass, double er, DateTime date, int? year = null, int? term = null,
            int? classify = null, int? grade = null, int? subject = null, int? examType = null)
        {
            string id = TestEnvironment.Unique("p");
            new TeacherPerformance_Service().Insert(id, teacher, year ?? Year, term ?? Term, School, classify ?? Classify, grade ?? Grade,
                "一班", 45, subject ?? Subject, avg, pass, er, examType ?? ExamType, date, "录入员");
            return id;
        }

        /// <summary>
        /// The name of a teacher whose row and performance records the database refuses to delete,
        /// as SQL Server does on a lock timeout: the stand-in's SQLite gets two triggers.
        /// </summary>
        public const string Undeletable = "删不掉";

        public static void RefuseDeletingUndeletable()
        {
            SQLServerHepler.ExecuteNonQuery(Config.getConnectionString(), CommandType.Text,
                "CREATE TRIGGER IF NOT EXISTS keep_teacher BEFORE DELETE ON TeacherBasic WHEN old.tb_name = '" + Undeletable +
                "' BEGIN SELECT RAISE(ABORT, 'locked'); END; CREATE TRIGGER IF NOT EXISTS keep_performance BEFORE DELETE ON TeacherPerformance" +
                " WHEN old.tp_tbid IN (SELECT tb_id FROM TeacherBasic WHERE tb_name = '" + Undeletable + "') BEGIN SELECT RAISE(ABORT, 'locked'); END;");
        }
    }
}
