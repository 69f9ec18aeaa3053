/*
 * Shared constants and static helpers for labelling distances and race types by enum value,
 * formatting dates in English for display, building zero-padded date and time strings for storage,
 * and finding the season a date belongs to.
 */
using System;

namespace Speedskating.Data
{
    public class Speedskating
    {
        /// <summary>
        /// Distance starts at 1, so index 0 of both string arrays is an unused empty entry, and
        /// (int)Distance.m1500 = 3 selects "1500m" and "1500".
        /// </summary>
        public enum Distance { m500=1, m1000, m1500, m3000, m5000, m10000 }
        public static String[] DistanceString = new String[] { "", "500m", "1000m", "1500m", "3000m", "5000m", "10000m" };
        public static String[] DistanceXMLAttribute = new String[] { "", "500", "1000", "1500", "3000", "5000", "10000" };

        /// <summary>
        /// RaceType starts at 0 and lines up with RaceTypeString by position.
        /// </summary>
        public enum RaceType { Ladies, Men, Mixed }
        public static String[] RaceTypeString = new String[] { "Ladies", "Men", "Mixed" };

        public const UInt16 FirstSeason = 2009;

        private static String[] monthNames = new String[] { "January", "February", "March", "April", "May", "June", "July", "August", "September", "October", "November", "December" };
        private static String[] shortMonthNames = new String[] { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };

        /// <summary>
        /// Day without padding, then month name, then year: 5 March 2010 gives "5 March 2010", or
        /// "5 Mar 2010" with shortMonth.
        /// </summary>
        public static String FormatDate(DateTime d, Boolean shortMonth=false)
        {
            return d.Day + " " + (shortMonth? shortMonthNames[d.Month - 1]: monthNames[d.Month - 1]) + " " + d.Year;
        }

        /// <summary>
        /// Shared parts are written only once: the same day gives "5 March 2010", the same month "5
        /// - 7 March 2010", the same year "28 February - 2 March 2010", and otherwise both full
        /// dates are joined by " - ".
        /// </summary>
        public static String FormatDates(DateTime start, DateTime end)
        {
            String result = "";
            if ( start.Date.CompareTo(end.Date) == 0 )
                result = start.Day + " " + monthNames[start.Month - 1] + " " + start.Year;
            else if ( start.Year == end.Year )
                if ( start.Month == end.Month )
                    result = start.Day + " - " + end.Day + " " + monthNames[start.Month - 1] + " " + start.Year;
                else
                    result = start.Day + " " + monthNames[start.Month - 1] + " - " + end.Day + " " + monthNames[end.Month - 1] + " " + start.Year;
            else
                result = start.Day + " " + monthNames[start.Month - 1] + " " + start.Year + " - " + end.Day + " " + monthNames[end.Month - 1] + " " + end.Year;
            return result;
        }

        public static String DBDate( DateTime date )
        {
            // The year is padded to four digits and month and day to two, so 3 July 987 gives
            // "0987-07-03".
            String y = date.Year<10?"000"+date.Year.ToString():date.Year<100?"00"+date.Year.ToString():date.Year<1000?"0"+date.Year.ToString():date.Year.ToString();
            String m = (date.Month < 10 ? "0" : "") + date.Month.ToString();
            String d = (date.Day < 10 ? "0" : "") + date.Day.ToString();
            return y + @"-" + m + @"-" + d;
        }

        public static String DBDateAndTime( DateTime date )
        {
            String result = DBDate( date );
            // Hours use the 24-hour value, giving for example "2010-03-05 14:07:09".
            String h = (date.Hour < 10 ? "0" : "") + date.Hour.ToString();
            String m = (date.Minute < 10 ? "0" : "") + date.Minute.ToString();
            String s = (date.Second < 10 ? "0" : "") + date.Second.ToString();
            return result + " " + h + @":" + m + @":" + s;
        }

        /// <summary>
        /// Seasons span the turn of the year: January to June count toward the season begun the
        /// previous year, so March 2010 gives 2009 and October 2010 gives 2010.
        /// </summary>
        public static UInt16 SeasonStart( DateTime date )
        {
            UInt16 result = (UInt16) date.Year;
            if ( date.Month <= 6 )
                --result;
            return result;
        }
    }
}
