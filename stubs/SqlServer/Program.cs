// Stand-in for SQL Server: a small TDS 7.4 server on 127.0.0.1 that hands every statement to
// SQLite (Microsoft.Data.Sqlite) after the few rewrites the project's own T-SQL needs (TSqlRewriter).
// Usage: SqlServer --port 14330 --db FILE --schema schema.sql --user sa --password PW
using System.Net;
using System.Net.Sockets;
using System.Text;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var options = new Dictionary<string, string>();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                options[args[i].TrimStart('-')] = args[i + 1];
            }
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            int port = int.Parse(options.GetValueOrDefault("port", "14330"));
            string db = options["db"];
            string connectionString = new SqliteConnectionStringBuilder { DataSource = db }.ToString();

            bool isNew = !File.Exists(db);
            using (var conn = new SqliteConnection(connectionString))
            {
                conn.Open();
                using var cmd = conn.CreateCommand();
                cmd.CommandText = "PRAGMA journal_mode=WAL;";
                cmd.ExecuteNonQuery();
                if (isNew && options.TryGetValue("schema", out string schema))
                {
                    cmd.CommandText = TSqlRewriter.Rewrite(File.ReadAllText(schema));
                    cmd.ExecuteNonQuery();
                }
            }

            // Accepts connections only on the loopback address, whereas SQL Server's TCP listener
            // can take connections from other hosts.
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + port);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                var session = new TdsSession(client, connectionString, options.GetValueOrDefault("user", "sa"), options.GetValueOrDefault("password", ""));
                new Thread(session.Run) { IsBackground = true }.Start();
            }
        }
    }
}
