using System;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using Xunit;

namespace AccAllService.Tests
{
    /// <summary>
    /// Starts the SQL Server stand-in with db/ on a free port, points the settings at it, and
    /// hosts the four services on another free port, as the README's start command does.
    /// </summary>
    public class ServiceFixture : IDisposable
    {
        private readonly Process sqlServer;
        private readonly ServiceHost[] hosts;
        private readonly string servicePort;
        private readonly System.Text.StringBuilder errors = new System.Text.StringBuilder();
        public string ConnectionString { get; private set; }

        public ServiceFixture()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up parent directories until one contains the solution file.
            while (!File.Exists(Path.Combine(root, "AccAllService.sln")))
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            string configuration = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar)).Parent.Name;
            string sqlPort = FreePort();
            // Ordinal sorting runs the scripts in file-name order regardless of culture, and each
            // path is quoted so spaces in it survive.
            string scripts = string.Join(" ", Directory.GetFiles(Path.Combine(root, "db"), "*.sql").OrderBy(f => f, StringComparer.Ordinal).Select(f => "\"" + f + "\""));
            sqlServer = Process.Start(new ProcessStartInfo("dotnet",
                "\"" + Path.Combine(root, "stubs", "SqlServer", "bin", configuration, "net10.0", "SqlServer.dll") + "\" --port " + sqlPort + " --db :memory: " + scripts)
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            // Both redirected streams are drained asynchronously so the child cannot block on a
            // full pipe; stdout is discarded, while stderr is collected for WaitForPort's error
            // message.
            sqlServer.OutputDataReceived += (sender, e) => { };
            sqlServer.BeginOutputReadLine();
            sqlServer.ErrorDataReceived += (sender, e) => { if (e.Data != null) errors.AppendLine(e.Data); };
            sqlServer.BeginErrorReadLine();
            ConnectionString = "Data Source=127.0.0.1," + sqlPort + ";Initial Catalog=AccAll;User ID=acc;Password=acc;Encrypt=False";
            Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data"));
            File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data", "Settings.txt"), "DataConnectionString: " + ConnectionString + "\n");
            WaitForPort(int.Parse(sqlPort));

            servicePort = FreePort();
            hosts = new[]
            {
                Host.Program.Open(typeof(AccLogin), typeof(IAccLogin), servicePort),
                Host.Program.Open(typeof(AccCoding), typeof(IAccCoding), servicePort),
                Host.Program.Open(typeof(AccCustRep), typeof(IAccCustRep), servicePort),
                Host.Program.Open(typeof(CookieManagmentService), typeof(ICookieManagmentService), servicePort),
            };
        }

        /// <summary>
        /// A client of the service whose contract is T, through the host's endpoint.
        /// </summary>
        public T Client<T>(string serviceClass)
        {
            var binding = new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue };
            var factory = new ChannelFactory<T>(binding, "http://127.0.0.1:" + servicePort + "/" + serviceClass + ".svc");
            // Applied to the contract before CreateChannel opens the factory.
            Host.KnownTypesSerializerBehavior.Apply(factory.Endpoint.Contract);
            return factory.CreateChannel();
        }

        public int Execute(string sql, params object[] values)
        {
            using (var connection = new SqlConnection(ConnectionString))
            using (SqlCommand command = Command(connection, sql, values))
                return command.ExecuteNonQuery();
        }

        public DataTable Query(string sql, params object[] values)
        {
            using (var connection = new SqlConnection(ConnectionString))
            using (SqlCommand command = Command(connection, sql, values))
            {
                var table = new DataTable();
                // Load reads the whole result set into the table before the connection is
                // disposed.
                table.Load(command.ExecuteReader());
                return table;
            }
        }

        /// <summary>
        /// Opens the connection and returns the command. The caller disposes both the command and
        /// the connection.
        /// </summary>
        private static SqlCommand Command(SqlConnection connection, string sql, object[] values)
        {
            connection.Open();
            var command = new SqlCommand(sql, connection);
            for (int i = 0; i < values.Length; i++)
                command.Parameters.AddWithValue("@p" + i, values[i]);
            return command;
        }

        public void Dispose()
        {
            // Abort closes the hosts without waiting for in-flight calls.
            foreach (ServiceHost host in hosts)
                host.Abort();
            sqlServer.Kill();
            sqlServer.WaitForExit();
        }

        private static string FreePort()
        {
            // Port 0 lets the OS pick an unused port, which is read and released straight away.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port.ToString();
        }

        private void WaitForPort(int port)
        {
            for (int attempt = 0; attempt < 300; attempt++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port))
                        return;
                }
                catch (SocketException)
                {
                    if (sqlServer.HasExited)
                        break;
                    Thread.Sleep(100);
                }
            }
            throw new InvalidOperationException("The SQL Server stand-in did not start on port " + port + ": " + errors + " " + sqlServer.StartInfo.Arguments);
        }
    }

    /// <summary>
    /// xUnit creates one ServiceFixture for every test class in the "services" collection and
    /// disposes it after the last of them.
    /// </summary>
    [CollectionDefinition("services")]
    public class ServicesCollection : ICollectionFixture<ServiceFixture>
    {
    }
}
