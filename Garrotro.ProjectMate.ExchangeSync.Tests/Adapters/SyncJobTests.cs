/*
 * Runs one full SyncJob pass with only CourtMeetingSyncStep, using a TdsServer over a temp copy of
 * the "data" folder and a mailbox store file in that copy, then checks that every user's calendar
 * holds both hearings. Working on a copy keeps the files written here out of the shared folder.
 */
using System;
using System.IO;
using System.Linq;
using Garrotro.ProjectMate.ExchangeSync.Configuration;
using NUnit.Framework;

namespace Garrotro.ProjectMate.ExchangeSync.Tests.Adapters
{
    /// <summary>
    /// The whole court hearing sync through the real adapters, against both stand-ins.
    /// </summary>
    public class SyncJobTests
    {
        [Test]
        public void CourtMeetingsReachEveryUsersCalendar()
        {
            string data = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            foreach (string file in Directory.GetFiles(Path.Combine(TestContext.CurrentContext.TestDirectory, "data")))
                File.Copy(file, Path.Combine(data, Path.GetFileName(file)));
            var nulls = "LegalCaseNumber InstanceType CourtInstitution CourtInstitutionShortName VideoconferencingCourtInstitution Room Judge Secretary SecretaryPhone Result LegalCaseWebPageLink LegalCaseSide FileAs Comments".Split(' ');
            // Builds one tab-separated row in header order: id 100+day, row version 1, 10:00 to
            // 11:00 on the day that many days ahead in "s" format, project "P-"+day, institution
            // "A40", result 0, two NULL dates, flag 0, then NULL for every name in nulls;
            // hearing(2) gives id 102 and project "P-2".
            Func<int, string> hearing = day => string.Join("\t", 100 + day, 1, DateTime.Today.AddDays(day).AddHours(10).ToString("s"),
                DateTime.Today.AddDays(day).AddHours(11).ToString("s"), "P-" + day, "A40", 0, "NULL", "NULL", 0) + string.Concat(nulls.Select(n => "\tNULL"));
            // Each header cell is "Name:type", and every name from nulls becomes an nvarchar
            // column.
            File.WriteAllLines(Path.Combine(data, "exch.GetCourtMeetings.tsv"), new[]
            {
                "CourtMeetingID:int\tRowVersion:bigint\tStart:datetime\tEnd:datetime\tProjectNumber:nvarchar\tCourtInstitutionCode:nvarchar\tCourtMeetingResultID:int\t" +
                "NextCourtMeetingDate:datetime\tTermOfAppeal:datetime\tSynchronizedWithKadArbitr:bit" + string.Concat(nulls.Select(n => "\t" + n + ":nvarchar")),
                hearing(1), hearing(2)
            });
            // Header only, so no links exist yet and each hearing has to be created in Exchange.
            File.WriteAllText(Path.Combine(data, "exch.GetExchangeLinks.tsv"), "ItemID:int\tClassName:nvarchar\tExchangeID:nvarchar\tData:nvarchar\tSyncTime:datetime");
            File.WriteAllText(Path.Combine(data, "exch.CreateExchangeLink.tsv"), "");
            File.WriteAllText(Path.Combine(data, "exch.UpdateSyncState.tsv"), "");
            // The variable stays set after the run, so the adapters built below for checking read
            // the same store the job wrote.
            Environment.SetEnvironmentVariable("EWS_STUB_STORE", Path.Combine(data, "store.xml"));
            var job = new SyncJob(new SyncJobConfigurationElement
            {
                ConnectionString = ProjectMateDataAdapterTests.StartServer(data), ExchangeWebServiceUri = "https://127.0.0.1/EWS/Exchange.asmx",
                ExchangeVersion = "Exchange2010_SP2", UserName = "pjm2mse", Password = "Sync-2026",
                ExchangeSyncLoggerConfigFileFullPath = "NLog.config", ExchangeSyncLoggerName = "Sync", ExchangeSyncSysLoggerName = "Sys"
            }, new Config());
            job.Initialize(new ProjectMateDataAdapter(job), new ExchangeDataAdapter(job), new SyncStep[] { new ExchangeSync.CourtMeetingSyncStep(job) });

            job.Invoke(null);

            foreach (string email in new[] { "petrov@example.com", "smirnova@example.com", "volkov@example.com" })
            {
                var adapter = ExchangeDataAdapterTests.Adapter(email);
                adapter.LoadCourtMeetings();
                // Order is ignored, and the email labels which user's calendar failed.
                Assert.That(adapter.CourtMeetings.Select(m => ((ExchangeItem)m).Subject),
                    Is.EquivalentTo(new[] { "P-1 | Судебное заседание в A40", "P-2 | Судебное заседание в A40" }), email);
            }
        }
    }
}
