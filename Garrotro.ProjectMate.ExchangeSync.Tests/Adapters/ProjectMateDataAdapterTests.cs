/*
 * Runs ProjectMateDataAdapter against a TdsServer from SqlServerStandIn that answers from the test
 * "data" folder. The server starts once per fixture, and its connection string is kept in a static
 * field; each test gets a new adapter over a SyncJobStub holding that string and user Id 1.
 * SyncJobTests reuses StartServer with a folder of its own.
 */
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Garrotro.ProjectMate.ExchangeSync.Tests.Stubs;
using NUnit.Framework;
using SqlServerStandIn;

namespace Garrotro.ProjectMate.ExchangeSync.Tests.Adapters
{
    /// <summary>
    /// The real adapter against the SQL Server stand-in and its data files.
    /// </summary>
    public class ProjectMateDataAdapterTests
    {
        private static string connectionString;
        private ProjectMateDataAdapter adapter;

        [OneTimeSetUp]
        public void StartServer()
        {
            connectionString = StartServer(Path.Combine(TestContext.CurrentContext.TestDirectory, "data"));
        }

        /// <summary>Starts the stand-in on a free port over the data folder; returns its connection string.</summary>
        internal static string StartServer(string dataFolder)
        {
            // Binding port 0 lets the system pick a free port; the probe stops at once so the
            // TdsServer can bind that port itself.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            new TdsServer(port, dataFolder).Start();
            return "Data Source=127.0.0.1," + port + ";Initial Catalog=PJMDB;User ID=sync;Password=sync";
        }

        [SetUp]
        public void Setup()
        {
            var configuration = new SyncJobConfigurationElementStub { ConnectionString = connectionString };
            adapter = new ProjectMateDataAdapter(new SyncJobStub { Configuration = configuration, CurrentUser = new User { Id = 1 } });
        }

        [Test]
        public void UsersComeWithAllTheirEmails()
        {
            // Each user's SmtpAddress comes with all its Emails in the order returned; petrov's
            // first entry keeps its capital letter, so addresses are not lower-cased on the way.
            Assert.That(adapter.GetUsers().Select(u => u.SmtpAddress + ": " + string.Join(", ", u.Emails)), Is.EqualTo(new[]
            {
                "petrov@example.com: Petrov@example.com, i.petrov@example.com, ivan.petrov@example.com",
                "smirnova@example.com: smirnova@example.com, a.smirnova@example.com",
                "volkov@example.com: volkov@example.com, o.volkov@example.com"
            }));
        }

        [Test]
        public void ParametersAreRead()
        {
            var parameters = adapter.GetParameters();

            Assert.That(new object[] { parameters.CourtMeetingsSyncMode, parameters.MeetingRequestsSyncMode, parameters.KadArbitrSyncEnabled },
                Is.EqualTo(new object[] { SynchronizationMode.TwoWay, SynchronizationMode.ProjectMateToExchange, true }));
        }

        [Test]
        public void MissingProcedureFails()
        {
            // The shared data folder gives no result for the court meeting procedure, so the
            // server answers with error 2812, the SQL Server number for a stored procedure it
            // cannot find.
            Assert.That(() => adapter.LoadCourtMeetings(), Throws.TypeOf<SqlException>().With.Property("Number").EqualTo(2812));
        }
    }
}
