/*
 * Runs a one-off diagnostic pass of the Exchange sync job for a single email address. Invoke loads
 * the sync users, either through the UserBrowse stored procedure or through the ProjectMate
 * adapter, and logs each user with its addresses and name-resolution results. Depending on the
 * constructor flags, it then resolves aliases for the given email, creates a test meeting request,
 * or loads appointments. The last two steps go through ExecuteWithImpersonation, which picks the
 * matching user, stores it in CurrentUser and impersonates before running the action. All output
 * goes through the lazily built Logger at Info level.
 */
using Garrotro.Adf.Data;
using Garrotro.Adf.Logging;
using Garrotro.ProjectMate.ExchangeSync;
using Garrotro.ProjectMate.ExchangeSync.Configuration;
using Garrotro.ProjectMate.ExchangeSync.Logging;
using Microsoft.Exchange.WebServices.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Garrotro.ProjectMate.ExchangeDiagnosticTool
{
	/// <summary>
	/// Derives from SyncJob and uses its inherited adapters, Configuration, CurrentUser and
	/// Impersonate, replacing Invoke with the diagnostic steps.
	/// </summary>
	internal class DebugSyncJob : SyncJob
	{
		/// <summary>
		/// The address the checks target. It is trimmed for the impersonated steps but passed
		/// untrimmed to the alias lookup in Invoke.
		/// </summary>
		private readonly string userEmail;
	    private readonly bool shouldLoadAppointments;
	    private readonly bool shouldCreateMeetingRequest;
	    private readonly bool shouldRetrieveAliases;
	    /// <summary>
	    /// When true, users come from the [exch].[UserBrowse] procedure read in GetUsers instead of
	    /// from PjmAdapter.GetUsers.
	    /// </summary>
	    private readonly bool useObsoleteUsersBrowseProcedure;

        public override IExchangeSyncLogger Logger
        {
            get
            {
                // Built on the first read and registered with ExternalExceptionLogger, so later
                // reads return the same instance and both share one logger.
                if (logger == null)
                {
                    logger = new SyncJobServiceLogger(this, ExternalExceptionLogger, Config);
                    ExternalExceptionLogger.SetLogger(logger);
                }
                return logger;
            }
        }

		private readonly CommandManager commandManager = new CommandManager();

        public DebugSyncJob(SyncJobConfigurationElement syncJobConfig, IConfig config, string userEmail, bool shouldLoadAppointments,
            bool shouldCreateMeetingRequest, bool shouldRetrieveAliases, bool useObsoleteUsersBrowseProcedure)
			: base(syncJobConfig, config)
		{
			this.userEmail = userEmail;
			this.shouldLoadAppointments = shouldLoadAppointments;
			this.shouldCreateMeetingRequest = shouldCreateMeetingRequest;
			this.shouldRetrieveAliases = shouldRetrieveAliases;
		    this.useObsoleteUsersBrowseProcedure = useObsoleteUsersBrowseProcedure;
		}

		/// <summary>
		/// The parameters argument is never read. The steps run in a fixed order: list users,
		/// resolve aliases for userEmail, create a meeting request, load appointments. A failure
		/// inside an impersonated step is logged by ExecuteWithImpersonation, so the following step
		/// still runs.
		/// </summary>
		public override void Invoke(object parameters)
		{
            IList<User> users;
            if (useObsoleteUsersBrowseProcedure)
            {
                users = GetUsers();
            }
            else
            {
                users = PjmAdapter.GetUsers();
            }
			PrintUsers(users);

			if (shouldRetrieveAliases)
			{
				LogMessage("### Checking for aliases... ###");
                PrintAliases(MseAdapter.Service, userEmail);
			}

		    if (shouldCreateMeetingRequest)
		    {
                LogMessage("### Trying to create meeting request... ###");
		        // The email is trimmed before lookup and compared with stored addresses ignoring case.
		        ExecuteWithImpersonation(users, userEmail.Trim(), CreateMeetingRequestInExchange);
		    }

		    if (shouldLoadAppointments)
		    {
                LogMessage("### LoadingAppointments... ###");
                ExecuteWithImpersonation(users, userEmail.Trim(), LoadAppointmentsForUser);
		    }
		}

		/// <summary>
		/// Opens its own connection from Configuration.ConnectionString and reads every row the
		/// procedure returns into a User. Returning from inside the using blocks disposes the
		/// reader, command and connection in that order. Column ordinals are looked up once, before
		/// the row loop.
		/// </summary>
		private IList<User> GetUsers()
		{
		    List<User> users = new List<User>();

			using (AdfConnection connection = new AdfConnection(Configuration.ConnectionString))
			{
				connection.Open();

				using (AdfCommand command = commandManager.CreateCommand(connection, "[exch].[UserBrowse]"))
				{
					using (AdfDataReader reader = command.ExecuteReader())
					{
						int userIdOrdinal = reader.GetOrdinal("UserID");
						int employeeIdOrdinal = reader.GetOrdinal("EmployeeID");
						int fileAsOrdinal = reader.GetOrdinal("FileAs");
						int emailOrdinal = reader.GetOrdinal("Email");
						int ntLoginOrdinal = reader.GetOrdinal("NTLogin");
						int contactSyncModeOrdinal = reader.GetOrdinal("ContactsSyncMode");
						int timeEntriesSyncModeOrdinal = reader.GetOrdinal("TimeEntriesSyncMode");
						int meetingRequestSyncModeOrdinal = reader.GetOrdinal("MeetingRequestsSyncMode");
						int courtMeetingSyncModeOrdinal = reader.GetOrdinal("CourtMeetingsSyncMode");
						int calendarSyncPeriodOrdinal = reader.GetOrdinal("CalendarSyncPeriod");
						int meetingRequestSyncPeriodOrdinal = reader.GetOrdinal("MeetingRequestSyncPeriod");
						int syncRemindersOrdinal = reader.GetOrdinal("SyncReminders");
						int loggingModeOrdinal = reader.GetOrdinal("LoggingMode");

						while (reader.Read())
						{
							// Email is lowercased and NTLogin is kept as is, and each is null when
							// its column is null. The other columns are read without null checks.
							// Integer codes are cast straight to the enum types, and SyncReminders
							// is true only for 1, so both 0 and 2 give false.
							User user = new User
							            {
							            	Id = reader.GetInt32(userIdOrdinal),
							            	EmployeeId = reader.GetInt32(employeeIdOrdinal),
							            	FileAs = reader.GetString(fileAsOrdinal),
							            	SmtpAddress = (reader.IsDBNull(emailOrdinal)) ? null : reader.GetString(emailOrdinal).ToLower(),
										   NtLogin = (reader.IsDBNull(ntLoginOrdinal)) ? null : reader.GetString(ntLoginOrdinal),
											ContactsSyncMode = (SynchronizationMode)reader.GetInt32(contactSyncModeOrdinal),
											TimeEntriesSyncMode = (SynchronizationMode)reader.GetInt32(timeEntriesSyncModeOrdinal),
											MeetingRequestsSyncMode = (SynchronizationMode)reader.GetInt32(meetingRequestSyncModeOrdinal),
											CourtMeetingsSyncMode = (SynchronizationMode)reader.GetInt32(courtMeetingSyncModeOrdinal),
											CalendarSyncPeriod = (CalendarSyncPeriod)reader.GetInt32(calendarSyncPeriodOrdinal),
											MeetingRequestSyncPeriod = (CalendarSyncPeriod)reader.GetInt32(meetingRequestSyncPeriodOrdinal),
											SyncReminders = reader.GetInt32(syncRemindersOrdinal) == 1,
											LoggingMode = (UserLoggingMode)reader.GetInt32(loggingModeOrdinal)
							            };
							users.Add(user);
						}

						return users;
					}
				}
			}
		}

		private void PrintUsers(IList<User> users)
		{
			LogMessage("### Available users: ###");

			foreach (User user in users)
			{
                // The format indices swap the arguments, so the line reads as FileAs
                // <SmtpAddress>.
                LogMessage("{1} <{0}>", user.SmtpAddress, user.FileAs);

                LogMessage("Mails:");
                foreach (string email in user.Emails)
                {
                    LogMessage(email);
                }

				// Runs a directory lookup for every listed user with an email, so the time this
				// takes grows with the number of users.
				if (user.SmtpAddress != null)
					PrintAliases(MseAdapter.Service, user.SmtpAddress);
			}
		}

        /// <summary>
        /// Does nothing except print a message when no user has this address. Single would
        /// throw if two users shared the address; that exception is not caught here, because the
        /// try block starts later.
        /// </summary>
        private void ExecuteWithImpersonation(IList<User> users, string userAddress, Action action)
        {
            if (users.Count(p => string.Equals(p.SmtpAddress, userAddress, StringComparison.OrdinalIgnoreCase)) == 0)
            {
                Console.WriteLine("User with specified email not found");
                return;
            }

            User user = users.Single(p => string.Equals(p.SmtpAddress, userAddress, StringComparison.OrdinalIgnoreCase));

            // The user is stored in CurrentUser before Impersonate is called, so both the
            // impersonation and the action run with this user set as current.
            CurrentUser = user;

            try
            {
                // A false result is logged as a skip rather than thrown, and the action does not
                // run.
                bool impersonated = Impersonate();
                if(impersonated)
                {
                    action();
                }
                else
                {
                    LogMessage("!!! {0} skipped", user.FileAs);
                }
            }
            catch (Exception ex)
            {
                // Any exception from Impersonate or from the action is logged with its stack trace
                // and swallowed, so Invoke goes on to its next step.
                LogMessage(ex.ToString());
            }
        }

        private void CreateMeetingRequestInExchange()
        {
            // Keeps the local clock value but marks its Kind as Unspecified, whereas Modified
            // below uses plain DateTime.Now. With Now at 10:00, the meeting runs 10:00 to 11:30
            // and the reminder falls at 09:45.
            DateTime unspecifiedKindNow = DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Unspecified);
            TimeSpan duration = TimeSpan.FromHours(1.5);
            DateTime end = unspecifiedKindNow + duration;
            // The seed is only the millisecond component of the elapsed time, a value from 0 to
            // 999. Each Next call returns 500000 to 899999, since the upper bound is exclusive, so
            // FileAs looks like test512345.
            var random = new Random((DateTime.Now - DateTime.MinValue).Milliseconds);

            var meetingRequest = new ProjectMateMeetingRequestInternalDebug
                                 {
                                     Comments = null,
                                     Start = unspecifiedKindNow,
                                     Created = unspecifiedKindNow,
                                     Duration = duration,
                                     End = end,
                                     ExchangeId = null,
                                     FileAs = "test" + random.Next(500000, 900000),
                                     Id = random.Next(500000, 900000),
                                     Importance = Importance.Normal,
                                     IsOrganizer = true,
                                     Location = null,
                                     Modified = DateTime.Now,
                                     Organizer = null,
                                     Reminder = unspecifiedKindNow - TimeSpan.FromMinutes(15),
                                     ReminderMinutesBeforeStart = 15,
                                     RowVersion = random.Next(500000, 900000),
                                     State = MeetingRequestState.Scheduled,
                                     SyncTime = null, 
                                     Attendees = new CommonAttendeeCollection()
                                 };

            MseAdapter.LoadMeetingRequests();
            MseAdapter.CreateMeetingRequest(new ProjectMateMeetingRequest(meetingRequest));
        }

        /// <summary>
        /// Resolves the address by searching contacts before the directory and requesting contact
        /// details, which is where the address entries read below come from. Callers pass strings,
        /// which the EWS EmailAddress type accepts through an implicit conversion.
        /// </summary>
        private void PrintAliases(ExchangeService service, EmailAddress organizerEmailAddress)
        {
            var resolved = service.ResolveName(organizerEmailAddress.Address, ResolveNameSearchLocation.ContactsThenDirectory, true);
            LogMessage("Resolving names for {0}", organizerEmailAddress.Address);
            if (resolved.Count == 0)
                LogMessage("Nothing found");
            foreach (var name in resolved)
            {
                LogMessage("Found name: {0} {1}", name.Mailbox.RoutingType, name.Mailbox.Address);

                // Tries the first three EmailAddressKey values by casting 0, 1 and 2. TryGetValue
                // skips any key the contact lacks, and each hit is logged with its index.
                for (int i = 0; i < 3; ++i)
                {
                    EmailAddress address;
                    if (name.Contact.EmailAddresses.TryGetValue((EmailAddressKey) i, out address))
                    {
                        LogMessage("{0} | {1}", i, address);
                    }
                }
            }
        }

	    private void LoadAppointmentsForUser()
        {
            MseAdapter.LoadAppointments();
        }

        /// <summary>
        /// Both overloads log at Info through Logger, so whichever is called first creates it.
        /// </summary>
        private void LogMessage(string text)
        {
            Logger.LogMessage(LogLevel.Info, text);
        }

        private void LogMessage(string format, params object[] parameters)
        {
            Logger.LogMessage(LogLevel.Info, format, parameters);
        }
    }
}
