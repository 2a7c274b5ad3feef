/*
 * Checks, through the logger built by ExchangeDataAdapterTests.Job, that Info goes to the Sync
 * logger and SysInfo to Sys, both prefixed "[Repo / Load]: ", and that ExtendedLogMessage writes
 * only when extended logging is on. Output lands in sync.log in the test directory, which is
 * deleted first so only this test's lines are compared.
 */
using System.IO;
using NUnit.Framework;

namespace Garrotro.ProjectMate.ExchangeSync.Tests.Adapters
{
    public class SyncJobServiceLoggerTests
    {
        [TestCase(false, "Sync|[Repo / Load]: main\nSys|[Repo / Load]: system\n")]
        [TestCase(true, "Sync|[Repo / Load]: main\nSys|[Repo / Load]: system\nSync|extended\n")]
        public void MessagesAreRoutedToMainAndSystemLoggers(bool extendedLogging, string expected)
        {
            string log = Path.Combine(TestContext.CurrentContext.TestDirectory, "sync.log");
            File.Delete(log);
            var logger = ExchangeDataAdapterTests.Job("petrov@example.com", extendedLogging).Logger;

            logger.Info("Repo", "Load", "main");
            logger.SysInfo("Repo", "Load", "system");
            logger.ExtendedLogMessage("extended");

            Assert.That(File.ReadAllText(log), Is.EqualTo(expected));
        }
    }
}
