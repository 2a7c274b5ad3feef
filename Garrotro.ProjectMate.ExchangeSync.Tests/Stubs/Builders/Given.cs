/*
 * Fluent builders that put test data into the in-memory adapter stubs. Given hands out one builder
 * per kind of item, each bound to the stub that should hold it: ProjectMate court meetings,
 * meeting requests and links go to the ProjectMate stub, and Exchange court meetings go to the
 * Exchange stub. A test chains settings and ends with Please, which returns the item after adding
 * it to the stub's collection unless NotInDataContext was chosen. Only the ProjectMate court
 * meeting builder makes a fresh item on each Please; the other builders hand back the one item
 * they started with.
 */
using System;
using System.Collections.Generic;
using Garrotro.Adf.Domain;
using Garrotro.Adf.Tests.Shared;

namespace Garrotro.ProjectMate.ExchangeSync.Tests.Stubs.Builders
{
    public class Given
    {
        private readonly ProjectMateDataAdapterStub pjmAdapter;
        private readonly ExchangeDataAdapterStub mseAdapter;

        public Given(ProjectMateDataAdapterStub pjmAdapter, ExchangeDataAdapterStub mseAdapter)
        {
            this.pjmAdapter = pjmAdapter;
            this.mseAdapter = mseAdapter;
        }

        public ProjectMateCourtMeetingBuilder ProjectMateCourtMeeting() { return new ProjectMateCourtMeetingBuilder(pjmAdapter); }
        public ExchangeCourtMeetingBuilder ExchangeCourtMeeting() { return new ExchangeCourtMeetingBuilder(mseAdapter); }
        /// <summary>
        /// Links are kept by the ProjectMate stub, so this builder gets pjmAdapter.
        /// </summary>
        public ExchangeLinkBuilder ExchangeLink() { return new ExchangeLinkBuilder(pjmAdapter); }

        public ProjectMateMeetingRequestBuilder ProjectMateMeetingRequest() { return new ProjectMateMeetingRequestBuilder(pjmAdapter); }
    }

    /// <summary>
    /// Applies the settings when Please builds the item, so AsStub may come after them.
    /// </summary>
    public class ProjectMateCourtMeetingBuilder
    {
        private readonly ProjectMateDataAdapterStub adapter;
        /// <summary>
        /// Settings are stored, not applied, and run in order on each new item in Please, so a
        /// later setting of the same property wins.
        /// </summary>
        private readonly List<Action<ProjectMateCourtMeeting>> settings = new List<Action<ProjectMateCourtMeeting>>();
        /// <summary>
        /// By default Please makes a plain ProjectMateCourtMeeting and adds it to the stub's
        /// CourtMeetings.
        /// </summary>
        private bool asStub, inDataContext = true;

        public ProjectMateCourtMeetingBuilder(ProjectMateDataAdapterStub adapter) { this.adapter = adapter; }

        private ProjectMateCourtMeetingBuilder With(Action<ProjectMateCourtMeeting> setting)
        {
            settings.Add(setting);
            return this;
        }

        public ProjectMateCourtMeetingBuilder WithFileAs(string value) { return With(i => i.CourtMeetingFileAs = value); }
        public ProjectMateCourtMeetingBuilder WithComments(string value) { return With(i => i.CourtMeetingComments = value); }
        public ProjectMateCourtMeetingBuilder WithRowVersion(long value) { return With(i => i.RowVersion = value); }
        public ProjectMateCourtMeetingBuilder WithProjectNumber(string value) { return With(i => i.ProjectNumber = value); }
        public ProjectMateCourtMeetingBuilder WithLegalCaseNumber(string value) { return With(i => i.LegalCaseNumber = value); }
        public ProjectMateCourtMeetingBuilder WithInstanceType(string value) { return With(i => i.InstanceType = value); }
        public ProjectMateCourtMeetingBuilder WithCourtInstitution(string value) { return With(i => i.CourtInstitution = value); }
        public ProjectMateCourtMeetingBuilder WithCourtInstitutionCode(string value) { return With(i => i.CourtInstitutionCode = value); }
        public ProjectMateCourtMeetingBuilder WithCourtInstitutionShortName(string value) { return With(i => i.CourtInstitutionShortName = value); }
        public ProjectMateCourtMeetingBuilder WithVideoconferencingCourtInstitution(string value) { return With(i => i.VideoconferencingCourtInstitution = value); }
        public ProjectMateCourtMeetingBuilder WithRoom(string value) { return With(i => i.Room = value); }
        public ProjectMateCourtMeetingBuilder WithJudge(string value) { return With(i => i.Judge = value); }
        public ProjectMateCourtMeetingBuilder WithSecretary(string value) { return With(i => i.Secretary = value); }
        public ProjectMateCourtMeetingBuilder WithSecretaryPhone(string value) { return With(i => i.SecretaryPhone = value); }
        public ProjectMateCourtMeetingBuilder WithResult(string value) { return With(i => i.Result = value); }
        public ProjectMateCourtMeetingBuilder WithCourtMeetingResultId(CourtMeetingResult value) { return With(i => i.CourtMeetingResultId = value); }
        public ProjectMateCourtMeetingBuilder WithNextCourtMeetingDate(DateTime value) { return With(i => i.NextCourtMeetingDate = value); }
        public ProjectMateCourtMeetingBuilder WithTermOfAppeal(DateTime value) { return With(i => i.TermOfAppeal = value); }
        public ProjectMateCourtMeetingBuilder WithLegalCaseWebPageLink(string value) { return With(i => i.LegalCaseWebPageLink = value); }
        public ProjectMateCourtMeetingBuilder WithLegalCaseSide(string value) { return With(i => i.LegalCaseSide = value); }
        public ProjectMateCourtMeetingBuilder SynchronizedWithKadArbitr() { return With(i => i.SynchronizedWithKadArbitr = true); }
        public ProjectMateCourtMeetingBuilder AsStub() { asStub = true; return this; }
        /// <summary>
        /// Leaves the built item out of the stub's CourtMeetings, so only the caller holds it.
        /// </summary>
        public ProjectMateCourtMeetingBuilder NotInDataContext() { inDataContext = false; return this; }

        /// <summary>
        /// Id is assigned from Id.Next before the settings run; calling Please again builds and
        /// adds another item with the same settings.
        /// </summary>
        public ProjectMateCourtMeeting Please()
        {
            // The stub subclass records calls to UpdateFrom in WasUpdated.
            var item = asStub ? new ProjectMateCourtMeetingStub() : new ProjectMateCourtMeeting();
            item.Id = Id.Next;
            settings.ForEach(setting => setting(item));
            if (inDataContext)
                adapter.CourtMeetings.Add(item);
            return item;
        }
    }

    public class ExchangeCourtMeetingBuilder
    {
        private readonly ExchangeDataAdapterStub adapter;
        /// <summary>
        /// Settings go straight into this one item, and Please adds that same instance every time
        /// it is called.
        /// </summary>
        private readonly ExchangeCourtMeetingStub item = new ExchangeCourtMeetingStub();

        public ExchangeCourtMeetingBuilder(ExchangeDataAdapterStub adapter) { this.adapter = adapter; }

        public ExchangeCourtMeetingBuilder WithFileAs(string value) { item.FileAs = value; return this; }
        /// <summary>
        /// Overrides the modification time the stub starts with.
        /// </summary>
        public ExchangeCourtMeetingBuilder ModifiedAt(DateTime value) { item.Modified = value; return this; }

        public ExchangeCourtMeetingStub Please()
        {
            adapter.CourtMeetings.Add(item);
            return item;
        }
    }

    public class ExchangeLinkBuilder
    {
        private readonly ProjectMateDataAdapterStub adapter;
        private readonly ExchangeLinkStub link = new ExchangeLinkStub();

        public ExchangeLinkBuilder(ProjectMateDataAdapterStub adapter) { this.adapter = adapter; }

        /// <summary>
        /// Takes Id and ClassName from the item and, through Having, its XML as Data, produced at
        /// the time of the call, so later changes to the item leave Data as it was.
        /// </summary>
        public ExchangeLinkBuilder Linking(ProjectMateItem pjmItem)
        {
            link.Id = pjmItem.Id;
            link.ClassName = pjmItem.ClassName;
            return Having(pjmItem);
        }

        /// <summary>
        /// The item is made here and never added to the stub, so the link names a court meeting
        /// that the ProjectMate side lacks.
        /// </summary>
        public ExchangeLinkBuilder LinkingNonexistentPjmCourtMeeting() { return Linking(new ProjectMateCourtMeeting { Id = Id.Next }); }
        /// <summary>
        /// Called on its own, it replaces only Data and keeps Id and ClassName, so Data can
        /// describe a copy that differs from the linked item.
        /// </summary>
        public ExchangeLinkBuilder Having(ProjectMateItem pjmItemCopy) { link.Data = pjmItemCopy.ToXml(); return this; }
        public ExchangeLinkBuilder With(IExchangeCourtMeeting mseItem) { link.ExchangeID = mseItem.ExchangeId; return this; }
        /// <summary>
        /// The "-removed" part sets this ExchangeID apart from the ids that
        /// ExchangeCourtMeetingStub gives itself.
        /// </summary>
        public ExchangeLinkBuilder WithNonExistentMseItem() { link.ExchangeID = "AAMk-removed" + Id.Next; return this; }
        public ExchangeLinkBuilder WithSyncTime(DateTime value) { link.SyncTime = value; return this; }

        public ExchangeLinkStub Please()
        {
            adapter.Links.Add(link);
            return link;
        }
    }

    public class ProjectMateMeetingRequestBuilder
    {
        private readonly ProjectMateDataAdapterStub adapter;

        public ProjectMateMeetingRequestBuilder(ProjectMateDataAdapterStub adapter) { this.adapter = adapter; }

        public ProjectMateMeetingRequest Please()
        {
            // Only the Id is set; the item is wrapped and added to the stub's MeetingRequests.
            var item = new ProjectMateMeetingRequest(new ProjectMateMeetingRequestInternal { Id = Id.Next });
            adapter.MeetingRequests.Add(item);
            return item;
        }
    }
}
