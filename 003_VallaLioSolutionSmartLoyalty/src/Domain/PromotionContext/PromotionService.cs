/*
 * Keeps promotions in the data context and answers the point of sale's questions about them.
 * AddPromotion, ModifyPromotion and ModifyPromotionApplies share two private steps: Apply copies
 * the scalar fields and rebuilds groups and details, ApplyTo rebuilds the branch-office and
 * customer links, and each of the three ends with one SaveChanges. ActivatedDate is the on/off
 * switch: ActivatePromotion and DeactivatePromotion set or clear it, and all three time filters
 * (Available, Active and the point-of-sale query) require it set. Time checks go through LocalNow,
 * which turns the serialized time zone in a filter's Value into the local now that Active compares
 * with dates, weekday flags and minutes of the day.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Solution.SmartLoyalty.Code;
using VallaLio.Solution.SmartLoyalty.Domain.CustomerContext;
using VallaLio.Solution.SmartLoyalty.Domain.Query;
using VallaLio.Solution.SmartLoyalty.Domain.SaleContext;
using VallaLio.Solution.SmartLoyalty.Service.PromotionContext;

namespace VallaLio.Solution.SmartLoyalty.Domain.PromotionContext
{
    /// <summary>Promotions with their groups and details, and the branch offices and customers they apply to.</summary>
    public class PromotionService
    {
        public static class SortKeys
        {
            public const string Id = "Id";
        }

        /// <summary>
        /// Spec values handled by Filter's own switch; any other Spec goes to the generic FilterBy.
        /// </summary>
        public static class SpecificationKeys
        {
            /// <summary>Activated and not yet expired on the local date of the time zone in Value (serialized TimeZoneInfo).</summary>
            public const string Available = "Available";
            /// <summary>Activated and in force now in the time zone in Value: dates, weekday and minutes of the day.</summary>
            public const string Active = "Active";
            /// <summary>The promotions whose ids Value lists, comma-joined ("4,9,15").</summary>
            public const string ListPromotion = "ListPromotion";
        }

        private readonly IDataContext _context;

        public PromotionService(IDataContext context)
        {
            _context = context;
        }

        /// <summary>A new promotion is inactive until ActivatePromotion.</summary>
        public Promotion AddPromotion(PromotionDto promotionInfo)
        {
            // The three collections start empty because Apply and ApplyTo enumerate and clear
            // them; ActivatedDate stays null, so the new promotion matches none of the time
            // filters until activated.
            var promotion = new Promotion
            {
                Groups = new List<PromotionGroup>(),
                PromotionApplyFranchises = new List<PromotionApplyFranchise>(),
                PromotionApplyCustomers = new List<PromotionApplyCustomer>()
            };
            Apply(promotion, promotionInfo);
            ApplyTo(promotion, promotionInfo);
            _context.Add(promotion);
            _context.SaveChanges();
            return promotion;
        }

        /// <summary>Modifies the promotion and replaces its groups and details; where it applies stays.</summary>
        public Promotion ModifyPromotion(PromotionDto promotionInfo)
        {
            // Find throws PromotionNotExists for an unknown id, so nothing is changed or saved.
            var promotion = Find(promotionInfo.Id);
            Apply(promotion, promotionInfo);
            _context.SaveChanges();
            return promotion;
        }

        /// <summary>Replaces the branch offices and customers the promotion applies to.</summary>
        public Promotion ModifyPromotionApplies(PromotionDto promotionInfo)
        {
            var promotion = Find(promotionInfo.Id);
            ApplyTo(promotion, promotionInfo);
            _context.SaveChanges();
            return promotion;
        }

        /// <summary>
        /// Overwrites every scalar field except ActivatedDate, then rebuilds the groups: each old
        /// detail and group is passed to _context.Remove before the collection is cleared, and new
        /// ones are built from the DTO, so groups and details are new rows after every
        /// modification.
        /// </summary>
        private void Apply(Promotion promotion, PromotionDto promotionInfo)
        {
            promotion.Name = promotionInfo.Name;
            promotion.Description = promotionInfo.Description;
            promotion.Points = promotionInfo.Points;
            promotion.Price = promotionInfo.Price;
            promotion.Quantity = promotionInfo.Quantity;
            promotion.OnlyLoyal = promotionInfo.OnlyLoyal;
            promotion.EnabledForCustomer = promotionInfo.EnabledForCustomer;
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

            // ToList takes a snapshot so the loops don't walk collections that the removals may
            // change.
            foreach (var group in promotion.Groups.ToList())
            {
                foreach (var detail in group.Details.ToList())
                    _context.Remove(detail);
                _context.Remove(group);
            }
            promotion.Groups.Clear();
            // A null Groups list leaves the promotion with no groups; a null Details list gives
            // that group no details.
            foreach (var groupInfo in promotionInfo.Groups ?? new List<PromotionGroupDto>())
                promotion.Groups.Add(new PromotionGroup
                {
                    Amount = groupInfo.Amount,
                    UnitPrice = groupInfo.UnitPrice,
                    Details = (groupInfo.Details ?? new List<PromotionDetailDto>())
                        .Select(d => new PromotionDetail { ArticleId = d.ArticleId }).ToList()
                });
        }

        /// <summary>
        /// Same delete-and-rebuild as Apply, for the branch-office and customer links. Distinct
        /// drops repeated ids: branch offices [A, B, A] give two rows. A null list removes all
        /// links of that kind.
        /// </summary>
        private void ApplyTo(Promotion promotion, PromotionDto promotionInfo)
        {
            foreach (var apply in promotion.PromotionApplyFranchises.ToList())
                _context.Remove(apply);
            foreach (var apply in promotion.PromotionApplyCustomers.ToList())
                _context.Remove(apply);
            promotion.PromotionApplyFranchises.Clear();
            promotion.PromotionApplyCustomers.Clear();
            foreach (var branchOfficeId in (promotionInfo.PromotionApplyFranchises ?? new List<PromotionApplyFranchiseDto>())
                         .Select(a => a.BranchOfficeId).Distinct())
                promotion.PromotionApplyFranchises.Add(new PromotionApplyFranchise { BranchOfficeId = branchOfficeId });
            foreach (var customerId in (promotionInfo.PromotionApplyCustomers ?? new List<PromotionApplyCustomerDto>())
                         .Select(a => a.CustomerId).Distinct())
                promotion.PromotionApplyCustomers.Add(new PromotionApplyCustomer { CustomerId = customerId });
        }

        /// <summary>False when the promotion is already active.</summary>
        public bool ActivatePromotion(PromotionDto promotionInfo)
        {
            var promotion = Find(promotionInfo.Id);
            // Activating twice keeps the first ActivatedDate; the time stored is the server's, not
            // the point of sale's.
            if (promotion.ActivatedDate.HasValue)
                return false;
            promotion.ActivatedDate = DateTimeOffset.Now;
            _context.SaveChanges();
            return true;
        }

        /// <summary>False when the promotion is already inactive.</summary>
        public bool DeactivatePromotion(PromotionDto promotionInfo)
        {
            var promotion = Find(promotionInfo.Id);
            // Clearing ActivatedDate is the whole deactivation; dates, groups and links stay, so
            // activating again restores the promotion as it was.
            if (!promotion.ActivatedDate.HasValue)
                return false;
            promotion.ActivatedDate = null;
            _context.SaveChanges();
            return true;
        }

        private Promotion Find(int promotionId)
        {
            var promotion = GetPromotion(promotionId);
            if (promotion == null)
                throw BusinessRulesCode.PromotionNotExists.NewBusinessException();
            return promotion;
        }

        public Promotion GetPromotion(int promotionId)
        {
            // Null for an unknown id; Find turns that into a business exception.
            return _context.Query<Promotion>().FirstOrDefault(p => p.Id == promotionId);
        }

        public IEnumerable<Promotion> QueryPromotion(int pageIndex, int pageSize, ICollection<SortInfo> sorts, FilterInfo filter = null)
        {
            return Filter(filter).SortBy(sorts).Page(pageIndex, pageSize);
        }

        /// <summary>Only the promotions that apply to the branch office.</summary>
        public IEnumerable<Promotion> QueryPromotion(int pageIndex, int pageSize, ICollection<SortInfo> sorts, FilterInfo filter, Guid branchOfficeId)
        {
            // Ids of promotions linked to the branch office are loaded first and narrow the
            // filtered query before sorting and paging, so pages hold only that branch office's
            // promotions.
            var promotionIds = _context.Query<PromotionApplyFranchise>().Where(a => a.BranchOfficeId == branchOfficeId)
                                       .Select(a => a.PromotionId).ToList();
            return Filter(filter).Where(p => promotionIds.Contains(p.Id)).SortBy(sorts).Page(pageIndex, pageSize);
        }

        public int CountPromotion(FilterInfo filter)
        {
            // Uses the same Filter as the unrestricted QueryPromotion, so the count matches its
            // pages; it doesn't narrow by branch office.
            return Filter(filter).Count();
        }

        public int CountPromotionGroup(int promotionId)
        {
            return _context.Query<PromotionGroup>().Count(g => g.PromotionId == promotionId);
        }

        public int CountPromotionDetail(int promotionGroupId)
        {
            return _context.Query<PromotionDetail>().Count(d => d.PromotionGroupId == promotionGroupId);
        }

        /// <summary>The highest promotion id, 0 when there is none.</summary>
        public int GetMaxPromotionId()
        {
            // Casting to int? makes Max over an empty table null instead of throwing, and ?? turns
            // that into 0.
            return _context.Query<Promotion>().Select(p => (int?)p.Id).Max() ?? 0;
        }

        /// <summary>
        /// The promotions in force at the branch office (Active in zoneInfo) that apply to the
        /// customer of the document, each with how many more times the customer may take it: 0
        /// when it has no limit (EnabledForCustomer null); those used up are left out.
        /// </summary>
        public Dictionary<int, int> PromotionCustomerByAvailibility(string uidCode, string uidSerie, Guid branchOfficeId, string zoneInfo)
        {
            var result = new Dictionary<int, int>();
            // The customer is found by the UidCode and UidSerie of its Person; no match gives an
            // empty dictionary.
            Customer customer = _context.Query<Customer>().FirstOrDefault(c => c.Person != null && c.Person.UidCode == uidCode && c.Person.UidSerie == uidSerie);
            if (customer == null)
                return result;
            var filter = new FilterInfo { Spec = SpecificationKeys.Active, Value = zoneInfo };
            foreach (Promotion promotion in QueryPromotion(0, 0, null, filter, branchOfficeId)
                         .Where(p => p.PromotionApplyCustomers != null && p.PromotionApplyCustomers.Any(a => a.CustomerId == customer.Id)))
            {
                if (!promotion.EnabledForCustomer.HasValue)
                {
                    result[promotion.Id] = 0;
                    continue;
                }
                // Counts the customer's uses: SalePromotion rows of this promotion whose sale
                // belongs to the customer and has no InvalidatedPointsLogId, so sales with an
                // invalidated-points log are not counted.
                int taken = _context.Query<SalePromotion>().Count(s => s.PromotionId == promotion.Id && s.Sale != null
                                                                        && s.Sale.CustomerId == customer.Id && s.Sale.InvalidatedPointsLogId == null);
                // Example: EnabledForCustomer 3 with 1 use gives 2; 3 uses give no entry. A limit
                // of 0 never gives an entry, unlike null, which gives 0.
                if (promotion.EnabledForCustomer.Value > taken)
                    result[promotion.Id] = promotion.EnabledForCustomer.Value - taken;
            }
            return result;
        }

        /// <summary>
        /// The limits of the activated promotions in force on localDate that the point of sale's
        /// next query depends on, each labelled with its code: starting or expiring that day, and
        /// daily windows starting or ending after minuteOfDay.
        /// </summary>
        public IEnumerable<Result032> GetPromotionValidSinceDateForPos(DateTime localDate, int minuteOfDay, string startingDateCode,
            string expiringDateCode, string startingMinuteCode, string expiringMinuteCode)
        {
            // day and nextDay bound the point of sale's date: a promotion is taken when it starts
            // before nextDay and ends on or after day, so it overlaps that date.
            DateTime day = localDate.Date, nextDay = localDate.Date.AddDays(1);
            var results = new List<Result032>();
            foreach (Promotion promotion in _context.Query<Promotion>()
                         .Where(p => p.ActivatedDate != null && p.ValidSinceDate < nextDay && p.ValidToDate >= day).ToList())
            {
                // Each promotion can give up to four results, one per code whose test holds.
                if (promotion.ValidSinceDate.Date == day)
                    results.Add(NewResult032(promotion, startingDateCode));
                if (promotion.ValidToDate.Date == day)
                    results.Add(NewResult032(promotion, expiringDateCode));
                // The minute tests don't look at the date: with minuteOfDay 600, ValidSinceMinute
                // 720 adds a starting-minute entry and ValidToMinute 1320 an expiring-minute
                // entry, while a window ending at 540 adds none.
                if (promotion.ValidSinceMinute > minuteOfDay)
                    results.Add(NewResult032(promotion, startingMinuteCode));
                if (promotion.ValidToMinute > minuteOfDay)
                    results.Add(NewResult032(promotion, expiringMinuteCode));
            }
            return results;
        }

        /// <summary>
        /// Copies the promotion's four limits and labels them with the given code.
        /// </summary>
        private static Result032 NewResult032(Promotion promotion, string promotionState)
        {
            return new Result032
            {
                PromotionState = promotionState,
                ValidSinceDate = promotion.ValidSinceDate,
                ValidToDate = promotion.ValidToDate,
                ValidSinceMinute = promotion.ValidSinceMinute,
                ValidToMinute = promotion.ValidToMinute
            };
        }

        /// <summary>
        /// Builds the base query for listing and counting; a null filter means every promotion.
        /// </summary>
        private IQueryable<Promotion> Filter(FilterInfo filter)
        {
            var query = _context.Query<Promotion>();
            if (filter == null)
                return query;
            switch (filter.Spec)
            {
                case SpecificationKeys.Available:
                    // Only the local date is compared and ValidSinceDate isn't checked, so a
                    // promotion counts as available from activation, even before it starts,
                    // through its whole last day.
                    var today = LocalNow(filter.Value).Date;
                    return query.Where(p => p.ActivatedDate != null && p.ValidToDate >= today);
                case SpecificationKeys.Active:
                    return Active(query.Where(p => p.ActivatedDate != null), LocalNow(filter.Value));
                case SpecificationKeys.ListPromotion:
                    // Value "4,9,15" gives ids 4, 9 and 15; int.Parse throws on any element that
                    // isn't a number, such as the empty one after a trailing comma.
                    var ids = filter.Value.Split(',').Select(int.Parse).ToList();
                    return query.Where(p => ids.Contains(p.Id));
                default:
                    return query.FilterBy(filter);
            }
        }

        /// <summary>
        /// In force at the local time: within the dates, on a marked weekday and from ValidSinceMinute up to
        /// ValidToMinute of that day. A ValidToMinute above 1440 runs on into the next morning, which is then
        /// still the window of the day before.
        /// </summary>
        private static IQueryable<Promotion> Active(IQueryable<Promotion> query, DateTimeOffset now)
        {
            // minute is the minute of the local day: 13:05 gives 785.
            var today = now.Date;
            var yesterday = today.AddDays(-1);
            int minute = now.Hour * 60 + now.Minute;
            // Today's window includes ValidSinceMinute and excludes ValidToMinute: 480 to 1200
            // covers 785, and minute 1200 itself is already out.
            var ofToday = OnDay(query.Where(p => p.ValidSinceDate <= today && p.ValidToDate >= today
                                                 && p.ValidSinceMinute <= minute && minute < p.ValidToMinute), today.DayOfWeek);
            // Yesterday's window still running: ValidToMinute 1560 ends at 02:00, so at 01:30
            // (minute 90) 90 + 1440 = 1530 < 1560 holds; the dates and weekday checked are
            // yesterday's.
            var ofYesterday = OnDay(query.Where(p => p.ValidSinceDate <= yesterday && p.ValidToDate >= yesterday
                                                     && minute + 1440 < p.ValidToMinute), yesterday.DayOfWeek);
            // Union also drops duplicates, so a promotion matching both windows appears once.
            return ofToday.Union(ofYesterday);
        }

        private static IQueryable<Promotion> OnDay(IQueryable<Promotion> query, DayOfWeek day)
        {
            // DayOfWeek has seven values and six are cased, so default is Sunday.
            switch (day)
            {
                case DayOfWeek.Monday: return query.Where(p => p.Monday);
                case DayOfWeek.Tuesday: return query.Where(p => p.Tuesday);
                case DayOfWeek.Wednesday: return query.Where(p => p.Wednesday);
                case DayOfWeek.Thursday: return query.Where(p => p.Thursday);
                case DayOfWeek.Friday: return query.Where(p => p.Friday);
                case DayOfWeek.Saturday: return query.Where(p => p.Saturday);
                default: return query.Where(p => p.Sunday);
            }
        }

        /// <summary>Now in the time zone serialized in timeZone (its base offset, as the point of sale takes it); the server's when none.</summary>
        private static DateTimeOffset LocalNow(string timeZone)
        {
            if (string.IsNullOrEmpty(timeZone))
                return DateTimeOffset.Now;
            // BaseUtcOffset leaves out daylight-saving adjustments, so while daylight time is in
            // effect the result differs from the zone's wall clock by that adjustment.
            return DateTimeOffset.UtcNow.ToOffset(TimeZoneInfo.FromSerializedString(timeZone).BaseUtcOffset);
        }
    }
}
