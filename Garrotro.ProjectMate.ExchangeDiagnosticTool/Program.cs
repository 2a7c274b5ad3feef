/*
 * Entry point of the diagnostic tool. It reads the syncService configuration section and parses
 * the command line into static fields. It then builds a DebugSyncJob from the first configured
 * job, initializes it with a ProjectMate and an Exchange data adapter plus an empty step list, and
 * invokes it once. Nothing runs when parsing fails.
 */
using Appccelerate.CommandLineParser;
using Garrotro.Adf.Data;
using Garrotro.ProjectMate.ExchangeSync;
using Garrotro.ProjectMate.ExchangeSync.Configuration;
using Microsoft.Exchange.WebServices.Data;
using System;
using System.Configuration;
using System.Linq;

namespace Garrotro.ProjectMate.ExchangeDiagnosticTool
{
    internal class Program
    {
        /// <summary>
        /// Set only by the ParseArgs callbacks and read by Main after parsing succeeds. The four
        /// flags stay false unless their switch is given.
        /// </summary>
        private static string userEmail;
        private static bool shouldLoadAppointments;
        private static bool shouldCreateMeetingRequest;
        private static bool shouldRetrieveAliases;
        private static bool useObsoleteUsersBrowseProcedure;

        private static void Main(string[] args)
        {
            // Only the first configured job is used. With more than one job a warning is printed,
            // but execution still continues; with none it stops after the warning.
            SyncServiceConfigurationSection syncServiceConfigurationSection = (SyncServiceConfigurationSection) ConfigurationManager.GetSection("syncService");
            if (syncServiceConfigurationSection.Jobs.Count != 1)
            {
                Console.WriteLine("Only single job must be specified in config");
                if (syncServiceConfigurationSection.Jobs.Count == 0)
                    return;
            }

            // Arguments are parsed after the job-count check, so an empty job list returns before
            // any argument is examined.
            if (ParseArgs(args))
            {
                SyncJobConfigurationElement job = syncServiceConfigurationSection.Jobs[0];
                Config config = new Config();

                DebugSyncJob debugSyncJob = new DebugSyncJob(job, config, userEmail, shouldLoadAppointments,
                    shouldCreateMeetingRequest, shouldRetrieveAliases, useObsoleteUsersBrowseProcedure);
                debugSyncJob.Initialize(new ProjectMateDataAdapter(debugSyncJob), new ExchangeDataAdapter(debugSyncJob), new SyncStep[0]);
                // Invoke ignores its argument, so a fresh object is passed. The job runs once, and
                // Main then returns.
                debugSyncJob.Invoke(new object());
            }
        }

        private static bool ParseArgs(string[] args)
        {
            // The email is a required positional value. Each switch has a short and a long name
            // and only sets its flag to true. For example, an email followed by switches a and la
            // enables both alias lookup and appointment loading.
            var cfg = CommandLineParserConfigurator.Create()
                .WithPositional(v => userEmail = v).DescribedBy("email", "email for checks").Required()
                .WithSwitch("a",
                    () => shouldRetrieveAliases = true)
                .HavingLongAlias("aliases")
                .DescribedBy("Retrieve aliases for specified email")
                .WithSwitch("mc", () => shouldCreateMeetingRequest = true)
                .HavingLongAlias("meetingRequestCheck")
                .DescribedBy("Create test meeting request in Exchange for specified user")
                .WithSwitch("la", () => shouldLoadAppointments = true)
                .HavingLongAlias("loadAppointments")
                .DescribedBy("Load all appointments from Exchange for user")
                .WithSwitch("oub", () => useObsoleteUsersBrowseProcedure = true)
                .HavingLongAlias("obsoleteUsersBrowse")
                .DescribedBy("Use UserBrowse procedure that retrive only first PJM email ")
                .BuildConfiguration();
            var result = new CommandLineParser(cfg).Parse(args);

            // On failure, the parser message and a usage text with options indented by four spaces
            // are printed. Returning false makes Main skip the job.
            if (!result.Succeeded)
            {
                var usage = new UsageComposer(cfg).Compose();
                Console.WriteLine(result.Message);
                Console.WriteLine("usage:" + usage.Arguments);
                Console.WriteLine("options");
                Console.WriteLine(Indenter.IndentBy(usage.Options, 4));
                Console.WriteLine();

                return false;
            }
            return true;
        }
    }
}
