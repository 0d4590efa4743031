/*
 * Creates and invalidates exchanges of customer points, recording each one as CustomerPointsLog
 * movements so that a balance is the sum of a customer's logs. AddExchange checks the customer,
 * resolves each requested option as currently available, and compares the balance with the
 * options' total points. It then saves the exchange with its options, details and a negative log.
 * InvalidateExchange adds an opposite log and leaves the original in place.
 */
using System;
using System.Linq;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Solution.LoyaltyApplication.Code;
using VallaLio.Solution.LoyaltyApplication.Domain.CustomerContext;
using VallaLio.Solution.LoyaltyApplication.Domain.ExchangeOptionContext;
using VallaLio.Solution.LoyaltyApplication.Service.ExchangeContext;

namespace VallaLio.Solution.LoyaltyApplication.Domain.ExchangeContext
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
        /// Each option costs its points once and must be available (activated and not expired);
        /// the customer's balance must cover the total, which is logged as a negative movement.
        /// </summary>
        public Exchange AddExchange(ExchangeDto exchangeInfo)
        {
            var customer = _context.Query<Customer>().FirstOrDefault(r => r.Id == exchangeInfo.CustomerId);
            if (customer == null)
                throw BusinessRulesCode.CustomerNotExists.NewBusinessException();

            // The server's local date. An option stays available through the whole of its
            // ValidToDate day.
            var today = DateTime.Today;
            var exchange = new Exchange
            {
                ExchangeDate = exchangeInfo.ExchangeDate ?? DateTimeOffset.UtcNow,
                BranchOfficeId = exchangeInfo.BranchOfficeId,
                Customer = customer,
                CustomerCardId = exchangeInfo.CustomerCardId,
            };
            // Each requested option is looked up on its own. An unknown, unactivated or expired
            // option becomes null and makes the whole exchange fail below. The
            // ExchangeExchangeOption keeps the Id sent by the caller, which the details use to
            // find it.
            var exchangeOptions = exchangeInfo.ExchangeExchangeOptions.Select(r => new ExchangeExchangeOption
            {
                Id = r.Id,
                ExchangeOption = _context.Query<ExchangeOption>().FirstOrDefault(o => o.Id == r.ExchangeOptionId && o.ActivatedDate != null && o.ValidToDate >= today),
                Exchange = exchange
            }).ToList();
            if (exchangeOptions.Any(r => r.ExchangeOption == null))
                throw BusinessRulesCode.ExchangeOptionNotAvailable.NewBusinessException();

            // Each entry counts once, so the same option taken twice costs twice: options of 50,
            // 50 and 20 points total 120.
            int points = exchangeOptions.Sum(r => r.ExchangeOption.Points);
            // The cast to int? lets Sum give null for a customer with no logs, and ?? turns that
            // into a balance of 0.
            int balance = _context.Query<CustomerPointsLog>().Where(r => r.CustomerId == customer.Id).Sum(r => (int?)r.Points) ?? 0;
            // An equal balance is enough: a balance of 120 covers 120 points and leaves 0.
            if (balance < points)
                throw BusinessRulesCode.InsufficientPoints.NewBusinessException();

            // Each detail finds its option by the caller's ExchangeExchangeOptionId among the
            // options built above.
            exchange.Detail = exchangeInfo.Detail.Select(r => new ExchangeDetail
            {
                Amount = r.Amount,
                ArticleId = r.ArticleId,
                ExchangeExchangeOptionId = r.ExchangeExchangeOptionId,
                ExchangeExchangeOption = exchangeOptions.FirstOrDefault(o => o.Id == r.ExchangeExchangeOptionId),
                Exchange = exchange
            }).ToList();
            // The log carries the exchange date, so a back-dated exchange also back-dates its
            // movement.
            exchange.PointsLog = new CustomerPointsLog { Customer = customer, Points = -points, LogDate = exchange.ExchangeDate };
            _context.Add(exchange);
            _context.SaveChanges();
            return exchange;
        }

        /// <summary>Invalidates an exchange of the branch office: the points spent come back through InvalidatedPointsLog.</summary>
        public Exchange InvalidateExchange(int exchangeId, Guid branchOfficeId)
        {
            // An exchange that belongs to another branch office is reported as not existing.
            var exchange = _context.Query<Exchange>().FirstOrDefault(r => r.Id == exchangeId && r.BranchOfficeId == branchOfficeId);
            if (exchange == null)
                throw BusinessRulesCode.ExchangeNotExists.NewBusinessException();
            if (exchange.InvalidatedPointsLogId != null)
                throw BusinessRulesCode.ExchangeAlreadyInvalidated.NewBusinessException();

            // Negating the original movement gives the points back: an exchange that logged -120
            // gets an invalidation log of +120 dated now.
            exchange.InvalidatedPointsLog = new CustomerPointsLog { Customer = exchange.Customer, Points = -exchange.PointsLog.Points, LogDate = DateTimeOffset.UtcNow };
            _context.SaveChanges();
            return exchange;
        }
    }
}
