/*
 * Inclusive date-range check, plus an extension that parses a string in an exact pattern,
 * day-month-year by default.
 */
using System;

namespace ELLEDEX.Functions
{
    public static class Date
    {
        public static bool DateIsBetweenRange(DateTime dateToCheck, DateTime startDate, DateTime endDate)
        {
            return dateToCheck >= startDate && dateToCheck <= endDate;
        }

        public static DateTime ToDateTime(this string date, string pattern = "dd-MM-yyyy")
        {
            DateTime result;
            // On failure the result is the default DateTime, and no error is raised.
            DateTime.TryParseExact(date, pattern, null, System.Globalization.DateTimeStyles.None, out result);
            
            return result;
        } 
    }
}
