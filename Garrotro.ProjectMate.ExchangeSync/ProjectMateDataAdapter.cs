/*
 * Reads and writes ProjectMate data for the job's current user through stored procedures, opening
 * a new connection with the job's connection string for each call. Links, court meetings and
 * meeting requests are held in memory, and each load replaces these collections. Link changes
 * update both the database and Links. Court meeting updates pass the row version that was read, so
 * an edit made in ProjectMate after the read makes the write fail with NotUpdated instead of
 * overwriting it. Every call reads job.CurrentUser at the time of the call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garrotro.Adf.Data;
using Garrotro.Adf.Domain;
using Microsoft.Exchange.WebServices.Data;

namespace Garrotro.ProjectMate.ExchangeSync
{
    /// <summary>
    /// Данные ProjectMate, читаемые и записываемые хранимыми процедурами схемы [exch]
    /// </summary>
    public class ProjectMateDataAdapter : IProjectMateDataAdapter
    {
        public enum UpdateExecuteStatus
        {
            Updated,

            /// <summary>
            /// Объект изменён в ProjectMate после чтения: версии строк не совпали
            /// </summary>
            NotUpdated
        }

        private readonly ISyncJob job;
        /// <summary>
        /// One command manager is shared by all calls. Each command it creates is disposed after
        /// its call.
        /// </summary>
        private readonly CommandManager commandManager = new CommandManager();

        public ProjectMateDataAdapter(ISyncJob job)
        {
            this.job = job;
            Links = new ExchangeLinkCollection();
            MeetingRequests = new ProjectMateMeetingRequestCollection();
            CourtMeetings = new ProjectMateCourtMeetingCollection();
        }

        public ExchangeLinkCollection Links { get; private set; }
        public ProjectMateMeetingRequestCollection MeetingRequests { get; private set; }
        public ProjectMateCourtMeetingCollection CourtMeetings { get; private set; }

        /// <summary>
        /// Выполняет процедуру с параметрами "@имя", значения идут парами после имени процедуры
        /// </summary>
        private T Execute<T>(string procedure, Func<AdfCommand, T> action, params object[] parameters)
        {
            // The connection is opened and disposed within each call. The action must therefore
            // finish all work with the command and any reader before it returns.
            using (AdfConnection connection = new AdfConnection(job.Configuration.ConnectionString))
            {
                connection.Open();
                using (AdfCommand command = commandManager.CreateCommand(connection, procedure))
                {
                    // Parameters come in pairs: a name at an even index, then its value. A null
                    // value is sent as DBNull. Example: ("@UserID", 5, "@DateTo", null) sets
                    // @UserID to 5 and @DateTo to NULL.
                    for (int i = 0; i < parameters.Length; i += 2)
                        command.Parameters.AddWithValue((string)parameters[i], parameters[i + 1] ?? DBNull.Value);
                    return action(command);
                }
            }
        }

        private List<T> Read<T>(string procedure, Func<AdfDataReader, T> read, params object[] parameters)
        {
            // All rows are read into a list while the connection is still open, so callers never
            // see a live reader.
            return Execute(procedure, command =>
            {
                var result = new List<T>();
                using (AdfDataReader reader = command.ExecuteReader())
                    while (reader.Read())
                        result.Add(read(reader));
                return result;
            }, parameters);
        }

        private void Execute(string procedure, params object[] parameters)
        {
            // The affected-row count from ExecuteNonQuery is not used.
            Execute(procedure, command => command.ExecuteNonQuery(), parameters);
        }

        private static string GetString(AdfDataReader reader, string column)
        {
            int ordinal = reader.GetOrdinal(column);
            // A database NULL comes back as null instead of throwing.
            return reader.IsDBNull(ordinal) ? null : reader.GetString(ordinal);
        }

        private static int GetInt32(AdfDataReader reader, string column)
        {
            // There is no NULL check here, so the column must never be NULL or the read throws.
            // The same holds for GetDateTime.
            return reader.GetInt32(reader.GetOrdinal(column));
        }

        private static DateTime GetDateTime(AdfDataReader reader, string column)
        {
            return reader.GetDateTime(reader.GetOrdinal(column));
        }

        private static DateTime? GetNullableDateTime(AdfDataReader reader, string column)
        {
            int ordinal = reader.GetOrdinal(column);
            return reader.IsDBNull(ordinal) ? (DateTime?)null : reader.GetDateTime(ordinal);
        }

        public IServiceParameters GetParameters()
        {
            // ServiceParameters reads the result set in its constructor while the reader is open.
            // The reader is disposed right after.
            return Execute("[exch].[GetParameters]", command =>
            {
                using (AdfDataReader reader = command.ExecuteReader())
                    return new ServiceParameters(reader);
            });
        }

        /// <summary>
        /// Пользователи со всеми их адресами: процедура возвращает строку на каждый адрес
        /// </summary>
        public IList<User> GetUsers()
        {
            // Every row repeats the user's settings and adds one UserEmail value. The rows are
            // merged per user below.
            var rows = Read("[exch].[GetUsers]", reader => new
            {
                User = new User
                {
                    Id = GetInt32(reader, "UserID"),
                    EmployeeId = GetInt32(reader, "EmployeeID"),
                    FileAs = GetString(reader, "FileAs"),
                    SmtpAddress = GetString(reader, "Email")?.ToLower(),
                    NtLogin = GetString(reader, "NTLogin"),
                    ContactsSyncMode = (SynchronizationMode)GetInt32(reader, "ContactsSyncMode"),
                    TimeEntriesSyncMode = (SynchronizationMode)GetInt32(reader, "TimeEntriesSyncMode"),
                    MeetingRequestsSyncMode = (SynchronizationMode)GetInt32(reader, "MeetingRequestsSyncMode"),
                    CourtMeetingsSyncMode = (SynchronizationMode)GetInt32(reader, "CourtMeetingsSyncMode"),
                    CalendarSyncPeriod = (CalendarSyncPeriod)GetInt32(reader, "CalendarSyncPeriod"),
                    MeetingRequestSyncPeriod = (CalendarSyncPeriod)GetInt32(reader, "MeetingRequestSyncPeriod"),
                    SyncReminders = GetInt32(reader, "SyncReminders") == 1,
                    LoggingMode = (UserLoggingMode)GetInt32(reader, "LoggingMode")
                },
                Email = GetString(reader, "UserEmail")
            });

            var users = new List<User>();
            // Rows are grouped by user id. The settings come from the group's first row, and the
            // non-null UserEmail values from all rows form Emails. Example: two rows for user 7
            // with addresses a and b give one User whose Emails are a and b. Users keep the order
            // in which they first appear.
            foreach (var group in rows.GroupBy(r => r.User.Id))
            {
                User user = group.First().User;
                user.Emails.AddRange(group.Select(r => r.Email).Where(e => e != null));
                users.Add(user);
            }
            return users;
        }

        private void LoadLinks()
        {
            // Replaces the whole collection with every link of the current user, of all classes.
            // Links added or removed in memory since the last load are simply reloaded from the
            // database.
            Links = new ExchangeLinkCollection();
            Links.AddRange(Read("[exch].[GetExchangeLinks]", reader => new ExchangeLink
            {
                Id = GetInt32(reader, "ItemID"),
                ClassName = GetString(reader, "ClassName"),
                ExchangeID = GetString(reader, "ExchangeID"),
                Data = GetString(reader, "Data"),
                SyncTime = GetDateTime(reader, "SyncTime")
            }, "@UserID", job.CurrentUser.Id));
        }

        public void LoadCourtMeetings()
        {
            LoadLinks();
            // The date window comes from User.PeriodStart and User.PeriodEnd, the same ones
            // ExchangeDataAdapter uses for the calendar.
            CalendarSyncPeriod period = job.CurrentUser.CalendarSyncPeriod;
            CourtMeetings = new ProjectMateCourtMeetingCollection();
            // RowVersion is read as Int64 and later passed back to UpdateCourtMeeting for the
            // concurrency check.
            CourtMeetings.AddRange(Read("[exch].[GetCourtMeetings]", reader => new ProjectMateCourtMeeting
            {
                Id = GetInt32(reader, "CourtMeetingID"),
                RowVersion = reader.GetInt64(reader.GetOrdinal("RowVersion")),
                Start = GetDateTime(reader, "Start"),
                End = GetDateTime(reader, "End"),
                ProjectNumber = GetString(reader, "ProjectNumber"),
                LegalCaseNumber = GetString(reader, "LegalCaseNumber"),
                InstanceType = GetString(reader, "InstanceType"),
                CourtInstitution = GetString(reader, "CourtInstitution"),
                CourtInstitutionCode = GetString(reader, "CourtInstitutionCode"),
                CourtInstitutionShortName = GetString(reader, "CourtInstitutionShortName"),
                VideoconferencingCourtInstitution = GetString(reader, "VideoconferencingCourtInstitution"),
                Room = GetString(reader, "Room"),
                Judge = GetString(reader, "Judge"),
                Secretary = GetString(reader, "Secretary"),
                SecretaryPhone = GetString(reader, "SecretaryPhone"),
                Result = GetString(reader, "Result"),
                CourtMeetingResultId = (CourtMeetingResult)GetInt32(reader, "CourtMeetingResultID"),
                NextCourtMeetingDate = GetNullableDateTime(reader, "NextCourtMeetingDate"),
                TermOfAppeal = GetNullableDateTime(reader, "TermOfAppeal"),
                LegalCaseWebPageLink = GetString(reader, "LegalCaseWebPageLink"),
                LegalCaseSide = GetString(reader, "LegalCaseSide"),
                SynchronizedWithKadArbitr = reader.GetBoolean(reader.GetOrdinal("SynchronizedWithKadArbitr")),
                CourtMeetingFileAs = GetString(reader, "FileAs"),
                CourtMeetingComments = GetString(reader, "Comments")
            }, "@UserID", job.CurrentUser.Id, "@DateFrom", User.PeriodStart(period), "@DateTo", User.PeriodEnd(period)));
        }

        public void LoadMeetingRequests()
        {
            LoadLinks();
            // Meeting requests use their own period setting, as the Exchange side does.
            CalendarSyncPeriod period = job.CurrentUser.MeetingRequestSyncPeriod;
            var requests = Read("[exch].[GetMeetingRequests]", reader => new ProjectMateMeetingRequestInternal
            {
                Id = GetInt32(reader, "MeetingRequestID"),
                RowVersion = reader.GetInt64(reader.GetOrdinal("RowVersion")),
                FileAs = GetString(reader, "FileAs"),
                Comments = GetString(reader, "Comments"),
                Start = GetDateTime(reader, "Start"),
                End = GetDateTime(reader, "End"),
                Location = GetString(reader, "Location"),
                Importance = (Importance)GetInt32(reader, "Importance"),
                Reminder = GetNullableDateTime(reader, "Reminder"),
                ReminderMinutesBeforeStart = GetInt32(reader, "ReminderMinutesBeforeStart")
            }, "@UserID", job.CurrentUser.Id, "@DateFrom", User.PeriodStart(period), "@DateTo", User.PeriodEnd(period));

            // All attendees of the user's meeting requests are fetched in one call and matched to
            // requests in memory by MeetingRequestID.
            var attendees = Read("[exch].[GetMeetingRequestAttendees]", reader => new
            {
                MeetingRequestId = GetInt32(reader, "MeetingRequestID"),
                Attendee = new CommonAttendee { Name = GetString(reader, "FileAs"), Email = GetString(reader, "Email") }
            }, "@UserID", job.CurrentUser.Id);

            MeetingRequests = new ProjectMateMeetingRequestCollection();
            foreach (var request in requests)
            {
                ((CommonAttendeeCollection)request.Attendees).AddRange(attendees.Where(a => a.MeetingRequestId == request.Id).Select(a => a.Attendee));
                MeetingRequests.Add(new ProjectMateMeetingRequest(request));
            }
        }

        /// <summary>
        /// Записывает время заседания; процедура возвращает новую версию строки или NULL, если
        /// заседание изменено после чтения
        /// </summary>
        public UpdateExecuteStatus UpdateCourtMeeting(ProjectMateCourtMeeting destination)
        {
            // ExecuteScalar returns the first column of the first row: null when there are no
            // rows, and DBNull when the procedure returns NULL.
            object rowVersion = Execute("[exch].[UpdateCourtMeeting]", command => command.ExecuteScalar(),
                "@CourtMeetingID", destination.Id, "@RowVersion", destination.RowVersion,
                "@Start", destination.Start, "@End", destination.End);
            // Both null and DBNull mean the row-version check failed. The meeting object is then
            // left as it was.
            if (rowVersion == null || rowVersion is DBNull)
                return UpdateExecuteStatus.NotUpdated;
            // Storing the new version lets a later update from the same object pass the check.
            destination.RowVersion = Convert.ToInt64(rowVersion);
            return UpdateExecuteStatus.Updated;
        }

        public void UpdateSyncState(ObjectType objectType, SyncState syncState)
        {
            // The object type enum is sent as its integer value.
            Execute("[exch].[UpdateSyncState]", "@UserID", job.CurrentUser.Id, "@ObjectType", (int)objectType,
                "@PjmSyncState", syncState.PjmSyncState, "@MseSyncState", syncState.MseSyncState);
        }

        public void TearOffExchangeLink(IExchangeLink link)
        {
            // The database row is deleted by user, item id and class name. The in-memory removal
            // matches both id and class, so a link of another class with the same id stays.
            Execute("[exch].[DeleteExchangeLink]", "@UserID", job.CurrentUser.Id, "@ItemID", link.Id, "@ClassName", link.ClassName);
            Links.RemoveAll(l => l.Id == link.Id && l.ClassName == link.ClassName);
        }

        private ExchangeLink SaveExchangeLink(string procedure, ExchangeLink link, ProjectMateItem pjmItem, string exchangeId, DateTime modified)
        {
            // Fills the given link object in place. For an update this changes the instance
            // already held in Links, so the in-memory and stored links stay the same.
            link.Id = pjmItem.Id;
            link.ClassName = pjmItem.ClassName;
            link.ExchangeID = exchangeId;
            // The XML snapshot stored in Data is what later runs compare the ProjectMate item
            // against to detect ProjectMate changes.
            link.Data = pjmItem.ToXml();
            // The Exchange item's modified time is recorded. Later runs count Exchange as changed
            // only if the item's Modified is later than this.
            link.SyncTime = modified;
            Execute(procedure, "@UserID", job.CurrentUser.Id, "@ItemID", link.Id, "@ClassName", link.ClassName,
                "@ExchangeID", link.ExchangeID, "@Data", link.Data, "@SyncTime", link.SyncTime);
            return link;
        }

        public void UpdateExchangeLink(IExchangeLink link, ProjectMateItem pjmItem, ExchangeItem mseItem)
        {
            // The link must be an ExchangeLink instance, as every link loaded by LoadLinks or made
            // by CreateExchangeLink is.
            SaveExchangeLink("[exch].[UpdateExchangeLink]", (ExchangeLink)link, pjmItem, mseItem.ExchangeId, mseItem.Modified);
        }

        public void UpdateExchangeLink(IExchangeLink link, ProjectMateItem pjmItem, IExchangeCourtMeeting mseItem)
        {
            SaveExchangeLink("[exch].[UpdateExchangeLink]", (ExchangeLink)link, pjmItem, mseItem.ExchangeId, mseItem.Modified);
        }

        public ExchangeLink CreateExchangeLink(ProjectMateItem pjmItem, ExchangeItem mseItem)
        {
            // The new link is written with CreateExchangeLink first and then added to Links, so
            // later lookups in the same run find it.
            return AddLink(SaveExchangeLink("[exch].[CreateExchangeLink]", new ExchangeLink(), pjmItem, mseItem.ExchangeId, mseItem.Modified));
        }

        public ExchangeLink CreateExchangeLink(ProjectMateItem pjmItem, IExchangeCourtMeeting mseItem)
        {
            return AddLink(SaveExchangeLink("[exch].[CreateExchangeLink]", new ExchangeLink(), pjmItem, mseItem.ExchangeId, mseItem.Modified));
        }

        private ExchangeLink AddLink(ExchangeLink link)
        {
            Links.Add(link);
            return link;
        }
    }
}
