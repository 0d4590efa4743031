using System;
using System.Collections.Generic;
using System.Linq;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Solution.LoyaltyApplication.Code;
using VallaLio.Solution.LoyaltyApplication.Domain.CustomerContext;
using VallaLio.Solution.LoyaltyApplication.Domain.ProductContext;
using VallaLio.Solution.LoyaltyApplication.Domain.PromotionContext;
using VallaLio.Solution.LoyaltyApplication.Service.SaleContext;

namespace VallaLio.Solution.LoyaltyApplication.Domain.SaleContext
{
    /// <summary>Sales at the branch offices, which earn the customers points.</summary>
    public class SaleService
    {
        private readonly IDataContext _context;

        public SaleService(IDataContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Registers a sale (a null SaleDate means now). A line outside a promotion earns its
        /// product's points times its amount; each promotion taken earns the promotion's points
        /// once, in place of its lines. The points go to the points log of the customer the sale
        /// names; a sale that names a card or document of no registered customer holds them in a
        /// SalePendingAffiliate; a sale that names nobody earns nothing.
        /// </summary>
        public Sale AddSale(SaleAddDto saleInfo)
        {
            Customer customer;
            CustomerCard customerCard = GetSaleCustomerCard(saleInfo, out customer);

            var sale = new Sale
            {
                SaleDate = saleInfo.SaleDate ?? DateTimeOffset.UtcNow,
                Delivery = saleInfo.Delivery,
                PaymentTypeCode = saleInfo.PaymentTypeCode,
                BranchOfficeId = saleInfo.BranchOfficeId,
            };
            var salePromotions = saleInfo.SalePromotions.Select(r => new SalePromotion { Id = r.Id, PromotionId = r.PromotionId, Sale = sale }).ToList();
            sale.Detail = saleInfo.Detail.Select(r => new SaleDetail
            {
                Amount = r.Amount,
                PosArticleRef = r.PosArticleRef,
                ArticleId = r.ArticleId,
                SalePromotionId = r.SalePromotionId,
                SalePromotion = salePromotions.FirstOrDefault(p => p.Id == r.SalePromotionId),
                Sale = sale
            }).ToList();

            int points = GetPoints(sale.Detail, salePromotions);
            if (customer != null)
            {
                sale.Customer = customer;
                sale.CustomerCard = customerCard;
                sale.PointsLog = new CustomerPointsLog { Customer = customer, Points = points, LogDate = sale.SaleDate };
            }
            else if (!string.IsNullOrEmpty(saleInfo.CardNumber) || !string.IsNullOrEmpty(saleInfo.CustomerUidCode))
            {
                sale.SalePendingAffiliate = new SalePendingAffiliate { Sale = sale, Points = points };
            }
            _context.Add(sale);
            _context.SaveChanges();
            return sale;
        }

        /// <summary>
        /// Invalidates a sale of the branch office: a customer's points come back out through
        /// InvalidatedPointsLog, the points held for a pending affiliate are marked invalidated.
        /// </summary>
        public Sale InvalidateSale(int saleId, Guid branchOfficeId)
        {
            var sale = _context.Query<Sale>().FirstOrDefault(r => r.Id == saleId && r.BranchOfficeId == branchOfficeId);
            if (sale == null)
                throw BusinessRulesCode.SaleNotExists.NewBusinessException();
            if (sale.InvalidatedPointsLogId != null || (sale.SalePendingAffiliate != null && sale.SalePendingAffiliate.InvalidatedDate != null))
                throw BusinessRulesCode.SaleAlreadyInvalidated.NewBusinessException();

            if (sale.PointsLog != null)
                sale.InvalidatedPointsLog = new CustomerPointsLog { Customer = sale.PointsLog.Customer, Points = -sale.PointsLog.Points, LogDate = DateTimeOffset.UtcNow };
            if (sale.SalePendingAffiliate != null)
                sale.SalePendingAffiliate.InvalidatedDate = DateTimeOffset.UtcNow;
            _context.SaveChanges();
            return sale;
        }

        private int GetPoints(IEnumerable<SaleDetail> detail, IEnumerable<SalePromotion> salePromotions)
        {
            return detail.Where(r => r.SalePromotionId == null)
                       .Sum(r => r.Amount * _context.Query<Product>().Where(p => p.Id == r.ArticleId).Select(p => p.Points).FirstOrDefault())
                   + salePromotions.Sum(r => _context.Query<Promotion>().Where(p => p.Id == r.PromotionId).Select(p => p.Points).FirstOrDefault());
        }

        /// <summary>
        /// The customer the sale names (by card id or customer id, which must exist, else by card
        /// number or document) and the card it is made with (for a customer named without a card,
        /// the latest activated of theirs); null when it names no registered customer.
        /// </summary>
        private CustomerCard GetSaleCustomerCard(SaleAddDto saleInfo, out Customer customer)
        {
            CustomerCard customerCard = null;
            customer = null;
            if (saleInfo.CustomerCardId.HasValue)
            {
                customerCard = _context.Query<CustomerCard>().FirstOrDefault(r => r.Id == saleInfo.CustomerCardId.Value);
                if (customerCard == null)
                    throw BusinessRulesCode.CustomerNotExists.NewBusinessException();
                customer = customerCard.Customer;
                return customerCard;
            }
            if (saleInfo.CustomerId.HasValue)
            {
                customer = _context.Query<Customer>().FirstOrDefault(r => r.Id == saleInfo.CustomerId.Value);
                if (customer == null)
                    throw BusinessRulesCode.CustomerNotExists.NewBusinessException();
            }
            else if (!string.IsNullOrEmpty(saleInfo.CardNumber))
            {
                customerCard = _context.Query<CustomerCard>().FirstOrDefault(r => r.Card != null && r.Card.Number == saleInfo.CardNumber);
                customer = customerCard != null ? customerCard.Customer : null;
                return customerCard;
            }
            else if (!string.IsNullOrEmpty(saleInfo.CustomerUidCode))
            {
                customer = _context.Query<Customer>().FirstOrDefault(r => r.Person != null && r.Person.UidCode == saleInfo.CustomerUidCode && r.Person.UidSerie == saleInfo.CustomerUidSerie);
            }
            if (customer != null && customer.Cards != null)
                customerCard = customer.Cards.OrderByDescending(r => r.Card.ActivatedDate).FirstOrDefault();
            return customerCard;
        }
    }
}
