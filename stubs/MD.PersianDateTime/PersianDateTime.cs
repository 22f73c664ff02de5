// Stand-in for the MD.PersianDateTime package, which no registry here serves: the members the
// service calls, computing Solar Hijri dates with System.Globalization.PersianCalendar.
using System;
using System.Globalization;

namespace MD.PersianDateTime
{
    /// <summary>
    /// A moment read in the Solar Hijri calendar.
    /// </summary>
    public struct PersianDateTime
    {
        private static readonly PersianCalendar Calendar = new PersianCalendar();
        private readonly DateTime _dateTime;

        public PersianDateTime(DateTime dateTime)
        {
            _dateTime = dateTime;
        }

        public PersianDateTime(int persianYear, int persianMonth, int persianDay)
        {
            _dateTime = Calendar.ToDateTime(persianYear, persianMonth, persianDay, 0, 0, 0, 0);
        }

        public static PersianDateTime Now
        {
            get { return new PersianDateTime(DateTime.Now); }
        }

        /// <summary>
        /// Reads a date written year, month, day with the given separator.
        /// </summary>
        public static PersianDateTime Parse(string persianDateTimeInString, string dateSeparatorPattern)
        {
            string[] parts = persianDateTimeInString.Split(new[] { dateSeparatorPattern }, StringSplitOptions.None);
            return new PersianDateTime(int.Parse(parts[0]), int.Parse(parts[1]), int.Parse(parts[2]));
        }

        public PersianDateTime AddDays(int days)
        {
            return new PersianDateTime(_dateTime.AddDays(days));
        }

        /// <summary>
        /// The date as yyyy/MM/dd.
        /// </summary>
        public string ToShortDateString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0:0000}/{1:00}/{2:00}",
                Calendar.GetYear(_dateTime), Calendar.GetMonth(_dateTime), Calendar.GetDayOfMonth(_dateTime));
        }

        /// <summary>
        /// The time as HH:mm:ss.
        /// </summary>
        public string ToLongTimeString()
        {
            return _dateTime.ToString("HH:mm:ss", CultureInfo.InvariantCulture);
        }

        public static bool operator >(PersianDateTime left, PersianDateTime right)
        {
            return left._dateTime > right._dateTime;
        }

        public static bool operator <(PersianDateTime left, PersianDateTime right)
        {
            return left._dateTime < right._dateTime;
        }

        public static bool operator ==(PersianDateTime left, PersianDateTime right)
        {
            return left._dateTime == right._dateTime;
        }

        public static bool operator !=(PersianDateTime left, PersianDateTime right)
        {
            return left._dateTime != right._dateTime;
        }

        public override bool Equals(object obj)
        {
            return obj is PersianDateTime && ((PersianDateTime)obj)._dateTime == _dateTime;
        }

        public override int GetHashCode()
        {
            return _dateTime.GetHashCode();
        }
    }
}
