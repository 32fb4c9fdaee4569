/*
 * Gets a free loopback port by binding a listener to port 0 and releasing it, then finds the
 * repository root. It runs the database script to completion, starts the site process and polls
 * until the site accepts connections. Only after that are Globals set, so every test built on this
 * fixture sees a reachable site and database. Dispose stops only the site process and leaves the
 * database running.
 */
using System;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ReputationLib;

namespace ReputationLib.Tests
{
    /// <summary>
    /// Starts the local MariaDB (mariadb.sh) and the stand-in site (stubs/RepSite) on a free port
    /// and points Globals at them. ReputationScraper.Tests compiles this file too.
    /// </summary>
    public class RepSiteFixture : IDisposable
    {
        private readonly Process m_site;

        public RepSiteFixture()
        {
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();

            string root = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test output folder until it reaches the folder holding
            // Solution.slnx.
            while (!File.Exists(Path.Combine(root, "Solution.slnx")))
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));

            Process.Start(new ProcessStartInfo("bash",
                string.Format("\"{0}\"", Path.Combine(root, "tests", "ReputationLib.Tests", "mariadb.sh"))) { UseShellExecute = false }).WaitForExit();
            m_site = Process.Start(new ProcessStartInfo("python3",
                string.Format("\"{0}\" {1}", Path.Combine(root, "stubs", "RepSite", "repsite.py"), port)) { UseShellExecute = false });
            // Makes up to 100 tries 100 ms apart, about 10 s in all; construction goes on even if
            // the site never answers.
            for (int i = 0; i < 100; i++)
            {
                try { new TcpClient("127.0.0.1", port).Close(); break; }
                catch (SocketException) { Thread.Sleep(100); }
            }

            Globals.SiteUrl = string.Format("http://127.0.0.1:{0}/", port);
            Globals.ProviderName = "MySqlConnector";
            Globals.ConnectionString = "Server=127.0.0.1;Port=3306;Database=Reputationator;User ID=rep;Password=rep;";
        }

        /// <summary>Runs test-side SQL with @p0, @p1, ... parameters; returns the first value.</summary>
        public static object Sql(string sql, params object[] values)
        {
            using (DbConnection connection = DbProviderFactories.GetFactory(Globals.ProviderName).CreateConnection())
            {
                connection.ConnectionString = Globals.ConnectionString;
                connection.Open();
                DbCommand command = connection.CreateCommand();
                command.CommandText = sql;
                // Parameters are named by position, so the first value binds to @p0 and the second
                // to @p1.
                for (int i = 0; i < values.Length; i++)
                {
                    DbParameter parameter = command.CreateParameter();
                    parameter.ParameterName = "@p" + i;
                    parameter.Value = values[i];
                    command.Parameters.Add(parameter);
                }
                // ExecuteScalar gives the first column of the first row, or null when there is no
                // row.
                return command.ExecuteScalar();
            }
        }

        public void Dispose()
        {
            m_site.Kill();
            m_site.Dispose();
        }
    }

}
