/*
 * Turns a timestamp into a localized elapsed-time label, testing from the coarsest unit down:
 * years, several months, one month, days, hours, minutes, one minute, then seconds. The value is
 * subtracted from DateTime.UtcNow, and each label text comes from LocalisationManager.GetString
 * with the count formatted in.
 */
using Velbedex.Core.Managers.General;
using MvvmCross.Platform.Converters;
using System;
using System.Globalization;

namespace Velbedex.Core.Converters
{
    public class NotificationTimeFormatter : MvxValueConverter<DateTime, string>
    {
        protected override string Convert(DateTime value, Type targetType, object parameter, CultureInfo culture)
        {
            var diff = DateTime.UtcNow - value;
            if (diff.Days >= 365)
            {
                // Integer division already truncates before Math.Floor, so 800 days gives 800 /
                // 365 = 2.
                return string.Format(LocalisationManager.GetString("notification_timeElapsedLabel_year"), Math.Floor((double)(diff.Days / 365)));
            }
            // The threshold is this month's length plus last month's, e.g. 31 + 28 = 59 days in
            // March of a non-leap year. The count is calendar months apart, so a January value
            // seen in March gives 0 * 12 + 3 - 1 = 2.
            if (diff.Days >= DateTime.DaysInMonth(DateTime.UtcNow.Year, DateTime.UtcNow.Month) + DateTime.DaysInMonth(DateTime.UtcNow.AddMonths(-1).Year, DateTime.UtcNow.AddMonths(-1).Month))
            {
                return string.Format(LocalisationManager.GetString("notification_timeElapsedLabel_months"), (DateTime.UtcNow.Year - value.Year) * 12 + DateTime.UtcNow.Month - value.Month);
            }
            if (diff.Days >= DateTime.DaysInMonth(DateTime.UtcNow.Year, DateTime.UtcNow.Month))
            {
                return LocalisationManager.GetString("notification_timeElapsedLabel_month");
            }
            if (diff.Days > 0)
            {
                return string.Format(LocalisationManager.GetString("notification_timeElapsedLabel_days"), diff.Days);
            }
            if (diff.Hours > 0)
            {
                return string.Format(LocalisationManager.GetString("notification_timeElapsedLabel_hours"), diff.Hours);
            }
            // More than one minute takes the plural label; exactly one falls to the singular label
            // below.
            if (diff.Minutes > 1)
            {
                return string.Format(LocalisationManager.GetString("notification_timeElapsedLabel_minutes"), diff.Minutes);
            }
            if (diff.Minutes > 0)
            {
                return LocalisationManager.GetString("notification_timeElapsedLabel_minute");
            }
            // Under a minute lands here, and so does a value later than now, whose negative parts
            // fail every test above.
            return LocalisationManager.GetString("notification_timeElapsedLabel_seconds");
        }
    }
}
