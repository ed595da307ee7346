using System;

namespace Brimeto.Survey.LogCentral.Common
{
    public class DateExtended
    {
        public DateTime date {  get; private set; }
        public int year { get; private set; }
        public string monthNameShort { get; private set; }
        public int monthNumberOfYear { get; private set; }
        public int weekNumberOfYear{ get; private set; }
        public int dayNumberOfYear { get; private set; }
        public int dayNumberOfMonth { get; private set; }
        public int dayNumberOfWeek { get; private set; }
        public string dayNameOfWeekShort { get; set; }

        public DateExtended(DateTime d)
        {
            date = d;
            year = date.Year;
            monthNameShort = date.ToString("MMM");
            monthNumberOfYear = date.Month;
            dayNumberOfYear = date.DayOfYear;
            dayNumberOfMonth = date.Day; // day of month; not day of week
            dayNumberOfWeek=(int)date.DayOfWeek;
            if (dayNumberOfWeek == 0) dayNumberOfWeek = 7; // for compatibility with FrWeek
            dayNameOfWeekShort = date.ToString("ddd");
            weekNumberOfYear = ISO_WeekNumber();
        }

        #region static methods
        public static int ISO_WeekNumber(int y, int m, int d)
        {
            // Called from step 8 for days before the year's first week. Dec 31 always yields 52 or
            // 53, so the recursion stops after one level.
            DateExtended dExt = new DateExtended(new DateTime(y, m, d));
            return dExt.ISO_WeekNumber();
        }
        #endregion

        #region methods
        private int ISO_WeekNumber()
        {
			bool leap = false;
			// Returns the ISO 8601 week, with weeks starting Monday. Example, 31 Dec 2020: Jan 1
			// is Wednesday (3), fd = 5, ceil((366 - 5) / 7) = 52, plus 1 because fd >= 4, giving
			// 53.
			int fd, dayOfYear, startWeekDay, endWeekDay;
			//*  Step 1 - Calculate Day of the Year */

			dayOfYear = date.DayOfYear;
			
			/*  Step 2 = Calculate the weekday that January 1st falls on */
			
			startWeekDay = (int)new DateTime(date.Year,1,1).DayOfWeek;
			
			/*  Step 2b = Calculate the weekday that December 31st falls on */
			
			endWeekDay =(int)new DateTime(date.Year,12,31).DayOfWeek;
			
			/* Convert Sun..Sat to 1..7 */
			
			if (startWeekDay == 0) startWeekDay = 7;
			if (endWeekDay == 0) endWeekDay = 7;
			
			/*  Step 3 - Calculate the number of days of firstweek */

			fd = 8 - startWeekDay; /* fd= # of days thru 1st w */
			
			/*  Step 5a - Check for inclusive leap year days */
			
			if (startWeekDay == 4 || endWeekDay == 4) leap = true;
			/*  Step 5 - Calculate Week number */
			
			int	weekNumber = (int)Math.Ceiling((dayOfYear - fd)/7d);
			
           	// A result above 52 is kept only in a year that starts or ends on a Thursday;
           	// otherwise the day belongs to week 1 of the next year.
           	int result = weekNumber;
			
			/*  Step 6 - Account for case when Jan 1st is on a Friday,
				  Saturday or Sunday */
			
			if (fd >= 4)
				result += 1;
			/*  Step 7 - Account for case when fd=0!!! */
			
			if (result > 52 && !leap)
				result = 1;
			/*  Step 8 - Account for case when result=0 */
			
			if (result == 0)
                result = ISO_WeekNumber(date.Year - 1, 12, 31);
				
			return result;
		}
        #endregion
    }
}
