/*
 * Reconciles the current user's ProjectMate court meetings with appointments in their Exchange
 * calendar, pairing items through stored links. Run loads both sides first. For each ProjectMate
 * meeting it then creates an Exchange item and a link when none exists, drops a link whose
 * Exchange item is gone, or picks a sync direction by checking each side against its link. Links
 * whose ProjectMate meeting has disappeared get their Exchange item deleted. Last, the Exchange
 * sync state captured during loading is saved for the calendar object type.
 */
using System;
using System.Linq;

namespace Garrotro.ProjectMate.ExchangeSync
{
    /// <summary>
    /// Синхронизация судебных заседаний ProjectMate с календарём Exchange
    /// </summary>
    public class CourtMeetingSyncStep : SyncStep
    {
        public CourtMeetingSyncStep(ISyncJob job) : base(job)
        {
        }

        /// <summary>
        /// Из режимов службы и пользователя берётся более строгий: режим пользователя - только
        /// при двусторонней синхронизации службы
        /// </summary>
        public SynchronizationMode SyncMode
        {
            // The service mode wins unless it is TwoWay. Only then does the user's own mode apply.
            // Example: service TwoWay with user mode X gives X; any other service mode is used as
            // is, whatever the user chose.
            get
            {
                return Job.ServiceParameters.CourtMeetingsSyncMode == SynchronizationMode.TwoWay
                    ? Job.CurrentUser.CourtMeetingsSyncMode : Job.ServiceParameters.CourtMeetingsSyncMode;
            }
        }

        public override void Run()
        {
            // PjmAdapter.LoadCourtMeetings also reloads Links, so the filter on the next lines
            // must run after it and not before.
            PjmAdapter.LoadCourtMeetings();
            MseAdapter.LoadCourtMeetings();
            var links = PjmAdapter.Links.Where(l => l.ClassName == ProjectMateCourtMeeting.CourtMeetingClassName).ToList();

            foreach (ProjectMateCourtMeeting pjmItem in PjmAdapter.CourtMeetings)
            {
                var link = links.FirstOrDefault(l => l.Id == pjmItem.Id);
                // An Exchange item is looked up only for linked meetings, matching the link's
                // ExchangeID against the loaded calendar items.
                var mseItem = link == null ? null : MseAdapter.CourtMeetings.FirstOrDefault(m => m.ExchangeId == link.ExchangeID);
                // A meeting without a link is created in Exchange and linked whatever SyncMode is.
                // A link whose Exchange item is missing is only torn off, so the meeting becomes
                // unlinked and is created anew on the next run.
                if (link == null)
                    PjmAdapter.CreateExchangeLink(pjmItem, MseAdapter.CreateCourtMeeting(pjmItem));
                else if (mseItem == null)
                    PjmAdapter.TearOffExchangeLink(link);
                else
                    Synchronize(pjmItem, mseItem, link);
            }

            // Связи заседаний, которых больше нет в ProjectMate
            foreach (var link in links.Where(l => PjmAdapter.CourtMeetings.All(c => c.Id != l.Id)))
            {
                // The Exchange item is deleted only if it is still in the loaded calendar window.
                // The link is removed either way.
                var mseItem = MseAdapter.CourtMeetings.FirstOrDefault(m => m.ExchangeId == link.ExchangeID);
                if (mseItem != null)
                    MseAdapter.DeleteCourtMeeting(mseItem);
                PjmAdapter.TearOffExchangeLink(link);
            }

            // The ProjectMate side of the sync state is always written as 0. The Exchange side is
            // the SyncState taken in MseAdapter.LoadCourtMeetings.
            PjmAdapter.UpdateSyncState(ObjectType.Calendar, new SyncState { PjmSyncState = 0, MseSyncState = MseAdapter.LastSyncState });
        }

        private void Synchronize(ProjectMateCourtMeeting pjmItem, IExchangeCourtMeeting mseItem, ExchangeLink link)
        {
            bool pjmChanged = PjmItemHasChanged(pjmItem, link);
            // Exchange counts as changed when the item's last-modified time is later than the
            // modified time recorded in the link at the last sync.
            bool mseChanged = mseItem.Modified > link.SyncTime;

            // ProjectMate changes are pushed only when Exchange is unchanged. When both sides
            // changed, the last branch refreshes the link without copying data either way.
            if (pjmChanged && !mseChanged)
            {
                mseItem.UpdateFromPjmItem(pjmItem);
                PjmAdapter.UpdateExchangeLink(link, pjmItem, mseItem);
            }
            else if (mseChanged && !pjmChanged)
            {
                // Заседания из картотеки арбитражных дел в ProjectMate не меняются
                if (SyncMode != SynchronizationMode.TwoWay ||
                    (Job.ServiceParameters.KadArbitrSyncEnabled && pjmItem.SynchronizedWithKadArbitr))
                    return;

                // The write-back works on a copy, so the in-memory meeting stays unchanged if the
                // row-version check rejects the update. Only on Updated are Start, End and the new
                // RowVersion copied back and the link refreshed. On NotUpdated the link stays old,
                // so the Exchange change is detected again on the next run.
                var copy = pjmItem.Copy();
                mseItem.UpdatePjmItem(copy);
                if (PjmAdapter.UpdateCourtMeeting(copy) == ProjectMateDataAdapter.UpdateExecuteStatus.Updated)
                {
                    pjmItem.UpdateFrom(copy);
                    PjmAdapter.UpdateExchangeLink(link, pjmItem, mseItem);
                }
            }
            else if (pjmChanged)
            {
                PjmAdapter.UpdateExchangeLink(link, pjmItem, mseItem);
            }
        }
    }
}
