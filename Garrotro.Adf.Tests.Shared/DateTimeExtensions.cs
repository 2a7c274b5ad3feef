/*
 * Extension methods turn a decimal written as day.month or hour.minute into a DateTime with a
 * fixed year or today's UTC date, taking the whole part as the first field and two decimal digits
 * as the second.
 */
using System;

namespace Garrotro.Adf.Tests.Shared
{
    public static class DateTimeExtensions
    {
        public static DateTime of2015(this Double ddMm)
        {
            int dd = (int)Math.Truncate(ddMm);
            // Rounding after scaling keeps float error from losing a unit: 3.07 gives 307 - 300 =
            // 7, July. The fraction must have two digits, since 3.1 yields 10, October.
            int mm = (int)Math.Round(ddMm * 100) - dd * 100;
            return new DateTime(2015, mm, dd, 0, 0, 0, DateTimeKind.Utc);
        }

        public static DateTime of2016(this Double ddMm)
        {
            int dd = (int)Math.Truncate(ddMm);
            int mm = (int)Math.Round(ddMm * 100) - dd * 100;
            return new DateTime(2016, mm, dd, 0, 0, 0, DateTimeKind.Utc);
        }

        public static DateTime of1966(this Double ddMm)
        {
            int dd = (int)Math.Truncate(ddMm);
            int mm = (int)Math.Round(ddMm * 100) - dd * 100;
            return new DateTime(1966, mm, dd, 0, 0, 0, DateTimeKind.Utc);
        }

        public static DateTime PM(this Double hhMm)
        {
            int hh = (int)Math.Truncate(hhMm);
            int mm = (int)Math.Round(hhMm * 100) - hh * 100;
            DateTime current = DateTime.UtcNow;
            // Kind is Unspecified here, unlike the Utc dates above. 3.30 and 15.30 both give 15:30.
            return new DateTime(current.Year, current.Month, current.Day, hh % 12 + 12, mm, 0);
        }

        public static int Minutes(this int minutesValue)
        {
            return minutesValue;
        }

        public static DateTime At(this DateTime date, Double hhMm)
        {
            int hh = (int)Math.Truncate(hhMm);
            int mm = (int)Math.Round(hhMm * 100) - hh * 100;

            // Hours are taken as written, in 24-hour form. The time of day of date is dropped, and
            // the result has Unspecified kind.
            return new DateTime(date.Year, date.Month, date.Day, hh, mm, 0);
        }
    }
}
