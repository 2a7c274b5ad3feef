/*
 * Tests AdfTraceListener writing into per-day log files under the folder given in its path
 * attribute. Setup picks a new folder name under the temp path for each test, and TearDown deletes
 * that folder with its contents, so the folder must exist by then; the first two tests leave
 * creating it to the listener. Each test writes through a listener that it closes, then reads the
 * file that DayFile names.
 */
using System;
using System.IO;
using NUnit.Framework;

namespace Garrotro.Adf.Logging.Tests
{
    public class AdfTraceListenerTests
    {
        private string path;

        [SetUp]
        public void Setup()
        {
            path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        }

        [TearDown]
        public void TearDown()
        {
            Directory.Delete(path, true);
        }

        private AdfTraceListener Listener()
        {
            var listener = new AdfTraceListener();
            listener.Attributes["path"] = path;
            listener.Attributes["applicationName"] = "Sync";
            listener.Attributes["prefixToRemove"] = "pjm2mse";
            return listener;
        }

        private string DayFile(string suffix = "")
        {
            // The suffix goes just before ".log", so " (1)" gives "Sync on <today as yyyyMMdd>
            // (1).log", the name the listener falls back to when the plain day file is held.
            return Path.Combine(path, string.Format("Sync on {0:yyyyMMdd}{1}.log", DateTime.Today, suffix));
        }

        private void WriteLine(string message)
        {
            var listener = Listener();
            listener.WriteLine(message);
            listener.Close();
        }

        [Test]
        public void LineLandsInDayFileWithTimestamp()
        {
            WriteLine("started");

            // Expects an ISO 8601 UTC timestamp ending in Z, then ": ", the message and a bare
            // "\n".
            Assert.That(File.ReadAllText(DayFile()), Does.Match(@"^\d{4}-\d\d-\d\dT[\d:.]+Z: started\n"));
        }

        [Test]
        public void PrefixFragmentIsDropped()
        {
            var listener = Listener();
            // The assertion on "Information" shows that the whole fragment holding the prefix is
            // dropped, not just the prefix itself.
            listener.Write("pjm2mse Information: 0 : ");
            listener.WriteLine("started");
            listener.Close();

            Assert.That(File.ReadAllText(DayFile()), Does.Not.Contain("Information"));
        }

        [Test]
        public void FilesCreatedMoreThanSevenDaysAgoAreDeleted()
        {
            Directory.CreateDirectory(path);
            var old = Path.Combine(path, "Sync on 20200101.log");
            var recent = Path.Combine(path, "Sync on 20200102 (1).log");
            File.WriteAllText(old, "");
            File.WriteAllText(recent, "");
            // Age is judged by creation time, not by the date in the name, and the numbered name
            // is aged like a plain one.
            File.SetCreationTime(old, DateTime.Today.AddDays(-8));
            File.SetCreationTime(recent, DateTime.Today.AddDays(-6));

            WriteLine("started");

            Assert.That(new[] { File.Exists(old), File.Exists(recent) }, Is.EqualTo(new[] { false, true }));
        }

        [Test]
        public void HeldFilesAreSkippedForNumberedOnes()
        {
            Directory.CreateDirectory(path);
            // FileShare.None pushes the first write to " (1)"; FileMode.Open below needs that file
            // to exist, and holding it as well pushes the second write on to " (2)".
            using (new FileStream(DayFile(), FileMode.Create, FileAccess.Write, FileShare.None))
            {
                WriteLine("first");
                using (new FileStream(DayFile(" (1)"), FileMode.Open, FileAccess.Write, FileShare.None))
                {
                    WriteLine("second");
                }
            }

            Assert.That(File.ReadAllText(DayFile(" (1)")), Does.Contain("first"));
            Assert.That(File.ReadAllText(DayFile(" (2)")), Does.Contain("second"));
        }
    }
}
