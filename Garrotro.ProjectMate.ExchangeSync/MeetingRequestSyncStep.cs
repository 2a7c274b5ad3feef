/*
 * Pushes meeting requests one way, from ProjectMate to Exchange, for the current user. An unlinked
 * request is created in Exchange, with invitations sent, and then linked. A link whose Exchange
 * item is gone is dropped. A changed ProjectMate request overwrites its Exchange item. Edits made
 * in Exchange are never read back. Links whose ProjectMate request has disappeared get their
 * Exchange item deleted and the link removed.
 */
using System.Linq;

namespace Garrotro.ProjectMate.ExchangeSync
{
    /// <summary>
    /// Перенос приглашений на встречи из ProjectMate в календарь Exchange
    /// </summary>
    public class MeetingRequestSyncStep : SyncStep
    {
        public MeetingRequestSyncStep(ISyncJob job) : base(job)
        {
        }

        public override void Run()
        {
            // PjmAdapter.LoadMeetingRequests reloads Links, so the filter below must run after it.
            PjmAdapter.LoadMeetingRequests();
            MseAdapter.LoadMeetingRequests();
            var links = PjmAdapter.Links.Where(l => l.ClassName == ProjectMateMeetingRequest.MeetingRequestClassName).ToList();

            foreach (ProjectMateMeetingRequest pjmItem in PjmAdapter.MeetingRequests)
            {
                var link = links.FirstOrDefault(l => l.Id == pjmItem.Id);
                var mseItem = link == null ? null : MseAdapter.MeetingRequests.FirstOrDefault(m => m.ExchangeId == link.ExchangeID);
                if (link == null)
                {
                    PjmAdapter.CreateExchangeLink(pjmItem, MseAdapter.CreateMeetingRequest(pjmItem));
                }
                else if (mseItem == null)
                {
                    // Only the link is removed. On the next run the request has no link and is
                    // created in Exchange again.
                    PjmAdapter.TearOffExchangeLink(link);
                }
                else if (PjmItemHasChanged(pjmItem, link))
                {
                    // No sync mode is checked here. A changed request is always written over the
                    // Exchange appointment with AlwaysOverwrite.
                    mseItem.UpdateFromPjmItem(pjmItem);
                    PjmAdapter.UpdateExchangeLink(link, pjmItem, mseItem);
                }
            }

            // Связи приглашений, которых больше нет в ProjectMate
            foreach (var link in links.Where(l => PjmAdapter.MeetingRequests.All(r => r.Id != l.Id)))
            {
                var mseItem = MseAdapter.MeetingRequests.FirstOrDefault(m => m.ExchangeId == link.ExchangeID);
                if (mseItem != null)
                    MseAdapter.DeleteMeetingRequest(mseItem);
                PjmAdapter.TearOffExchangeLink(link);
            }
        }
    }
}
