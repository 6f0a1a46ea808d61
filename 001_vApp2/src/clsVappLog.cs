/*
 * Static logging helpers used across the app. getNowDate renders the current local time as
 * year-month-day, 24-hour time and UTC offset.
 */
using System;

namespace vApp2
{
    class clsVappLog
    {
        public static void VappLog(String fmt, params object[] ary)
        {
        }

        public static void LOG_METHOD()
        {
        }

        public static string __func(int frame = 1)
        {

            return null;
        }

        // Return the now date.
        public static String getNowDate()
        {
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss zzz");
        }
    }
}
