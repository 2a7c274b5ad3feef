/*
 * Exercises ExchangeDataAdapter against the mailbox store file named by the EWS_STUB_STORE
 * variable. UseFreshStore sets a new file name once for the fixture, so its tests share one store,
 * and items made by one test remain for later ones. Job builds a SyncJobStub with Exchange
 * settings, a user with one-month sync periods and a real SyncJobServiceLogger; Adapter wraps that
 * job and impersonates the address. Other fixtures reuse both helpers.
 */
using System;
using System.IO;
using System.Linq;
using Garrotro.ProjectMate.ExchangeSync.Logging;
using Garrotro.ProjectMate.ExchangeSync.Tests.Stubs;
using Microsoft.Exchange.WebServices.Data;
using NUnit.Framework;

namespace Garrotro.ProjectMate.ExchangeSync.Tests.Adapters
{
    /// <summary>
    /// The real adapter against the Exchange API stand-in and a fresh copy of its mailbox store.
    /// </summary>
    public class ExchangeDataAdapterTests
    {
        [OneTimeSetUp]
        public void UseFreshStore()
        {
            // This must run before any adapter is built; a GUID in the name gives a file that no
            // earlier run has used.
            Environment.SetEnvironmentVariable("EWS_STUB_STORE", Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml"));
        }

        internal static SyncJobStub Job(string email, bool extendedLogging = false)
        {
            var job = new SyncJobStub
            {
                Configuration = new SyncJobConfigurationElementStub
                {
                    ExchangeVersion = "Exchange2010_SP2", UserName = "pjm2mse", Password = "Sync-2026",
                    ExtendedLoggingEnabled = extendedLogging, ExchangeSyncLoggerConfigFileFullPath = "NLog.config",
                    ExchangeSyncLoggerName = "Sync", ExchangeSyncSysLoggerName = "Sys"
                },
                CurrentUser = new User { SmtpAddress = email, CalendarSyncPeriod = CalendarSyncPeriod.OneMonth, MeetingRequestSyncPeriod = CalendarSyncPeriod.OneMonth }
            };
            // The logger takes the job itself, so it can only be attached once the job object
            // exists.
            job.Logger = new SyncJobServiceLogger(job, new ExternalExceptionLogger(), new Config());
            return job;
        }

        internal static ExchangeDataAdapter Adapter(string email)
        {
            var adapter = new ExchangeDataAdapter(Job(email));
            // Impersonation ties every call this adapter makes to the given mailbox, which is what
            // keeps the two users apart in the next test.
            adapter.Service.ImpersonatedUserId = new ImpersonatedUserId(ConnectingIdType.SmtpAddress, email);
            return adapter;
        }

        [Test]
        public void MeetingRequestIsFoundOnlyInItsUsersCalendar()
        {
            var petrov = Adapter("petrov@example.com");
            var smirnova = Adapter("smirnova@example.com");
            // Created through petrov's adapter only.
            petrov.CreateMeetingRequest(new ProjectMateMeetingRequest(new ProjectMateMeetingRequestInternal
            {
                FileAs = "Planning", Start = DateTime.Today.AddHours(10), End = DateTime.Today.AddHours(11)
            }));

            petrov.LoadMeetingRequests();
            smirnova.LoadMeetingRequests();

            Assert.That(petrov.MeetingRequests.Select(m => m.Subject), Does.Contain("Planning"));
            Assert.That(smirnova.MeetingRequests.Select(m => m.Subject), Does.Not.Contain("Planning"));
        }

        [Test]
        public void CourtMeetingIsCreatedUpdatedAndDeleted()
        {
            var adapter = Adapter("volkov@example.com");
            var pjmItem = new ProjectMateCourtMeeting { ProjectNumber = "P-7", Start = DateTime.Today.AddHours(10), End = DateTime.Today.AddHours(11) };
            var created = adapter.CreateCourtMeeting(pjmItem);
            pjmItem.CourtInstitutionCode = "A40";
            // The update runs after the institution code changes, so the loaded subject, made of
            // the project number and that code, shows the update reached the store.
            created.UpdateFromPjmItem(pjmItem);

            adapter.LoadCourtMeetings();
            var loaded = (ExchangeCourtMeeting)adapter.CourtMeetings.Single(m => m.ExchangeId == created.ExchangeId);
            // Holds the state left by the first load; the load after deleting must leave a
            // different value.
            string stateBeforeDelete = adapter.LastSyncState;
            adapter.DeleteCourtMeeting(loaded);
            adapter.LoadCourtMeetings();

            Assert.That(loaded.Subject, Is.EqualTo("P-7 | Судебное заседание в A40"));
            Assert.That(adapter.CourtMeetings.Select(m => m.ExchangeId), Does.Not.Contain(created.ExchangeId));
            Assert.That(adapter.LastSyncState, Is.Not.EqualTo(stateBeforeDelete));
        }

        [Test]
        public void UnknownImpersonatedMailboxFails()
        {
            // An address with no mailbox in the store fails on its first load with
            // ErrorNonExistentMailbox.
            Assert.That(() => Adapter("nobody@example.com").LoadMeetingRequests(),
                Throws.TypeOf<ServiceResponseException>().With.Property("ErrorCode").EqualTo(ServiceError.ErrorNonExistentMailbox));
        }
    }
}
