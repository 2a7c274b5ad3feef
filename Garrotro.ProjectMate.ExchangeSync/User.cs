using System;
using System.Collections.Generic;

namespace Garrotro.ProjectMate.ExchangeSync
{
    /// <summary>
    /// Пользователь ProjectMate, чей календарь синхронизируется с Exchange
    /// </summary>
    public class User
    {
        public int Id { get; set; }
        public int EmployeeId { get; set; }
        public string FileAs { get; set; }
        public string SmtpAddress { get; set; }
        public string NtLogin { get; set; }
        public SynchronizationMode ContactsSyncMode { get; set; }
        public SynchronizationMode TimeEntriesSyncMode { get; set; }
        public SynchronizationMode MeetingRequestsSyncMode { get; set; }
        public SynchronizationMode CourtMeetingsSyncMode { get; set; }
        public CalendarSyncPeriod CalendarSyncPeriod { get; set; }
        public CalendarSyncPeriod MeetingRequestSyncPeriod { get; set; }
        public bool SyncReminders { get; set; }
        public UserLoggingMode LoggingMode { get; set; }

        /// <summary>
        /// Все адреса пользователя в ProjectMate
        /// </summary>
        public List<string> Emails { get; } = new List<string>();

        /// <summary>
        /// Начало периода синхронизации: столько месяцев назад от сегодняшнего дня
        /// </summary>
        internal static DateTime PeriodStart(CalendarSyncPeriod period)
        {
            return DateTime.Today.AddMonths(-(int)period);
        }

        internal static DateTime PeriodEnd(CalendarSyncPeriod period)
        {
            return DateTime.Today.AddMonths((int)period);
        }
    }

    public enum SynchronizationMode { OneWay, TwoWay, ProjectMateToExchange, ExchangeToProjectMate }

    /// <summary>
    /// Период синхронизации календаря в месяцах до и после сегодняшнего дня
    /// </summary>
    public enum CalendarSyncPeriod { OneMonth = 1, ThreeMonths = 3, SixMonths = 6, OneYear = 12 }

    public enum UserLoggingMode { Normal, Extended }

    public enum ObjectType { Calendar }

    public enum MeetingRequestState { Scheduled }

    /// <summary>
    /// Сохраняемое состояние синхронизации объектов одного типа
    /// </summary>
    public class SyncState
    {
        public long PjmSyncState { get; set; }
        public string MseSyncState { get; set; }
    }
}
