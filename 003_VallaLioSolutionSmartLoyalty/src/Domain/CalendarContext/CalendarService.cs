using System;
using System.Collections.Generic;
using System.Linq;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Solution.SmartLoyalty.Code;
using VallaLio.Solution.SmartLoyalty.Service.CalendarContext;

namespace VallaLio.Solution.SmartLoyalty.Domain.CalendarContext
{
    /// <summary>
    /// The calendar holds one row per special day (such as a holiday), its type in CalendarDateType.
    /// </summary>
    public class CalendarService
    {
        private readonly IDataContext _context;

        public CalendarService(IDataContext context)
        {
            _context = context;
        }

        /// <summary>Stores the day; a day already in the calendar is refused.</summary>
        public Calendar AddCalendar(CalendarDto calendarInfo)
        {
            var day = calendarInfo.CalendarDate.Date;
            var nextDay = day.AddDays(1);
            if (_context.Query<Calendar>().Any(c => c.CalendarDate >= day && c.CalendarDate < nextDay))
            {
                throw BusinessRulesCode.CalendarDateExists.NewBusinessException();
            }
            var calendar = new Calendar
            {
                CalendarDate = calendarInfo.CalendarDate,
                CalendarDateType = calendarInfo.CalendarDateType
            };
            _context.Add(calendar);
            _context.SaveChanges();
            return calendar;
        }

        /// <summary>The days from the day of sinceDate on, in date order.</summary>
        public IEnumerable<Calendar> QueryCalendarSince(DateTime sinceDate)
        {
            var day = sinceDate.Date;
            return _context.Query<Calendar>().Where(c => c.CalendarDate >= day).OrderBy(c => c.CalendarDate).ToList();
        }
    }
}
