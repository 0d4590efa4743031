using System;

namespace VallaLio.Solution.LoyaltyApplication.Domain.CalendarContext
{
    /// <summary>A dated entry of the programme calendar (e.g. a holiday).</summary>
    public class Calendar
    {
        public int Id { get; set; }
        public DateTime CalendarDate { get; set; }
        public string CalendarDateType { get; set; }
    }
}
