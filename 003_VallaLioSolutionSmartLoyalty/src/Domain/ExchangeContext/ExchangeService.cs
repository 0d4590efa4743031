/*
 * Records exchanges of points and their reversal. AddExchange checks that the customer exists and
 * turns each requested option into one that is activated and valid today. It sums their points
 * against the balance and saves the exchange, its detail lines and a negative points log in one
 * SaveChanges. InvalidateExchange finds the exchange by id and branch office, checks the
 * customer's document, adds an opposite log and stamps the exchange's chances with that log's
 * date.
 */
using System;
using System.Linq;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Solution.SmartLoyalty.Code;
using VallaLio.Solution.SmartLoyalty.Domain.CampaignContext;
using VallaLio.Solution.SmartLoyalty.Domain.CustomerContext;
using VallaLio.Solution.SmartLoyalty.Domain.ExchangeOptionContext;
using VallaLio.Solution.SmartLoyalty.Service.ExchangeContext;

namespace VallaLio.Solution.SmartLoyalty.Domain.ExchangeContext
{
    /// <summary>Exchanges of customers' points for exchange options.</summary>
    public class ExchangeService
    {
        private readonly IDataContext _context;

        public ExchangeService(IDataContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Exchanges the customer's points for the options taken (a null ExchangeDate means now).
        /// Each option costs its points; it must be activated and in its validity dates, and the
        /// customer's balance must cover the total, which is logged as a negative movement.
        /// </summary>
        public Exchange AddExchange(ExchangeDto exchangeInfo)
        {
            var customer = _context.Query<Customer>().FirstOrDefault(r => r.Id == exchangeInfo.CustomerId);
            if (customer == null)
            {
                throw BusinessRulesCode.CustomerNotExists.NewBusinessException();
            }

            // DateTime.Today is the server's local date, so option validity is checked by local
            // calendar day while ExchangeDate defaults to UTC.
            var today = DateTime.Today;
            // Each requested Id is kept so that detail lines can find their option below; an
            // option that is missing, not activated or outside its dates gives a null
            // ExchangeOption.
            var exchangeOptions = exchangeInfo.ExchangeExchangeOptions.Select(r => new ExchangeExchangeOption
            {
                Id = r.Id,
                ExchangeOption = _context.Query<ExchangeOption>().FirstOrDefault(o => o.Id == r.ExchangeOptionId
                    && o.ActivatedDate != null && o.ValidSinceDate <= today && o.ValidToDate >= today)
            }).ToList();
            // A single unusable option rejects the whole exchange before any points are checked.
            if (exchangeOptions.Any(r => r.ExchangeOption == null))
            {
                throw BusinessRulesCode.ExchangeOptionNotActive.NewBusinessException();
            }

            // The same option requested twice is counted twice. Example: options costing 100 and
            // 250 total 350, so a balance of 300 fails the check below.
            int points = exchangeOptions.Sum(r => r.ExchangeOption.Points);
            if (customer.Points < points)
            {
                throw BusinessRulesCode.InsufficientPoints.NewBusinessException();
            }

            var exchangeDate = exchangeInfo.ExchangeDate ?? DateTimeOffset.UtcNow;
            // Detail lines find their option by the Id passed in, and an Id with no match leaves
            // ExchangeExchangeOption null. The log holds the negated total, which
            // InvalidateExchange later reverses.
            var exchange = new Exchange
            {
                ExchangeDate = exchangeDate,
                BranchOfficeId = exchangeInfo.BranchOfficeId,
                Customer = customer,
                CustomerCardId = exchangeInfo.CustomerCardId,
                ExchangeOptions = exchangeOptions,
                Detail = exchangeInfo.Detail.Select(r => new ExchangeDetail
                {
                    Amount = r.Amount,
                    ArticleId = r.ArticleId,
                    ExchangeExchangeOptionId = r.ExchangeExchangeOptionId,
                    ExchangeExchangeOption = exchangeOptions.FirstOrDefault(o => o.Id == r.ExchangeExchangeOptionId)
                }).ToList(),
                PointsLog = new CustomerPointsLog { Customer = customer, Points = -points, LogDate = exchangeDate }
            };
            _context.Add(exchange);
            // A single SaveChanges stores the exchange, its options, details and points log
            // together.
            _context.SaveChanges();
            return exchange;
        }

        /// <summary>
        /// Invalidates an exchange of the branch office made by the customer of the uid pair: the
        /// points spent come back through InvalidatedPointsLog, and the chances taken in it are invalidated.
        /// </summary>
        public Exchange InvalidateExchange(int exchangeId, string uidCode, string uidSerie, Guid branchOfficeId)
        {
            var exchange = _context.Query<Exchange>().FirstOrDefault(r => r.Id == exchangeId && r.BranchOfficeId == branchOfficeId);
            // A document that does not match raises the same error as a missing exchange.
            if (exchange == null || !(exchange.Customer.Person.UidCode == uidCode && exchange.Customer.Person.UidSerie == uidSerie))
            {
                throw BusinessRulesCode.ExchangeNotExists.NewBusinessException();
            }
            // A set InvalidatedPointsLogId marks the exchange as already reversed, so the points
            // are never returned twice.
            if (exchange.InvalidatedPointsLogId.HasValue)
            {
                throw BusinessRulesCode.ExchangeAlreadyInvalidated.NewBusinessException();
            }

            // Negating the original log gives back what was spent: a logged -350 becomes +350.
            exchange.InvalidatedPointsLog = new CustomerPointsLog { Customer = exchange.Customer, Points = -exchange.PointsLog.Points, LogDate = DateTimeOffset.UtcNow };
            foreach (var chance in _context.Query<CustomerChance>().Where(c => c.ExchangeId == exchange.Id).ToList())
            {
                // Every chance taken in the exchange gets the same timestamp as the reversing log.
                chance.InvalidatedDate = exchange.InvalidatedPointsLog.LogDate;
            }
            _context.SaveChanges();
            return exchange;
        }
    }
}
