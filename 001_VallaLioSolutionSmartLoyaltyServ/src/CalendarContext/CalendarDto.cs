using System;

namespace VallaLio.Solution.SmartLoyalty.Service.CalendarContext
{
    /// <summary>A day of the calendar and its type (for example a holiday).</summary>
    public class CalendarDto
    {
        public int Id { get; set; }
        public DateTime CalendarDate { get; set; }
        public string CalendarDateType { get; set; }
    }
}
