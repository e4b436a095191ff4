/*
 * Covers the spreadsheet import and export helpers, the string encryption, the connection string
 * and the cookie-based sign-in and sign-out. Spreadsheets are built in memory with NPOI and read
 * back by ExcalHelper, and the export is caught by a worker request that keeps the response
 * headers and body. Each web test starts a fresh HttpContext through TestEnvironment.NewContext
 * and flushes the response before checking what was written, because output stays buffered until
 * then.
 */
using System.Data;
using System.IO;
using System.Web;
using NPOI.HSSF.UserModel;
using RecordDataService;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// L18, L19 and the L20 path that needs no database.
    /// </summary>
    public class ExcelAndCookieTests
    {
        public ExcelAndCookieTests()
        {
            // xUnit runs the constructor before each test, so Init is called every time rather
            // than once.
            TestEnvironment.Init();
        }

        [Fact]
        public void RenderDataTableFromExcel_ReadsTheSheetNpoiWrote()
        {
            // An .xls workbook with a header row at index 0 and one data row is written to memory.
            var workbook = new HSSFWorkbook();
            var sheet = workbook.CreateSheet("教师");
            var header = sheet.CreateRow(0);
            header.CreateCell(0).SetCellValue("姓名");
            header.CreateCell(1).SetCellValue("学校");
            var row = sheet.CreateRow(1);
            row.CreateCell(0).SetCellValue("张三");
            row.CreateCell(1).SetCellValue("一中");
            var ms = new MemoryStream();
            workbook.Write(ms);

            // A new stream over the written bytes is read from position zero. The last argument is
            // the index of the header row, whose cell texts become the column names, and only the
            // rows below it become data.
            DataTable table = ExcalHelper.RenderDataTableFromExcel(new MemoryStream(ms.ToArray()), "教师", 0);

            Assert.Equal(new[] { "姓名", "学校" }, new[] { table.Columns[0].ColumnName, table.Columns[1].ColumnName });
            Assert.Single(table.Rows);
            Assert.Equal("张三", table.Rows[0]["姓名"]);
            Assert.Equal("一中", table.Rows[0]["学校"]);

            // A title above the header row, and a header that starts in the second column.
            var titled = new HSSFWorkbook();
            sheet = titled.CreateSheet("教师");
            sheet.CreateRow(0).CreateCell(0).SetCellValue("教师名单");
            header = sheet.CreateRow(1);
            // The header starts in the second column with the first left empty, and the columns
            // are still expected to be named from the header texts.
            header.CreateCell(1).SetCellValue("姓名");
            header.CreateCell(2).SetCellValue("学校");
            row = sheet.CreateRow(2);
            row.CreateCell(1).SetCellValue("李四");
            row.CreateCell(2).SetCellValue("二中");
            ms = new MemoryStream();
            titled.Write(ms);

            // With header index 1, the title in row 0 is neither a column name nor a data row, so
            // exactly one row comes back.
            table = ExcalHelper.RenderDataTableFromExcel(new MemoryStream(ms.ToArray()), "教师", 1);

            Assert.Single(table.Rows);
            Assert.Equal("李四", table.Rows[0]["姓名"]);
            Assert.Equal("二中", table.Rows[0]["学校"]);
        }

        [Fact]
        public void ExportDataTableToExcel_SendsTheWorkbookAsAnAttachment()
        {
            var source = new DataTable();
            source.Columns.Add("姓名");
            source.Columns.Add("年龄", typeof(int));
            source.Rows.Add("李四", 35);
            // HttpContext.Current is pointed at a context over CaptureRequest, so whatever the
            // export sends lands in its Headers and Body.
            var request = new CaptureRequest();
            HttpContext.Current = new HttpContext(request);
            try
            {
                // The export may end the response by aborting the thread. ResetAbort cancels that
                // abort inside the catch, so the checks below can run.
                ExcalHelper.ExportDataTableToExcel(source, "teachers", "Sheet1");
            }
            catch (System.Threading.ThreadAbortException)
            {
                System.Threading.Thread.ResetAbort();
            }
            // Buffered output reaches the worker request only on Flush, so Headers and Body are
            // empty before it.
            HttpContext.Current.Response.Flush();

            // Content-Disposition is not among the worker request's known response headers, so it
            // arrives through SendUnknownResponseHeader and is kept in Headers.
            Assert.Equal("attachment;filename=teachers.xls", request.Headers["Content-Disposition"]);
            DataTable back = ExcalHelper.RenderDataTableFromExcel(new MemoryStream(request.Body.ToArray()), "Sheet1", 0);
            Assert.Equal("李四", back.Rows[0]["姓名"]);
            // The integer 35 comes back as the string "35", so the column's type does not survive
            // the round trip.
            Assert.Equal("35", back.Rows[0]["年龄"]);
        }

        /// <summary>
        /// Keeps the headers and body that a response sends.
        /// </summary>
        private sealed class CaptureRequest : System.Web.Hosting.SimpleWorkerRequest
        {
            /// <summary>
            /// A later header with the same name replaces an earlier one.
            /// </summary>
            public readonly System.Collections.Generic.Dictionary<string, string> Headers = new System.Collections.Generic.Dictionary<string, string>();
            public readonly MemoryStream Body = new MemoryStream();

            /// <summary>
            /// The base request writes to TextWriter.Null, while the body is kept through the
            /// override below.
            /// </summary>
            public CaptureRequest() : base("default.aspx", "", TextWriter.Null)
            {
            }

            public override void SendUnknownResponseHeader(string name, string value)
            {
                Headers[name] = value;
            }

            public override void SendResponseFromMemory(byte[] data, int length)
            {
                // The response may arrive in several chunks, and each one is appended in order.
                Body.Write(data, 0, length);
            }
        }

        [Fact]
        public void EncryptString_RoundTripsWithBothKeys()
        {
            // Encrypt gives lowercase hexadecimal only, and Decrypt with no key turns it back into
            // the same mixed Chinese and ASCII text.
            string encrypted = EncryptString.Encrypt("教师档案 admin");
            Assert.Matches("^[0-9a-f]+$", encrypted);
            Assert.Equal("教师档案 admin", EncryptString.Decrypt(encrypted));
            // getEncryptConnectionSql encrypts with Config.defaultKey, so decrypting with that key
            // must return the plain value. Empty input to Encrypt gives null, not an empty string.
            string withConfigKey = Config.getEncryptConnectionSql("secret");
            Assert.Equal("secret", EncryptString.Decrypt(withConfigKey, Config.defaultKey));
            Assert.Null(EncryptString.Encrypt(""));
        }

        [Fact]
        public void GetConnectionString_DecryptsThePasswordFromAppConfig()
        {
            // The whole connection string, password included, is compared exactly, so any change
            // to its parts, their order or their spacing fails the test.
            Assert.Equal("Password = TeacherRecords2024;Data Source=127.0.0.1,14330;Initial Catalog=Resources;User ID=sa;", Config.getConnectionString());
        }

        [Fact]
        public void EncryptedCookie_IsStoredEncryptedAndReadBack()
        {
            TestEnvironment.NewContext();
            // SetEncryptedCookie writes only the response cookie, under the URL-encoded name, and
            // its value must not show the plain text even after URL-decoding.
            CookieEncrypt.SetEncryptedCookie("@admin", "管理员");
            HttpCookie sent = HttpContext.Current.Response.Cookies[HttpUtility.UrlEncode("@admin")];
            Assert.DoesNotContain("管理员", HttpUtility.UrlDecode(sent.Value));

            // The reading side looks at request cookies, so the sent cookie is copied into the
            // request before both readers are asked.
            HttpContext.Current.Request.Cookies.Add(sent);
            Assert.Equal("管理员", CookieEncrypt.GetEncryptedCookieValue("@admin"));
            Assert.Equal("管理员", SystemLogin.getKeyValue("@admin"));
        }

        [Fact]
        public void AdminNotLoginBack_WithoutCookie_WritesTheScriptForTheSignInPage()
        {
            // NewContext returns the writer that receives the response output.
            StringWriter output = TestEnvironment.NewContext();
            try
            {
                // With no admin cookie, AdminNotLoginBack writes a script that sends the top frame
                // to the admin sign-in page. It may also end the response by aborting the thread,
                // which the catch cancels.
                SystemLogin.AdminNotLoginBack(HttpContext.Current.Request);
            }
            catch (System.Threading.ThreadAbortException)
            {
                System.Threading.Thread.ResetAbort();
            }
            HttpContext.Current.Response.Flush();
            Assert.Contains("top.location.href='/login/SysLogin.aspx'", output.ToString());
        }

        [Fact]
        public void SignOut_ExpiresTheCookieAndSendsToTheRightSignInPage()
        {
            StringWriter output = TestEnvironment.NewContext();
            // Exist signs the admin out by sending the admin cookie back empty and already
            // expired, then writes the redirect script. It is called without a catch, so it is
            // expected to return normally.
            SystemLogin.Exist();
            HttpCookie admin = HttpContext.Current.Response.Cookies[HttpUtility.UrlEncode(SystemLogin.Admin)];
            Assert.Equal("", admin.Value);
            Assert.True(admin.Expires < System.DateTime.Now);
            HttpContext.Current.Response.Flush();
            Assert.Contains("<Script Language='JavaScript'>top.location.href='/login/SysLogin.aspx'</script>", output.ToString());

            output = TestEnvironment.NewContext();
            // TeacherExist does the same for the teacher cookie but redirects to the other sign-in
            // page.
            SystemLogin.TeacherExist();
            Assert.True(HttpContext.Current.Response.Cookies[HttpUtility.UrlEncode(SystemLogin.Teacher)].Expires < System.DateTime.Now);
            HttpContext.Current.Response.Flush();
            Assert.Contains("top.location.href='/login/Login.aspx'", output.ToString());
        }
    }
}
