using System;
using System.Data;

namespace Garrotro.Adf.Logging
{
    /// <summary>
    /// Methods on this interface never throw from the logging backend; failures there are ignored
    /// by LoggerBase.
    /// </summary>
    public interface ILogger
    {
        #region Логгирование для первого файла

        /// <summary>
        /// Логгирование ошибки.
        /// </summary>
        /// <param name="ex">Exception.</param>
        void LogError(Exception ex);

        /// <summary>
        /// Логгирование сообщения.
        /// </summary>
        /// <param name="level">Вид сообщения: Информация, Предупреждение, Ошибка.</param>
        /// <param name="message">Логгируемое сообщение.</param>
        void LogMessage(LogLevel level, string message);

        /// <summary>
        /// Логгирование сообщения.
        /// </summary>
        /// <param name="level">Вид сообщения: Информация, Предупреждение, Ошибка.</param>
        /// <param name="format">Формат строки.</param>
        /// <param name="args">Параметры строки.</param>
        void LogMessage(LogLevel level, string format, params object[] args);

        /// <summary>
        /// Логгирование сообщения.
        /// </summary>
        /// <param name="message">Логгируемое сообщение.</param>
        /// <param name="linesAfter">Количество пустых строк после текущего сообщения.</param>
        void LogMessageWithLinesAfter(string message, int linesAfter);

        /// <summary>
        /// Логгирование ошибки.
        /// </summary>
        /// <param name="ex">Exception.</param>
        /// <param name="additionalMessage">Доп. сообщение.</param>
        void LogError(Exception ex, string additionalMessage);

        /// <summary>
        /// Расширенное логгирование информации.
        /// </summary>
        /// <param name="message">Текст сообщения.</param>
        void ExtendedLogMessage(string message);

        /// <summary>
        /// Расширенное логгирование информации.
        /// </summary>
        /// <param name="message">Логгируемое сообщение.</param>
        /// <param name="args">Параметры строки.</param>
        void ExtendedLogMessage(string message, params object[] args);

        /// <summary>
        /// Расширенное логгирование информации.
        /// </summary>
        /// <param name="message">Логгируемое сообщение.</param>
        /// <param name="linesAfter">Количество пустых строк после текущего сообщения.</param>
        void ExtendedLogMessageWithLinesAfter(string message, int linesAfter);

        /// <summary>
        /// Writes current and peak working set in megabytes to the system log, not the main one.
        /// </summary>
        void LogMemoryUsage();

        /// <summary>
        /// Логгирование информации.
        /// </summary>
        /// <param name="message">Текст сообщения.</param>
        void LogMessage(string message);

        /// <summary>
        /// Расширенное логгирование количества строк в таблицах.
        /// </summary>
        /// <param name="dataSet">Набор таблиц.</param>
        void ExtendedLogDataSetTables(DataSet dataSet);
        #endregion

        #region Логгирование для второго файла

        /// <summary>
        /// Логгирование информации.
        /// </summary>
        /// <param name="message">Текст сообщения.</param>
        /// <param name="level">Вид сообщения: Информация, Предупреждение, Ошибка.</param>
        void LogSysMessage(LogLevel level, string message);

        /// <summary>
        /// Логгирование информации.
        /// </summary>
        /// <param name="level">Вид сообщения: Информация, Предупреждение, Ошибка.</param>
        /// <param name="format">Формат строки.</param>
        /// <param name="args">Параметры строки.</param>
        void LogSysMessage(LogLevel level, string format, params object[] args);

        /// <summary>
        /// Логгирование ошибки.
        /// </summary>
        /// <param name="ex">Exception.</param>
        void LogSysError(Exception ex);

        #endregion

        /// <summary>
        /// The sourceType and sourceMethod arguments become a "[type / method]: " prefix on the
        /// text written to the main log.
        /// </summary>
        void Error(Exception ex, string sourceType, string sourceMethod);
        void Info(string sourceType, string sourceMethod, string message);
        void Warning(string sourceType, string sourceMethod, string message);

        /// <summary>
        /// The Extended variants write only when extended logging was turned on when the logger was
        /// created; otherwise they do nothing.
        /// </summary>
        void InfoExtended(string sourceType, string sourceMethod, string message);
        void WarningExtended(string sourceType, string sourceMethod, string message);

        /// <summary>
        /// The Sys methods write to the system logger, which is the main logger when no separate
        /// system logger name was given.
        /// </summary>
        void SysError(string sourceType, string sourceMethod, Exception ex);
        void SysError(string sourceType, string sourceMethod, string message);
        void SysInfo(string sourceType, string sourceMethod, string message);
        void SysWarning(string sourceType, string sourceMethod, string message);
    }

    /// <summary>
    /// Уровень логгируемого сообщения.
    /// </summary>
    public enum LogLevel { Info, Warning, Error }
}
