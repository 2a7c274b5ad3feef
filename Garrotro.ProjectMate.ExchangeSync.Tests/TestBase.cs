/*
 * Base class for sync step tests. Before each test it builds fresh stubs, a SyncJobStub wired to
 * them, both sync steps over that job and a Given bound to the same stubs, so data added through
 * Given is what the steps see. Derived fixtures override Setup; an override that skips base.Setup
 * leaves these properties null.
 */
using Garrotro.ProjectMate.ExchangeSync.Tests.Stubs;
using Garrotro.ProjectMate.ExchangeSync.Tests.Stubs.Builders;
using NUnit.Framework;

namespace Garrotro.ProjectMate.ExchangeSync.Tests
{
    public class TestBase
    {
        protected SyncJobStub SyncJob { get; private set; }
        protected ServiceParametersStub ServiceParameters { get; private set; }
        protected ProjectMateDataAdapterStub ProjectMateDataAdapter { get; private set; }
        protected ExchangeDataAdapterStub ExchangeDataAdapter { get; private set; }
        protected global::Garrotro.ProjectMate.ExchangeSync.CourtMeetingSyncStep CourtMeetingSyncStep { get; private set; }
        protected MeetingRequestSyncStep MeetingRequestSyncStep { get; private set; }
        protected Given Given { get; private set; }

        /// <summary>
        /// NUnit 3.6 finds inherited set-up methods only when they are public.
        /// </summary>
        [SetUp]
        public void SetupTest()
        {
            Setup();
        }

        protected virtual void Setup()
        {
            ProjectMateDataAdapter = new ProjectMateDataAdapterStub();
            ExchangeDataAdapter = new ExchangeDataAdapterStub();
            // Taken from the ProjectMate stub, so the job and the adapter share one parameters
            // object.
            ServiceParameters = ProjectMateDataAdapter.ServiceParameters;
            // CurrentUser is a new User with no properties set here.
            SyncJob = new SyncJobStub { CurrentUser = new User(), ServiceParameters = ServiceParameters, PjmAdapter = ProjectMateDataAdapter, MseAdapter = ExchangeDataAdapter };
            CourtMeetingSyncStep = new global::Garrotro.ProjectMate.ExchangeSync.CourtMeetingSyncStep(SyncJob);
            MeetingRequestSyncStep = new MeetingRequestSyncStep(SyncJob);
            Given = new Given(ProjectMateDataAdapter, ExchangeDataAdapter);
        }
    }
}
