/*
 * Drives the pages over HTTP through Browser against the running site, setting up accounts
 * directly with Admin_Service, SchoolUser_Service and World. The tests cover the administrator
 * sign-in refused by the licence check, registration, three-step password recovery, pages gated by
 * the encrypted admin cookie, the statistics report, and school-user sign-in leading to the
 * teacher directory. Each test uses unique names, so they share the database without clashing.
 */
using System;
using System.Collections.Generic;
using RecordDataService;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// W1 to W6 through HTTP, against the site as start.sh runs it.
    /// </summary>
    [Collection("Site")]
    public class WebTests
    {
        /// <summary>
        /// Script text the gated pages send back when the visitor is not signed in.
        /// </summary>
        private const string BackToSignIn = "top.location.href='/login/SysLogin.aspx'";
        private readonly Admin_Service admins = new Admin_Service();

        /// <summary>
        /// Reads the arguments as key, value pairs. An odd count throws IndexOutOfRangeException on
        /// the last key.
        /// </summary>
        private static Dictionary<string, string> Fields(params string[] pairs)
        {
            var fields = new Dictionary<string, string>();
            for (int i = 0; i < pairs.Length; i += 2)
            {
                fields[pairs[i]] = pairs[i + 1];
            }
            return fields;
        }

        [Fact]
        public void SysLogin_ShowsTheLicenceRefusalAndSetsNoCookie()
        {
            var browser = new Browser();
            string page = browser.Get("login/SysLogin.aspx");
            Assert.Contains("CheckCode.aspx", page);
            // The .x and .y fields are how an image button click is posted, so the server treats
            // the post as a click of btn_sumbit.
            string answer = browser.Post(page, Fields("txtUsername", "admin", "txtPassword", "admin", "txtValidCode", "ABCD",
                "btn_sumbit.x", "5", "btn_sumbit.y", "5"));
            Assert.Contains("alert('授权验证失败", answer);
            // A refused sign-in must leave neither the encrypted admin cookie nor the name cookie
            // behind.
            Assert.False(browser.HasCookie(SystemLogin.Admin));
            Assert.False(browser.HasCookie("adminName"));
        }

        [Fact]
        public void Register_RefusesATakenNameAndUndoesTheAccountTheLicenceServerRefused()
        {
            string taken = TestEnvironment.Unique("reg");
            admins.Insert(taken, "pw", "管理员", "", true, true, DateTime.Now);
            var browser = new Browser();
            string page = browser.Get("regsiter/Register.aspx");
            var fields = Fields("TxtCustName", "一中", "TxtContacts", "张", "TxtQQ", "1", "TxtTelePhone", "1", "TxtEmail", "a@b.c",
                "txtt_user", taken, "txtt_pass", "pw", "txtt_pass2", "pw", "txtNewQuestion", "问", "txtNewAnswer", "答", "btnSubmit", "注册");
            Assert.Contains("alert('用户名已存在，请重新填写！')", browser.Post(page, fields));

            string fresh = TestEnvironment.Unique("reg");
            fields["txtt_user"] = fresh;
            // With a free name, the licence refusal appears, and the account that was just created
            // must be removed again.
            Assert.Contains("alert('授权验证失败", browser.Post(page, fields));
            Assert.False(admins.isExistUserName(fresh));
        }

        [Fact]
        public void PasswordRecovery_GoesFromPhoneToQuestionToNewAccount()
        {
            string user = TestEnvironment.Unique("rp"), phone = TestEnvironment.Unique("13");
            // The answer is "蓝色" to the question "最喜欢的颜色", and the unique phone number is how the
            // first step finds the account.
            admins.Insert(user, "old", "蓝色", "最喜欢的颜色", phone, "管理员", "", true, true, DateTime.Now);
            var browser = new Browser();
            string page = browser.Get("regsiter/RPUser.aspx");
            Assert.Contains("alert('手机号码没有对应的账号！')", browser.Post(page, Fields("txtPhone", "0", "btnSubmit", "下一步")));

            // The correct phone number moves the page to the question step, which shows the stored
            // question.
            string reply = browser.Post(page, Fields("txtPhone", phone, "btnSubmit", "下一步"));
            Assert.Contains("最喜欢的颜色", reply);
            var newPassword = Fields("txtt_user", user, "txtt_pass", "New2", "txtt_pass2", "New2", "btnUpdate", "确定");
            // Submitting the new account before answering the question is refused.
            Assert.Contains("alert('修改密码失败！')", browser.Post(reply, newPassword));
            Assert.Contains("<title>找回密码</title>", browser.Get("regsiter/RetrievePass.aspx?id=" + user));
            Assert.Contains("alert('密码提问失败！')", browser.Post(reply, Fields("txtOldAnswer", "红色", "btnSubmit", "下一步")));
            // The right answer leads to the step where the name and password can be reset.
            string retrieve = browser.Post(reply, Fields("txtOldAnswer", "蓝色", "btnSubmit", "下一步"));
            Assert.Contains("重设用户名和密码", retrieve);
            Assert.Contains("alert('保存成功！')", browser.Post(reply, newPassword));
            // The test expects sign-in with "new2" to work even though "New2" was posted.
            Assert.NotNull(admins.Login(user, "new2"));

            string renamed = TestEnvironment.Unique("rp");
            string complete = browser.Post(retrieve, Fields("txtt_user", renamed, "txtt_pass", "New1", "txtt_pass2", "New1", "btnUpdate", "确定"));
            Assert.Contains("找回密码完成", complete);
            Assert.NotNull(admins.Login(renamed, "new1"));
            // Saving under a new name removes the old user name.
            Assert.False(admins.isExistUserName(user));
        }

        [Fact]
        public void AdministratorPages_NeedTheAdminCookie()
        {
            string user = TestEnvironment.Unique("adm");
            admins.Insert(user, "pw", "管理员", "", true, true, DateTime.Now);
            var signedIn = new Browser();
            signedIn.SetEncryptedCookie(SystemLogin.Admin, user);
            foreach (string page in new[] { "Admin/N2/Resource_Management.aspx", "edu/statistics/J1_Statistics_5.aspx", "edu/statistics/J1_Statistics_6.aspx" })
            {
                // A browser without the cookie gets the redirect script. The one holding the
                // encrypted user name gets the page itself.
                Assert.Contains(BackToSignIn, new Browser().Get(page));
                string shown = signedIn.Get(page);
                Assert.DoesNotContain(BackToSignIn, shown);
                Assert.Contains("<h1>", shown);
            }
        }

        [Fact]
        public void StatisticsReport_ShowsTheSchoolsRates()
        {
            var world = new World();
            string teacher = world.AddTeacher();
            world.AddPerformance(teacher, 70, 80.5, 10, DateTime.Now);
            // The pass figures average to (80.5 + 90) / 2 = 85.25, and the third figures to (10 +
            // 20.25) / 2 = 15.125. The report shows the latter as 15.13.
            world.AddPerformance(teacher, 80, 90, 20.25, DateTime.Now);
            string user = TestEnvironment.Unique("adm");
            admins.Insert(user, "pw", "管理员", "", true, true, DateTime.Now);
            var browser = new Browser();
            Assert.Contains(BackToSignIn, browser.Get("edu/statistics/J1_Statistics_2.aspx"));

            browser.SetEncryptedCookie(SystemLogin.Admin, user);
            string report = browser.Get("edu/statistics/J1_Statistics_2.aspx?school=" + world.School);
            Assert.Contains("<td>" + world.SchoolName + "</td><td>" + world.Tag + "年</td><td>" + world.Tag + "学期</td><td>85.25</td><td>15.13</td>", report);
            // Without a school parameter, the report still includes this school.
            Assert.Contains(world.SchoolName, browser.Get("edu/statistics/J1_Statistics_2.aspx"));
        }

        [Fact]
        public void TeacherDirectory_ListsTheSignedInSchoolsTeachers()
        {
            var world = new World();
            world.AddTeacher("赵老师");
            world.AddTeacher("钱老师");
            // A teacher of a different school, which must not show up in the directory.
            new World().AddTeacher("孙老师");
            string id = TestEnvironment.Unique("u"), name = TestEnvironment.Unique("校用户");
            var users = new SchoolUser_Service();
            users.Insert(id, world.School, name, "pw", DateTime.Now, "");

            var browser = new Browser();
            Assert.Contains("top.location.href='/login/Login.aspx'", browser.Get("school/J1/TeacherDir.aspx"));
            string login = browser.Get("login/Login.aspx");
            Assert.Contains("用户名或密码错误", browser.Post(login, Fields("txtUsername", name, "txtPassword", "bad", "btnLogin", "登录")));
            users.ToggleLogin(id);
            // While ToggleLogin has the account disabled, correct credentials give the "禁止登录"
            // message. The next call turns sign-in back on.
            Assert.Contains("禁止登录", browser.Post(login, Fields("txtUsername", name, "txtPassword", "pw", "btnLogin", "登录")));
            users.ToggleLogin(id);

            string directory = browser.Post(login, Fields("txtUsername", name, "txtPassword", "pw", "btnLogin", "登录"));
            // Browser follows the redirect, so Url ends at the directory page.
            Assert.EndsWith("/school/J1/TeacherDir.aspx", browser.Url);
            Assert.Contains("赵老师", directory);
            Assert.Contains("钱老师", directory);
            Assert.DoesNotContain("孙老师", directory);
        }
    }
}
