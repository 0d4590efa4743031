/*
 * Creates, edits, activates and lists exchange options, saving each change before returning. Add
 * and Modify both go through Apply, which copies the scalar fields and rebuilds the groups and
 * their articles from the DTO. Active state lives only in ActivatedDate. Count and Query share
 * Filter, which turns the Available and Active specs into date tests on a time zone's local date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Solution.SmartLoyalty.Code;
using VallaLio.Solution.SmartLoyalty.Service.ExchangeOptionContext;

namespace VallaLio.Solution.SmartLoyalty.Domain.ExchangeOptionContext
{
    /// <summary>What customers may take for their points: options made of groups of articles.</summary>
    public class ExchangeOptionService
    {
        /// <summary>
        /// Sort field names callers may send; only Id is declared.
        /// </summary>
        public static class SortKeys
        {
            public const string Id = "Id";
        }

        /// <summary>
        /// Values of FilterInfo.Spec; for these two, FilterInfo.Value carries a time zone rather
        /// than a field value.
        /// </summary>
        public static class SpecificationKeys
        {
            /// <summary>Activated and not yet expired on the local date of the time zone in Value (serialized TimeZoneInfo).</summary>
            public const string Available = "Available";
            /// <summary>Activated and in force on the local date of the time zone in Value.</summary>
            public const string Active = "Active";
        }

        private readonly IDataContext _context;

        public ExchangeOptionService(IDataContext context)
        {
            _context = context;
        }

        /// <summary>A new exchange option is inactive until ActivateExchangeOption.</summary>
        public ExchangeOption AddExchangeOption(ExchangeOptionDto exchangeOptionInfo)
        {
            // Groups starts as an empty list so Apply can clear and refill it.
            var exchangeOption = new ExchangeOption { Groups = new List<ExchangeOptionGroup>() };
            Apply(exchangeOption, exchangeOptionInfo);
            _context.Add(exchangeOption);
            _context.SaveChanges();
            return exchangeOption;
        }

        /// <summary>Modifies the option and replaces its groups and details.</summary>
        public ExchangeOption ModifyExchangeOption(ExchangeOptionDto exchangeOptionInfo)
        {
            // An unknown Id throws the ExchangeOptionNotExists business exception before anything
            // is changed.
            var exchangeOption = Find(exchangeOptionInfo.Id);
            Apply(exchangeOption, exchangeOptionInfo);
            _context.SaveChanges();
            return exchangeOption;
        }

        private void Apply(ExchangeOption exchangeOption, ExchangeOptionDto exchangeOptionInfo)
        {
            exchangeOption.Name = exchangeOptionInfo.Name;
            exchangeOption.Description = exchangeOptionInfo.Description;
            exchangeOption.Points = exchangeOptionInfo.Points;
            exchangeOption.Price = exchangeOptionInfo.Price;
            exchangeOption.Quantity = exchangeOptionInfo.Quantity;
            exchangeOption.ValidSinceDate = exchangeOptionInfo.ValidSinceDate;
            exchangeOption.ValidToDate = exchangeOptionInfo.ValidToDate;

            // A modify replaces all groups and details instead of merging them. The ToList
            // snapshots keep the removals from disturbing the collections being enumerated.
            foreach (var group in exchangeOption.Groups.ToList())
            {
                foreach (var detail in group.Details.ToList())
                    _context.Remove(detail);
                _context.Remove(group);
            }
            exchangeOption.Groups.Clear();
            // A null Groups or Details list gives no groups or an empty group, not an exception.
            // Example: one group with Amount 2 and articles 7 and 9 becomes one group with two
            // detail rows.
            foreach (var groupInfo in exchangeOptionInfo.Groups ?? new List<ExchangeOptionGroupDto>())
                exchangeOption.Groups.Add(new ExchangeOptionGroup
                {
                    Amount = groupInfo.Amount,
                    Details = (groupInfo.Details ?? new List<ExchangeOptionDetailDto>())
                        .Select(d => new ExchangeOptionDetail { ArticleId = d.ArticleId }).ToList()
                });
        }

        /// <summary>False when the option is already active.</summary>
        public bool ActivateExchangeOption(ExchangeOptionDto exchangeOptionInfo)
        {
            var exchangeOption = Find(exchangeOptionInfo.Id);
            // Returning false here keeps the first ActivatedDate.
            if (exchangeOption.ActivatedDate.HasValue)
                return false;
            exchangeOption.ActivatedDate = DateTimeOffset.Now;
            _context.SaveChanges();
            return true;
        }

        /// <summary>False when the option is already inactive.</summary>
        public bool DeactivateExchangeOption(ExchangeOptionDto exchangeOptionInfo)
        {
            var exchangeOption = Find(exchangeOptionInfo.Id);
            if (!exchangeOption.ActivatedDate.HasValue)
                return false;
            // Clearing the date takes the option out of both Available and Active.
            exchangeOption.ActivatedDate = null;
            _context.SaveChanges();
            return true;
        }

        private ExchangeOption Find(int exchangeOptionId)
        {
            var exchangeOption = GetExchangeOption(exchangeOptionId);
            if (exchangeOption == null)
                throw BusinessRulesCode.ExchangeOptionNotExists.NewBusinessException();
            return exchangeOption;
        }

        public ExchangeOption GetExchangeOption(int exchangeOptionId)
        {
            return _context.Query<ExchangeOption>().FirstOrDefault(e => e.Id == exchangeOptionId);
        }

        public int CountExchangeOption(FilterInfo filter)
        {
            // Uses the same Filter as QueryExchangeOption, so the total matches the pages.
            return Filter(filter).Count();
        }

        public IEnumerable<ExchangeOption> QueryExchangeOption(int pageIndex, int pageSize, ICollection<SortInfo> sorts, FilterInfo filter)
        {
            var query = Filter(filter);
            // Sorting before paging lets the pages follow the caller's order.
            query = query.SortBy(sorts);
            return query.Page(pageIndex, pageSize);
        }

        private IQueryable<ExchangeOption> Filter(FilterInfo filter)
        {
            var query = _context.Query<ExchangeOption>();
            if (filter == null)
                return query;
            // Any other Spec, including null, goes to the generic FilterBy and skips the date
            // tests.
            if (filter.Spec != SpecificationKeys.Available && filter.Spec != SpecificationKeys.Active)
                return query.FilterBy(filter);
            // Only the date part counts, so the test holds for the whole local day.
            var today = LocalNow(filter.Value).Date;
            // For an activated option, with today as day 15: valid from day 10 to 20 is Available
            // and Active; valid from day 18 to 20 is only Available; ending on day 14 is neither.
            query = query.Where(e => e.ActivatedDate != null && e.ValidToDate >= today);
            if (filter.Spec == SpecificationKeys.Active)
                query = query.Where(e => e.ValidSinceDate <= today);
            return query;
        }

        /// <summary>Now in the time zone serialized in timeZone (its base offset, as the point of sale takes it); the server's when none.</summary>
        private static DateTimeOffset LocalNow(string timeZone)
        {
            if (string.IsNullOrEmpty(timeZone))
                return DateTimeOffset.Now;
            // Daylight saving is not applied. Example: a base offset of minus 6 hours at 03:00 UTC
            // gives 21:00 of the previous day, so Filter's today is the previous date.
            return DateTimeOffset.UtcNow.ToOffset(TimeZoneInfo.FromSerializedString(timeZone).BaseUtcOffset);
        }
    }
}
