/*
 * Writes trace output to a daily log file named after a configured application name, in a
 * configured directory or the executing assembly's folder. Every Write, WriteLine and Flush first
 * calls EnsureWriter. EnsureWriter compares today's file name with the open one. When they differ,
 * it closes the old writer, deletes files older than a week and opens or appends to the new file.
 * The application name, directory and prefix come lazily from configuration attributes and are
 * cached in fields. Each text line is stamped with the UTC time, and output is buffered until
 * Flush or Close.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;

namespace Garrotro.Adf.Logging
{
    public class AdfTraceListener : TraceListener
    {
        /// <summary>
        /// Null whenever no file is open; CloseWriter resets it, and EnsureWriter reopens on the
        /// next write.
        /// </summary>
        private TextWriter writer;
        /// <summary>
        /// Full path of the file the writer has open; EnsureWriter compares it with today's name to
        /// detect a new day.
        /// </summary>
        private string fileName;
        private string directoryName;
        private string applicationName;

        // Префикс, который надо удалять из логов
        private string prefixToRemove;

        /// <summary>
        /// Index 0 gives "App on yyyyMMdd.log"; index 2 gives "App on yyyyMMdd (2).log", both
        /// inside DirectoryName.
        /// </summary>
        private string GetFileName(int index)
        {
            string name;

            if (index == 0)
                name = String.Format("{0} on {1:yyyyMMdd}.log", ApplicationName, DateTime.Today);
            else
                name = String.Format("{0} on {1:yyyyMMdd} ({2}).log", ApplicationName, DateTime.Today, index);

            return Path.Combine(DirectoryName, name);
        }

        #region Методы перекрытия

        protected override string[] GetSupportedAttributes()
        {
            // The base TraceListener fills Attributes only with names listed here, so an unlisted
            // configuration attribute is rejected.
            return new[] { "path", "applicationName", "prefixToRemove" };
        }

        #endregion

        private string ApplicationName
        {
            get
            {
                // An empty cached value counts as unset, so the attribute lookup runs again on the
                // next access.
                if (String.IsNullOrEmpty(applicationName))
                {
                    try
                    {
                        if (Attributes.ContainsKey("applicationName"))
                        {
                            var name = Attributes["applicationName"];
                            applicationName = !String.IsNullOrEmpty(name) ? name : DefaultApplicationName;
                        }
                        else
                        {
                            applicationName = DefaultApplicationName;
                        }
                    }
                    catch
                    {
                        applicationName = DefaultApplicationName;
                    }
                }

                return applicationName;
            }
        }

        private string DefaultApplicationName { get { return "Generic Adf Application"; } }

        private string DirectoryName
        {
            get
            {
                if (String.IsNullOrEmpty(directoryName))
                {
                    try
                    {
                        if (Attributes.ContainsKey("path"))
                        {
                            var path = Attributes["path"];
                            // If the directory cannot be created, the exception reaches the catch
                            // below and the assembly folder is used instead.
                            if (!Directory.Exists(path))
                            {
                                Directory.CreateDirectory(path);
                            }

                            directoryName = path;
                        }
                        else
                        {
                            directoryName = GetDefaultPath();
                        }
                    }
                    catch
                    {
                        directoryName = GetDefaultPath();
                    }
                }

                return directoryName;
            }
        }

        private string PrefixToRemove
        {
            get
            {
                // DefaultPrefixToRemove is empty, so when no prefix is configured this lookup
                // repeats on every call.
                if (String.IsNullOrEmpty(prefixToRemove))
                {
                    try
                    {
                        if (Attributes.ContainsKey("prefixToRemove"))
                        {
                            var name = Attributes["prefixToRemove"];
                            prefixToRemove = !String.IsNullOrEmpty(name) ? name : DefaultPrefixToRemove;
                        }
                        else
                        {
                            prefixToRemove = DefaultPrefixToRemove;
                        }
                    }
                    catch
                    {
                        prefixToRemove = DefaultPrefixToRemove;
                    }
                }

                return prefixToRemove;
            }
        }

        private string DefaultPrefixToRemove { get { return ""; } }

        private string GetDefaultPath()
        {
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }

        private void CloseWriter()
        {
            if (writer != null)
            {
                try
                {
                    writer.Close();
                }
                catch (ObjectDisposedException)
                {
                }
                // Clearing fileName makes the next EnsureWriter see a name mismatch, which reopens
                // the file and runs DeleteOldFiles again.
                writer = null;
                fileName = null;
            }
        }

        private void DeleteOldFiles()
        {
            try
            {
                // Matches every date variant of this application's files, including the "(n)"
                // fallbacks.
                var searchPattern = String.Format("{0} on *.log", ApplicationName);
                var fileNames = Directory.GetFiles(DirectoryName, searchPattern, SearchOption.TopDirectoryOnly);
                // Deletion uses file creation time: a file created before midnight seven days
                // before today is removed. Failures on single files are ignored, so one locked
                // file does not stop the rest.
                var borderDate = DateTime.Today.AddDays(-7);

                foreach (var name in fileNames)
                {
                    try
                    {
                        var info = new FileInfo(name);
                        if (info.CreationTime < borderDate)
                            info.Delete();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        
        private bool EnsureWriter()
        {
            string newFileName = GetFileName(0);

            // On the first call fileName is null, so cleanup also runs once at startup.
            if (fileName != newFileName)
            {
                CloseWriter();

                DeleteOldFiles();
            }
           
            if (writer == null)
            {
                // At most three attempts: the plain name, then "(1)" and "(2)" while each throws
                // IOException; a third IOException returns false.
                for (int index = 1; index <= 3; index++)
                {
                    try
                    {                        
                        // Opens the file for appending, so a restart on the same day continues the
                        // existing file; the 4096-byte buffer keeps text in memory until Flush or
                        // Close.
                        writer = new StreamWriter(newFileName, /*append*/true, UTF8Encoding.UTF8, 4096);
                        fileName = newFileName;
                        return true;
                    }
                    catch (IOException)
                    {
                        // An IOException usually means another process holds the file, so the next
                        // attempt uses the indexed name.
                        newFileName = GetFileName(index);
                    }
                    catch (UnauthorizedAccessException)
                    {
                        return false;
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }

                return false;
            }

            return true;
        }

        public override void Flush()
        {
            if (EnsureWriter())
            {
                try
                {
                    writer.Flush();
                }
                catch (ObjectDisposedException )
                {
                }
            }
        }

        public override void Close()
        {
            CloseWriter();
        }

        public override void Write(string message)
        {
            // Only Write filters, because TraceListener writes its event header through Write and
            // the message body through WriteLine.
            if (IsAnnoyingTracePrefix(message))
                return;

            if (EnsureWriter())
            {
                // NeedIndent is set after each WriteLine, so the first fragment of a new line gets
                // the indent.
                if (NeedIndent)
                    WriteIndent();

                try
                {
                    writer.Write(FormatMessage(message));
                }
                catch (ObjectDisposedException )
                {
                }
            }
        }

        private string FormatMessage(string message)
        {
            // "O" gives the round-trip ISO 8601 form; with UtcNow it ends in "Z".
            return string.Format("{0:O}: {1}", DateTime.UtcNow, message);
        }

        private bool IsAnnoyingTracePrefix(string message)
        {
            // For example, with prefix "Svc", the header "Svc Information: 0 : " is dropped, but
            // "Svc started" is kept.
            if (!String.IsNullOrEmpty(PrefixToRemove))
            {
                if (!message.StartsWith(PrefixToRemove))
                    return false;

                if (!message.EndsWith(" : "))
                    return false;

                return true; 
            }

            return false;
        }

        public override void WriteLine(string message)
        {
            if (EnsureWriter())
            {
                if (NeedIndent)
                    WriteIndent();
                try
                {
                    this.writer.WriteLine(FormatMessage(message));
                    // Marks the start of a new line so the next Write or WriteLine indents first.
                    NeedIndent = true;
                }
                catch (ObjectDisposedException )
                {
                }
            }
        }
    }
}
