/*
 * Turns a Calendar entity into a CalendarDto through the adapter that TypeAdapterFactory creates
 * on each call; no mapping is written here.
 */
using VallaLio.Seed.Adapter;
using VallaLio.Solution.SmartLoyalty.Service.CalendarContext;

namespace VallaLio.Solution.SmartLoyalty.Domain.CalendarContext
{
    public static class CalendarAdapter
    {
        public static CalendarDto AdaptToCalendarDto(Calendar calendar)
        {
            return TypeAdapterFactory.CreateTypeAdapter().Adapt<CalendarDto>(calendar);
        }
    }
}
