using System;
using System.Linq;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Solution.SmartLoyalty.Code;
using VallaLio.Solution.SmartLoyalty.Domain.CardContext;
using VallaLio.Solution.SmartLoyalty.Domain.CustomerContext;
using VallaLio.Solution.SmartLoyalty.Domain.ProductContext;
using VallaLio.Solution.SmartLoyalty.Domain.PromotionContext;
using VallaLio.Solution.SmartLoyalty.Service.SaleContext;

namespace VallaLio.Solution.SmartLoyalty.Domain.SaleContext
{
    /// <summary>Sales of the programme; the orphan-article part is in SaleService.Orphan.cs.</summary>
    public partial class SaleService
    {
        private readonly IDataContext _context;

        public SaleService(IDataContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Registers a sale (a null SaleDate means now). A line outside a promotion earns its
        /// product's points times its amount; each promotion taken earns the promotion's points
        /// once, in place of its lines. The points go to the points log of the customer whose card
        /// is given (CustomerCardId, CustomerId or the card number), or are held in a
        /// SalePendingAffiliate for a card pending affiliation. A sale with no card earns nothing.
        /// </summary>
        public Sale AddSale(SaleAddDto saleInfo)
        {
            CustomerCard customerCard = GetSaleCustomerCard(saleInfo);
            CardPendingAffiliate cardPending = null;
            if (customerCard == null && !string.IsNullOrEmpty(saleInfo.CardNumber))
            {
                cardPending = _context.Query<CardPendingAffiliate>().FirstOrDefault(r => r.Card != null && r.Card.Number == saleInfo.CardNumber);
                if (cardPending == null)
                {
                    throw BusinessRulesCode.CardNotExists.NewBusinessException();
                }
            }

            var salePromotions = saleInfo.SalePromotions.Select(r => new SalePromotion { Id = r.Id, PromotionId = r.PromotionId }).ToList();
            var sale = new Sale
            {
                SaleDate = saleInfo.SaleDate ?? DateTimeOffset.UtcNow,
                Delivery = saleInfo.Delivery,
                PaymentTypeCode = saleInfo.PaymentTypeCode,
                BranchOfficeId = saleInfo.BranchOfficeId,
                SalePromotions = salePromotions,
                Detail = saleInfo.Detail.Select(r => new SaleDetail
                {
                    Amount = r.Amount,
                    PosArticleRef = r.PosArticleRef,
                    ArticleId = r.ArticleId,
                    SalePromotionId = r.SalePromotionId,
                    SalePromotion = salePromotions.FirstOrDefault(p => p.Id == r.SalePromotionId)
                }).ToList()
            };

            int points = sale.Detail.Where(r => r.SalePromotionId == null)
                             .Sum(r => r.Amount * _context.Query<Product>().Where(p => p.Id == r.ArticleId).Select(p => p.Points).FirstOrDefault())
                         + salePromotions.Sum(r => _context.Query<Promotion>().Where(p => p.Id == r.PromotionId).Select(p => p.Points).FirstOrDefault());

            if (customerCard != null)
            {
                sale.CustomerCard = customerCard;
                sale.Customer = customerCard.Customer;
                sale.PointsLog = new CustomerPointsLog { Customer = customerCard.Customer, Points = points, LogDate = sale.SaleDate };
            }
            if (cardPending != null)
            {
                sale.SalePendingAffiliate = new SalePendingAffiliate { CardPendingAffiliate = cardPending, Points = points };
            }
            _context.Add(sale);
            _context.SaveChanges();
            return sale;
        }

        /// <summary>
        /// The gift won with the sale, or null. A sale on a card pending affiliation wins the
        /// message that asks to complete the sign-up (IsPendingCustomer).
        /// </summary>
        public SaleGiftDto GetSaleGift(int saleId)
        {
            var sale = _context.Query<Sale>().FirstOrDefault(r => r.Id == saleId);
            if (sale == null || sale.SalePendingAffiliate == null)
            {
                return null;
            }
            return new SaleGiftDto { Result = CodeConst.GiftResultTypeTable.IsPendingCustomer.Code };
        }

        /// <summary>
        /// Invalidates a sale of the branch office made by the customer (or pending card) of the
        /// uid pair: a customer's points come back out through InvalidatedPointsLog, a pending
        /// card's held points are marked invalidated.
        /// </summary>
        public Sale InvalidateSale(int saleId, string uidCode, string uidSerie, Guid branchOfficeId)
        {
            var sale = _context.Query<Sale>().FirstOrDefault(r => r.Id == saleId && r.BranchOfficeId == branchOfficeId);
            if (sale == null
                || (sale.Customer != null && !(sale.Customer.Person.UidCode == uidCode && sale.Customer.Person.UidSerie == uidSerie))
                || (sale.SalePendingAffiliate != null && !(sale.SalePendingAffiliate.CardPendingAffiliate.CustomerUidCode == uidCode && sale.SalePendingAffiliate.CardPendingAffiliate.CustomerUidSerie == uidSerie)))
            {
                throw BusinessRulesCode.SaleNotExists.NewBusinessException();
            }
            if (sale.InvalidatedPointsLogId.HasValue || (sale.SalePendingAffiliate != null && sale.SalePendingAffiliate.InvalidatedDate.HasValue))
            {
                throw BusinessRulesCode.SaleAlreadyInvalidated.NewBusinessException();
            }

            if (sale.PointsLog != null)
            {
                sale.InvalidatedPointsLog = new CustomerPointsLog { Customer = sale.PointsLog.Customer, Points = -sale.PointsLog.Points, LogDate = DateTimeOffset.UtcNow };
            }
            if (sale.SalePendingAffiliate != null)
            {
                sale.SalePendingAffiliate.InvalidatedDate = DateTimeOffset.UtcNow;
            }
            _context.SaveChanges();
            return sale;
        }

        /// <summary>The number of sales that took the promotion.</summary>
        public int GetCountSalePromotion(int promotionId)
        {
            return _context.Query<SalePromotion>().Count(r => r.PromotionId == promotionId);
        }

        /// <summary>The customer card a sale names, or null when it names none of a customer.</summary>
        private CustomerCard GetSaleCustomerCard(SaleAddDto saleInfo)
        {
            if (saleInfo.CustomerCardId.HasValue)
            {
                var customerCard = _context.Query<CustomerCard>().FirstOrDefault(r => r.Id == saleInfo.CustomerCardId.Value);
                if (customerCard == null)
                {
                    throw BusinessRulesCode.CardNotExists.NewBusinessException();
                }
                return customerCard;
            }
            if (saleInfo.CustomerId.HasValue)
            {
                var customer = _context.Query<Customer>().FirstOrDefault(r => r.Id == saleInfo.CustomerId.Value);
                if (customer == null || customer.ActiveCard == null)
                {
                    throw BusinessRulesCode.CustomerNotExists.NewBusinessException();
                }
                return customer.ActiveCard;
            }
            if (string.IsNullOrEmpty(saleInfo.CardNumber))
            {
                return null;
            }
            return _context.Query<CustomerCard>().FirstOrDefault(r => r.Card != null && r.Card.Number == saleInfo.CardNumber);
        }
    }
}
