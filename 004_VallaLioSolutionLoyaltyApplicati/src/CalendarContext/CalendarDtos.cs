using System;

namespace VallaLio.Solution.LoyaltyApplication.Service.CalendarContext
{
    /// <summary>A dated entry of the programme calendar; CalendarDateType says what the date is (e.g. a holiday).</summary>
    public class CalendarDto
    {
        public int Id { get; set; }
        public DateTime CalendarDate { get; set; }
        public string CalendarDateType { get; set; }
    }
}
