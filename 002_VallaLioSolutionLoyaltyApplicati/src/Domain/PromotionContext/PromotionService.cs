/*
 * Creates, rewrites and queries promotions through an IDataContext. AddPromotion and
 * ModifyPromotion share Apply, which copies the DTO's scalar fields and rebuilds the groups and
 * their details from nothing, and each of the two calls then saves once. Queries start from
 * Filter, which turns a FilterInfo into one of the two time-based specifications or into the
 * generic FilterBy. QueryPromotion then sorts and pages that result, and CountPromotion counts it.
 * The time-based specifications read the current moment through LocalNow, so their result depends
 * on the time zone string passed in FilterInfo.Value as well as on the clock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Solution.LoyaltyApplication.Code;
using VallaLio.Solution.LoyaltyApplication.Service.PromotionContext;

namespace VallaLio.Solution.LoyaltyApplication.Domain.PromotionContext
{
    /// <summary>Promotions with their groups of products.</summary>
    public class PromotionService
    {
        /// <summary>
        /// These are the Spec values that Filter handles itself. Any other Spec goes to FilterBy.
        /// </summary>
        public static class SpecificationKeys
        {
            /// <summary>Activated and not yet expired on the local date of the time zone in Value (serialized TimeZoneInfo).</summary>
            public const string Available = "Available";
            /// <summary>Activated and in force now in the time zone in Value: dates, weekday and minutes of the day.</summary>
            public const string Active = "Active";
        }

        private readonly IDataContext _context;

        public PromotionService(IDataContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Saves the new promotion with all its groups and details in one SaveChanges.
        /// </summary>
        public Promotion AddPromotion(PromotionDto promotionInfo)
        {
            // Groups must already be a list before Apply, because Apply enumerates it and clears
            // it.
            var promotion = new Promotion { Groups = new List<PromotionGroup>() };
            Apply(promotion, promotionInfo);
            _context.Add(promotion);
            _context.SaveChanges();
            return promotion;
        }

        /// <summary>Modifies the promotion and replaces its groups and their products.</summary>
        public Promotion ModifyPromotion(PromotionDto promotionInfo)
        {
            // Uses the same lookup as GetPromotion, so an unknown id becomes PromotionNotExists
            // before anything is changed.
            var promotion = GetPromotion(promotionInfo.Id);
            if (promotion == null)
                throw BusinessRulesCode.PromotionNotExists.NewBusinessException();

            Apply(promotion, promotionInfo);
            _context.SaveChanges();
            return promotion;
        }

        private void Apply(Promotion promotion, PromotionDto promotionInfo)
        {
            promotion.Name = promotionInfo.Name;
            promotion.Description = promotionInfo.Description;
            promotion.Points = promotionInfo.Points;
            promotion.Price = promotionInfo.Price;
            promotion.Quantity = promotionInfo.Quantity;
            promotion.OnlyLoyal = promotionInfo.OnlyLoyal;
            promotion.ActivatedDate = promotionInfo.ActivatedDate;
            promotion.ValidSinceDate = promotionInfo.ValidSinceDate;
            promotion.ValidToDate = promotionInfo.ValidToDate;
            promotion.ValidSinceMinute = promotionInfo.ValidSinceMinute;
            promotion.ValidToMinute = promotionInfo.ValidToMinute;
            promotion.Monday = promotionInfo.Monday;
            promotion.Tuesday = promotionInfo.Tuesday;
            promotion.Wednesday = promotionInfo.Wednesday;
            promotion.Thursday = promotionInfo.Thursday;
            promotion.Friday = promotionInfo.Friday;
            promotion.Saturday = promotionInfo.Saturday;
            promotion.Sunday = promotionInfo.Sunday;
            promotion.Holiday = promotionInfo.Holiday;

            // ToList takes a snapshot, so the loop does not walk a collection that the removals
            // may change.
            foreach (var group in promotion.Groups.ToList())
            {
                // Details may be null, and the ?? turns that into an empty loop. Each group's
                // details are removed along with the group.
                foreach (var detail in (group.Details ?? new List<PromotionDetail>()).ToList())
                    _context.Remove(detail);
                _context.Remove(group);
            }
            // Groups is cleared only after the removals, so it ends up holding just the groups
            // built below. A modify therefore replaces the groups and never merges them.
            promotion.Groups.Clear();
            // A null Groups gives a promotion with no groups, and a null Details gives a group
            // with no products. For example, two DTO groups with 3 and 0 details become two new
            // groups holding 3 and 0 PromotionDetails.
            foreach (var groupInfo in promotionInfo.Groups ?? new List<PromotionGroupDto>())
                promotion.Groups.Add(new PromotionGroup
                {
                    Promotion = promotion,
                    UnitPrice = groupInfo.UnitPrice,
                    Details = (groupInfo.Details ?? new List<PromotionDetailDto>())
                        .Select(d => new PromotionDetail { ProductId = d.ProductId }).ToList()
                });
        }

        /// <summary>
        /// Returns null when no promotion has this id.
        /// </summary>
        public Promotion GetPromotion(int promotionId)
        {
            return _context.Query<Promotion>().FirstOrDefault(p => p.Id == promotionId);
        }

        public IEnumerable<Promotion> QueryPromotion(int pageIndex, int pageSize, ICollection<SortInfo> sortInfo, FilterInfo filterInfo)
        {
            var query = Filter(filterInfo);
            // Sorting comes before paging, so the sort order decides which rows fall on each page.
            query = query.SortBy(sortInfo);
            return query.Page(pageIndex, pageSize).ToList();
        }

        /// <summary>
        /// Uses the same Filter as QueryPromotion, so the count matches the rows that are paged
        /// there.
        /// </summary>
        public int CountPromotion(FilterInfo filterInfo)
        {
            return Filter(filterInfo).Count();
        }

        public int CountPromotionGroup(int promotionId)
        {
            return _context.Query<PromotionGroup>().Count(g => g.PromotionId == promotionId);
        }

        public int CountPromotionDetail(int promotionGroupId)
        {
            return _context.Query<PromotionDetail>().Count(d => d.PromotionGroupId == promotionGroupId);
        }

        private IQueryable<Promotion> Filter(FilterInfo filterInfo)
        {
            var query = _context.Query<Promotion>();
            // With no FilterInfo, every promotion is returned.
            if (filterInfo == null)
                return query;
            switch (filterInfo.Spec)
            {
                case SpecificationKeys.Available:
                    // today is the calendar date in the given zone. A promotion whose ValidToDate
                    // is today still counts, and ValidSinceDate is not tested.
                    var today = LocalNow(filterInfo.Value).Date;
                    return query.Where(p => p.ActivatedDate != null && p.ValidToDate >= today);
                case SpecificationKeys.Active:
                    // Only activated promotions reach Active, which adds the tests on dates,
                    // weekday and minutes.
                    return Active(query.Where(p => p.ActivatedDate != null), LocalNow(filterInfo.Value));
                default:
                    return query.FilterBy(filterInfo);
            }
        }

        /// <summary>
        /// In force at the local time: within the dates, on a marked weekday and from ValidSinceMinute up to
        /// ValidToMinute of that day. A ValidToMinute above 1440 runs on into the next morning, which is then
        /// still the window of the day before.
        /// </summary>
        private static IQueryable<Promotion> Active(IQueryable<Promotion> query, DateTimeOffset now)
        {
            var today = now.Date;
            var yesterday = today.AddDays(-1);
            // This is the minute of the local day, from 0 to 1439. Seconds are dropped, so
            // 13:45:59 gives 825.
            int minute = now.Hour * 60 + now.Minute;
            var ofToday = OnDay(query.Where(p => p.ValidSinceDate <= today && p.ValidToDate >= today
                                                 && p.ValidSinceMinute <= minute && minute < p.ValidToMinute), today.DayOfWeek);
            // This matches a window of yesterday that runs past midnight. With ValidToMinute 1560
            // (02:00) and the time now 01:30 (minute 90), 90 + 1440 = 1530 < 1560, so the
            // promotion matches on yesterday's date and weekday flag. ValidSinceMinute is not
            // tested in this part.
            var ofYesterday = OnDay(query.Where(p => p.ValidSinceDate <= yesterday && p.ValidToDate >= yesterday
                                                     && minute + 1440 < p.ValidToMinute), yesterday.DayOfWeek);
            // Union drops duplicates, so a promotion matched by both windows appears once.
            return ofToday.Union(ofYesterday);
        }

        private static IQueryable<Promotion> OnDay(IQueryable<Promotion> query, DayOfWeek day)
        {
            switch (day)
            {
                case DayOfWeek.Monday: return query.Where(p => p.Monday);
                case DayOfWeek.Tuesday: return query.Where(p => p.Tuesday);
                case DayOfWeek.Wednesday: return query.Where(p => p.Wednesday);
                case DayOfWeek.Thursday: return query.Where(p => p.Thursday);
                case DayOfWeek.Friday: return query.Where(p => p.Friday);
                case DayOfWeek.Saturday: return query.Where(p => p.Saturday);
                // Sunday is the only named DayOfWeek left for the default.
                default: return query.Where(p => p.Sunday);
            }
        }

        /// <summary>Now in the time zone serialized in timeZone (its base offset, as the point of sale takes it); the server's when none.</summary>
        internal static DateTimeOffset LocalNow(string timeZone)
        {
            // A null or empty zone falls back to the server's own time and offset.
            if (string.IsNullOrEmpty(timeZone))
                return DateTimeOffset.Now;
            // BaseUtcOffset is the zone's standard offset, with no daylight adjustment. For
            // example, a base offset of -05:00 turns 15:00 UTC into 10:00. A malformed string
            // makes FromSerializedString throw.
            return DateTimeOffset.UtcNow.ToOffset(TimeZoneInfo.FromSerializedString(timeZone).BaseUtcOffset);
        }
    }
}
