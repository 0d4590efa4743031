/*
 * Adds entries to the programme calendar. AddCalendar copies the date and the date type from the
 * DTO into a new Calendar, adds it to the injected data context, saves at once and returns the
 * entity. The DTO's Id, if any, is not copied.
 */
using VallaLio.Seed.NLayer.Data;
using VallaLio.Solution.LoyaltyApplication.Service.CalendarContext;

namespace VallaLio.Solution.LoyaltyApplication.Domain.CalendarContext
{
    /// <summary>The dated entries of the programme calendar (holidays and the like).</summary>
    public class CalendarService
    {
        private readonly IDataContext _context;

        public CalendarService(IDataContext context)
        {
            _context = context;
        }

        public Calendar AddCalendar(CalendarDto calendarInfo)
        {
            var calendar = new Calendar { CalendarDate = calendarInfo.CalendarDate, CalendarDateType = calendarInfo.CalendarDateType };
            _context.Add(calendar);
            _context.SaveChanges();
            return calendar;
        }
    }
}
