/*
 * Creates, edits, reads, counts and pages exchange options. Add and modify share Apply, which
 * overwrites every stored field from the DTO, so a modify must send the full option. Count and
 * Query both go through the same Filter, so for the same filter the count matches the rows being
 * paged.
 */
using System.Collections.Generic;
using System.Linq;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Solution.LoyaltyApplication.Code;
using VallaLio.Solution.LoyaltyApplication.Domain.PromotionContext;
using VallaLio.Solution.LoyaltyApplication.Service.ExchangeOptionContext;

namespace VallaLio.Solution.LoyaltyApplication.Domain.ExchangeOptionContext
{
    /// <summary>What customers may take for their points.</summary>
    public class ExchangeOptionService
    {
        public static class SpecificationKeys
        {
            /// <summary>Activated and not yet expired on the local date of the time zone in Value (serialized TimeZoneInfo).</summary>
            public const string Available = "Available";
        }

        private readonly IDataContext _context;

        public ExchangeOptionService(IDataContext context)
        {
            _context = context;
        }

        public ExchangeOption AddExchangeOption(ExchangeOptionDto exchangeOptionInfo)
        {
            var exchangeOption = new ExchangeOption();
            Apply(exchangeOption, exchangeOptionInfo);
            _context.Add(exchangeOption);
            _context.SaveChanges();
            return exchangeOption;
        }

        public ExchangeOption ModifyExchangeOption(ExchangeOptionDto exchangeOptionInfo)
        {
            // An unknown id throws ExchangeOptionNotExists instead of creating a new option.
            var exchangeOption = GetExchangeOption(exchangeOptionInfo.Id);
            if (exchangeOption == null)
                throw BusinessRulesCode.ExchangeOptionNotExists.NewBusinessException();

            Apply(exchangeOption, exchangeOptionInfo);
            _context.SaveChanges();
            return exchangeOption;
        }

        /// <summary>
        /// Copies all eight fields. A null ActivatedDate in the DTO therefore leaves the option
        /// unactivated, which both Filter and ExchangeService treat as not available.
        /// </summary>
        private static void Apply(ExchangeOption exchangeOption, ExchangeOptionDto exchangeOptionInfo)
        {
            exchangeOption.Name = exchangeOptionInfo.Name;
            exchangeOption.Description = exchangeOptionInfo.Description;
            exchangeOption.Points = exchangeOptionInfo.Points;
            exchangeOption.Price = exchangeOptionInfo.Price;
            exchangeOption.Quantity = exchangeOptionInfo.Quantity;
            exchangeOption.ActivatedDate = exchangeOptionInfo.ActivatedDate;
            exchangeOption.ValidSinceDate = exchangeOptionInfo.ValidSinceDate;
            exchangeOption.ValidToDate = exchangeOptionInfo.ValidToDate;
        }

        public ExchangeOption GetExchangeOption(int exchangeOptionId)
        {
            return _context.Query<ExchangeOption>().FirstOrDefault(e => e.Id == exchangeOptionId);
        }

        public int CountExchangeOption(FilterInfo filterInfo)
        {
            return Filter(filterInfo).Count();
        }

        public IEnumerable<ExchangeOption> QueryExchangeOption(int pageIndex, int pageSize, ICollection<SortInfo> sortInfo, FilterInfo filterInfo)
        {
            var query = Filter(filterInfo);
            query = query.SortBy(sortInfo);
            return query.Page(pageIndex, pageSize).ToList();
        }

        /// <summary>
        /// Only the Available spec is handled here; a null filter or any other spec goes to
        /// FilterBy. Available compares ValidToDate with the date in the time zone given by Value,
        /// and ValidSinceDate plays no part in it.
        /// </summary>
        private IQueryable<ExchangeOption> Filter(FilterInfo filterInfo)
        {
            var query = _context.Query<ExchangeOption>();
            if (filterInfo == null || filterInfo.Spec != SpecificationKeys.Available)
                return query.FilterBy(filterInfo);
            // The date comes from what PromotionService.LocalNow returns for the Value's time
            // zone, not from the server's date. ExchangeService.AddExchange uses DateTime.Today
            // instead.
            var today = PromotionService.LocalNow(filterInfo.Value).Date;
            return query.Where(e => e.ActivatedDate != null && e.ValidToDate >= today);
        }
    }
}
