/*
 * Public methods turn their arguments into a message: exception text, optional extra text, and a
 * source prefix built by FormatSource. Non-Sys calls end in TraceMessage and Sys calls in
 * TraceSysMessage. Each prepends the prefix and hands the text to TraceInternal, which looks the
 * logger up by name in this instance's factory and maps the level. The Extended variants do
 * nothing unless the constructor flag was set. The constructor is protected, so a subclass has to
 * create the instance and pick the config file and logger names.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Text;
using NLog;

namespace Garrotro.Adf.Logging
{
    /// <summary>
    /// Routes messages to two NLog loggers from the given configuration file: the main one and a
    /// system one, which is the same logger when no system name is given.
    /// </summary>
    public class LoggerBase : ILogger
    {
        protected readonly LogFactory loggerFactory;
        /// <summary>
        /// Fixed at construction. It gates InfoExtended, WarningExtended, every ExtendedLogMessage
        /// overload and ExtendedLogDataSetTables, which drop their input without formatting it when
        /// it is false.
        /// </summary>
        protected readonly bool extendedLoggingEnabled;

        protected readonly string nLogLoggerName;
        /// <summary>
        /// After the constructor this is never empty: a null or empty argument makes it equal to
        /// the main logger name, so Sys calls then write to the same logger as the rest.
        /// </summary>
        private readonly string nLogSysLoggerName;
        
        protected LoggerBase(bool extendedLoggingEnabled, string nLogConfigFilePath, string nLogLoggerName, string nLogSysLoggerName = null)
        {
            this.extendedLoggingEnabled = extendedLoggingEnabled;

            this.nLogLoggerName = nLogLoggerName;
            this.nLogSysLoggerName = nLogSysLoggerName;
            if (String.IsNullOrEmpty(nLogSysLoggerName))
                this.nLogSysLoggerName = nLogLoggerName;

            // Each instance owns a separate LogFactory, so its configuration does not touch NLog's
            // global LogManager.
            this.loggerFactory = new LogFactory(new NLog.Config.XmlLoggingConfiguration(nLogConfigFilePath));
        }

        #region ILogger methods

        public virtual void LogError(Exception ex)
        {
            LogErrorCore(ex, null, null, null);
        }

        public virtual void LogError(Exception ex, string additionalMessage)
        {
            LogErrorCore(ex, null, null, additionalMessage);
        }

        public virtual void Error(Exception ex, string sourceType, string sourceMethod)
        {
            LogErrorCore(ex, sourceType, sourceMethod, null);
        }

        private void LogErrorCore(Exception ex, string sourceType, string sourceMethod, string additionalMessage)
        {
            // ex.ToString() gives the exception type, message, inner exceptions and stack trace,
            // so the whole chain lands in one log entry.
            var exText = FormatException(ex);

            // The extra text goes first, on its own line; ("Save failed", ex) becomes "Save
            // failed\nSystem.Exception: ...".
            if (!String.IsNullOrEmpty(additionalMessage))
                exText = string.Format("{0}\n{1}", additionalMessage, exText);

            // Error calls with a type and method get a "[Type / Method]: " prefix; the LogError
            // overloads pass nulls, so their text has none.
            var sourceText = FormatSource(sourceType, sourceMethod);
            
            TraceMessage(LogLevel.Error, sourceText, exText);
        }

        public virtual void Info(string sourceType, string sourceMethod, string message)
        {
            LogMessageCore(LogLevel.Info, sourceType, sourceMethod, message);
        }

        public virtual void Warning(string sourceType, string sourceMethod, string message)
        {
           LogMessageCore(LogLevel.Warning, sourceType, sourceMethod, message);
        }

        public virtual void InfoExtended(string sourceType, string sourceMethod, string message)
        {
            // When the flag is off, the call returns before building the source prefix, so a
            // disabled extended message costs only this check.
            if (extendedLoggingEnabled)
                LogMessageCore(LogLevel.Info, sourceType, sourceMethod, message);
        }

        public virtual void WarningExtended(string sourceType, string sourceMethod, string message)
        {
            if (extendedLoggingEnabled)
                LogMessageCore(LogLevel.Warning, sourceType, sourceMethod, message);
        }

        public virtual void LogMessage(string message)
        {
            LogMessageCore(LogLevel.Info, null, null, message);
        }

        public virtual void LogMessage(LogLevel level, string message)
        {
            LogMessageCore(level, null, null, message);
        }

        public virtual void LogMessage(LogLevel level, string format, params object[] args)
        {
            // Replaces null entries in place, so the caller's array is changed when the call is
            // made with an explicit array.
            EnsureArgsIsNotNull(args);

            // A malformed format string, or too few arguments, throws here, before TraceMessage
            // and its catch, so the exception reaches the caller.
            var message = String.Format(format, args);

            LogMessageCore(level, null, null, message);
        }

        public virtual void LogMessageWithLinesAfter(string message, int linesAfter)
        {
            // Zero or negative adds nothing; 2 appends "\n\n", giving blank lines after the
            // message.
            if (linesAfter > 0)
                message = message + new string('\n', linesAfter);

            // This calls the virtual LogMessage(string), so an override there also receives the
            // appended line breaks.
            LogMessage(message);
        }

        public virtual void ExtendedLogMessage(string message)
        {
            if (extendedLoggingEnabled)
                LogMessageCore(LogLevel.Info, null, null, message);
        }

        public virtual void ExtendedLogMessage(string message, params object[] args)
        {
            if (extendedLoggingEnabled)
            {
                EnsureArgsIsNotNull(args);

                LogMessageCore(LogLevel.Info, null, null, String.Format(message, args));
            }
        }

        public virtual void ExtendedLogMessageWithLinesAfter(string message, int linesAfter)
        {
            if (linesAfter > 0)
                message = message + new string('\n', linesAfter);

            // The flag is checked inside ExtendedLogMessage, so the line breaks are appended even
            // when nothing will be logged.
            ExtendedLogMessage(message);
        }

        public void ExtendedLogDataSetTables(DataSet dataSet)
        {
            if (extendedLoggingEnabled)
            {
                var sb = new StringBuilder();

                foreach (DataTable table in dataSet.Tables)
                {
                    // One line per table, e.g. "Orders: 3 строк" for a table named Orders with
                    // three rows.
                    sb.AppendFormat("{0}: {1} строк", table.TableName, table.Rows.Count);
                    sb.AppendLine();
                }

                var result = sb.ToString();

                if (!string.IsNullOrEmpty(result))
                {
                    // Only the trailing line break from the last AppendLine is removed; a DataSet
                    // with no tables logs an empty message.
                    result = result.Trim(new char[] { '\r', '\n' });
                }

                // ExtendedLogMessage checks the flag a second time and logs at Info without a
                // source prefix.
                ExtendedLogMessage(result);
            }
        }

        private void LogMessageCore(LogLevel level, string sourceType, string sourceMethod, string message)
        {
            var source = FormatSource(sourceType, sourceMethod);
            
            TraceMessage(level, source, message);
        }

        #region Логгирование для системных файлов

        public virtual void SysError(string sourceType, string sourceMethod, Exception ex)
        {
            // Sys methods format the same way as their main counterparts but end in
            // TraceSysMessage, which writes to the system logger.
            TraceSysMessageCore(LogLevel.Error, sourceType, sourceMethod, FormatException(ex));
        }

        public void SysError(string sourceType, string sourceMethod, string message)
        {
            TraceSysMessageCore(LogLevel.Error, sourceType, sourceMethod, message);
        }

        public virtual void SysInfo(string sourceType, string sourceMethod, string message)
        {
            TraceSysMessageCore(LogLevel.Info, sourceType, sourceMethod, message);
        }

        public virtual void SysWarning(string sourceType, string sourceMethod, string message)
        {
            TraceSysMessageCore(LogLevel.Warning, sourceType, sourceMethod, message);
        }

        public void LogSysMessage(LogLevel level, string message)
        {
            // No source is given, so FormatSource returns "" and the message is written
            // unprefixed.
            TraceSysMessageCore(level, null, null, message);
        }

        public void LogSysMessage(LogLevel level, string format, params object[] args)
        {
            // Unlike LogMessage, null arguments are passed straight to String.Format.
            LogSysMessage(level, String.Format(format, args));
        }

        public virtual void LogSysError(Exception ex)
        {
            TraceSysMessageCore(LogLevel.Error, null, null, FormatException(ex));
        }

        private void TraceSysMessageCore(LogLevel logLevel, string sourceType, string sourceMethod, string message)
        {
            var source = FormatSource(sourceType, sourceMethod);
            
            TraceSysMessage(logLevel, source, message);
        }

        #endregion

        public void LogMemoryUsage()
        {
            var builder = new StringBuilder();

            // The working set values are read into locals before Dispose, so they stay usable
            // after the process object is released.
            var currentProcess = Process.GetCurrentProcess();

            // 1 Mb.
            decimal divider = 1024 * 1024;
            // Divides bytes by 1048576; a working set of 52428800 bytes gives 50, shown as
            // "50.00". "#.00" has no leading zero, so 0.5 shows as ".50".
            decimal currentMb = currentProcess.WorkingSet64 / divider;
            decimal peakMb = currentProcess.PeakWorkingSet64 / divider;
            currentProcess.Dispose();

            // The leading empty line makes the memory report start on its own line below any
            // header added by the log layout.
            builder.AppendLine();
            builder.AppendLine("Использование памяти.");
            var message = string.Format("Всего сейчас: {0:#.00} Mb. Максимум: {1:#.00} Mb.", currentMb, peakMb);
            builder.AppendLine(message);

            // Memory figures always go to the system logger at Info, whatever the extended flag
            // says.
            LogSysMessage(LogLevel.Info, builder.ToString());
        }

        private void TraceMessage(LogLevel level, string source, string message)
        {
            // Exceptions from NLog or the config are swallowed here, so a failure while writing a
            // log entry does not reach the caller.
            try
            {
                // The "[type / method]: " source prefix is added only when the message is not
                // empty, so an empty message is logged without it.
                if (!String.IsNullOrEmpty(source) && !String.IsNullOrEmpty(message))
                    message = source + message;

                TraceInternal(nLogLoggerName, level, message);
            }
            catch (Exception)
            {
            }
        }

        private void TraceSysMessage(LogLevel level, string source, string message)
        {
            try
            {
                if (!String.IsNullOrEmpty(source) && !String.IsNullOrEmpty(message))
                    message = source + message;

                // Uses the system logger name, which equals the main one when no separate name was
                // given.
                TraceInternal(nLogSysLoggerName, level, message);
            }
            catch (Exception)
            {
            }
        }

        private string FormatException(Exception ex)
        {
            // A null exception throws here, outside the catch in TraceMessage, so a null ex
            // reaches the caller.
            return ex.ToString();
        }

        private static void EnsureArgsIsNotNull(object[] args)
        {
            if (args != null)
            {
                // The Any check comes first, so an array with no nulls is left untouched; when
                // nulls exist, each one becomes the text "<null>" so String.Format prints a
                // visible marker.
                if (args.Any(a => a == null))
                {
                    for (int i = 0; i < args.Length; i++)
                    {
                        if (args[i] == null)
                            args[i] = "<null>";
                    }
                }
            }
        }

        #endregion

        #region Protected members

        protected void TraceInternal(string loggerName, LogLevel level, string message)
        {
            // The logger is fetched by name from this instance's own factory on each call, so a
            // subclass can pass any name configured in the same file.
            var target = loggerFactory.GetLogger(loggerName);

            // Only the three values of this component's LogLevel are mapped; any other cast value
            // is dropped without logging.
            switch (level)
            {
                case LogLevel.Error:
                    target.Error(message);
                    break;
                case LogLevel.Info:
                    target.Info(message);
                    break;
                case LogLevel.Warning:
                    target.Warn(message);
                    break;
                default:
                    break;
            }
        }

        #endregion

        #region Private members

        /// <summary>
        /// Examples: ("Repo", "Load") gives "[Repo / Load]: ", (null, "Load") gives "[ / Load]: ",
        /// and both empty give "".
        /// </summary>
        private string FormatSource(string sourceType, string sourceMethod)
        {
            string result = "";

            // A type alone gives "[Repo]: "; the method part is added only when one is given.
            if (!String.IsNullOrEmpty(sourceType))
                result = sourceType;

            if (!String.IsNullOrEmpty(sourceMethod))
                result += string.Format(" / {0}", sourceMethod);

            // The brackets and trailing ": " are added only when there is text to wrap, which
            // keeps an empty source as "" so TraceMessage adds nothing.
            if (!String.IsNullOrEmpty(result))
                result = string.Format("[{0}]: ", result);

            return result;
        }

        #endregion
    }
}
