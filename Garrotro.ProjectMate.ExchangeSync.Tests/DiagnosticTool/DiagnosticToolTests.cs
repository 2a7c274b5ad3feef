/*
 * Runs the diagnostic tool's run.sh through bash from the folder four levels above the test
 * directory and matches its standard output. Every run in the fixture shares one store file,
 * passed through EWS_STUB_STORE and fixed once by the static field, so a later run can see what an
 * earlier one created.
 */
using System;
using System.Diagnostics;
using System.IO;
using NUnit.Framework;

namespace Garrotro.ProjectMate.ExchangeSync.Tests.DiagnosticTool
{
    /// <summary>
    /// Runs the tool as the README does, with the stand-ins and a fresh copy of the mailbox store.
    /// </summary>
    public class DiagnosticToolTests
    {
        private static readonly string store = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");

        private static string Run(string arguments)
        {
            var info = new ProcessStartInfo("bash", "Garrotro.ProjectMate.ExchangeDiagnosticTool/run.sh " + arguments)
            {
                WorkingDirectory = Path.GetFullPath(Path.Combine(TestContext.CurrentContext.TestDirectory, "../../../..")),
                RedirectStandardOutput = true
            };
            info.Environment["EWS_STUB_STORE"] = store;
            using (var process = Process.Start(info))
            {
                // Reading all output before WaitForExit keeps a full output pipe from stalling
                // both the child and the wait.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        [Test]
        public void UsersAreListedWithEmailsAndResolvedNames()
        {
            // Each user prints as "Name <email>", then "Mails:" and its addresses, then the name
            // resolution for that user.
            Assert.That(Run("petrov@example.com"), Does.Contain("Anna Smirnova <smirnova@example.com>\nMails:\nsmirnova@example.com\n" +
                "a.smirnova@example.com\nResolving names for smirnova@example.com\nFound name: SMTP smirnova@example.com\n"));
        }

        [Test]
        public void AliasesAreResolved()
        {
            // The alias list ends the output; i.petrov resolves to petrov's primary address, and
            // every address is numbered, with the primary one marked "SMTP:".
            Assert.That(Run("i.petrov@example.com -a"), Does.EndWith("### Checking for aliases... ###\nResolving names for i.petrov@example.com\n" +
                "Found name: SMTP petrov@example.com\n0 | SMTP:petrov@example.com\n1 | smtp:i.petrov@example.com\n2 | smtp:ivan.petrov@example.com\n"));
        }

        [Test]
        public void CreatedMeetingRequestIsAmongLoadedAppointments()
        {
            // The regex captures the created name and requires a later line ending with that same
            // name, so the load after -mc must return the new item.
            Assert.That(Run("volkov@example.com -mc -la"),
                Does.Match("Meeting request \"(test\\d+)\" created for volkov@example.com\n(.*\n)*.* \\1\n"));
        }

        [Test]
        public void ObsoleteUserBrowseGivesNoEmails()
        {
            Assert.That(Run("petrov@example.com -oub"), Does.Contain("Ivan Petrov <petrov@example.com>\nMails:\nResolving names for petrov@example.com\n"));
        }

        [Test]
        public void UserWithoutEmailIsListedAndChecksStillRun()
        {
            // A user without an email prints as "<<null>>", and -la still loads appointments
            // afterwards.
            Assert.That(Run("volkov@example.com -oub -la"), Does.Contain("Maria Orlova <<null>>\nMails:\n### LoadingAppointments... ###\n"));
        }

        [Test]
        public void UnknownEmailIsReported()
        {
            Assert.That(Run("nobody@example.com -mc"), Does.Contain("User with specified email not found"));
        }

        [Test]
        public void UsageIsPrintedWithoutEmail()
        {
            Assert.That(Run(""), Does.StartWith("required positional argument 'email' is missing\nusage: <email> [-a, --aliases]"));
        }
    }
}
