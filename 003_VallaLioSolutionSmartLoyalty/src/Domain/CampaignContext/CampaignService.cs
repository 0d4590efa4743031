using System;
using System.Collections.Generic;
using System.Linq;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Solution.SmartLoyalty.Code;
using VallaLio.Solution.SmartLoyalty.Domain.CustomerContext;
using VallaLio.Solution.SmartLoyalty.Domain.ExchangeContext;
using VallaLio.Solution.SmartLoyalty.Domain.ExchangeOptionContext;
using VallaLio.Solution.SmartLoyalty.Service.CampaignContext;
using VallaLio.Solution.SmartLoyalty.Service.ExchangeContext;

namespace VallaLio.Solution.SmartLoyalty.Domain.CampaignContext
{
    /// <summary>
    /// Campaigns and their promotional codes, campaign benefits and chances. A code is free while no
    /// document holds it (UidCode) and no customer got its benefit (CustomerId); a document reserves
    /// it, and the benefit given to a customer uses it.
    /// </summary>
    public class CampaignService
    {
        private readonly IDataContext _context;

        public CampaignService(IDataContext context)
        {
            _context = context;
        }

        #region Campaign

        public Campaign GetCampaign(int id)
        {
            return _context.Query<Campaign>().FirstOrDefault(c => c.Id == id);
        }

        public IEnumerable<Campaign> QueryCampaign(int pageIndex, int pageSize, ICollection<SortInfo> sortInfo, FilterInfo filterInfo)
        {
            var query = _context.Query<Campaign>().FilterBy(filterInfo);
            return query.SortBy(sortInfo).Page(pageIndex, pageSize);
        }

        public Campaign AddCampaign(CampaignDto campaignInfo)
        {
            var campaign = new Campaign { Name = campaignInfo.Name, Description = campaignInfo.Description };
            _context.Add(campaign);
            _context.SaveChanges();
            return campaign;
        }

        #endregion

        #region Promotional codes

        public CampaignPromotionalCode AddCampaignPromotionalCode(CampaignPromotionalCodeDto campaignPromotionalCodeInfo)
        {
            var campaign = GetCampaign(campaignPromotionalCodeInfo.CampaignId);
            if (campaign == null)
            {
                throw BusinessRulesCode.CampaignNotExists.NewBusinessException();
            }
            var promotionalCode = new CampaignPromotionalCode
            {
                Campaign = campaign,
                Code = campaignPromotionalCodeInfo.Code,
                UidCode = campaignPromotionalCodeInfo.UidCode,
                UidSerie = campaignPromotionalCodeInfo.UidSerie,
                CustomerId = campaignPromotionalCodeInfo.CustomerId
            };
            _context.Add(promotionalCode);
            _context.SaveChanges();
            return promotionalCode;
        }

        private IQueryable<CampaignPromotionalCode> CampaignCodes(int campaignId)
        {
            return _context.Query<CampaignPromotionalCode>().Where(p => p.CampaignId == campaignId);
        }

        /// <summary>The code exists in the campaign and is free.</summary>
        public bool ValidatePromotionalCode(int campaignId, string code)
        {
            return CampaignCodes(campaignId).Any(p => p.Code == code && p.UidCode == null && p.CustomerId == null);
        }

        /// <summary>The code exists in the campaign, is unused and free or reserved for this document.</summary>
        public bool ValidatePromotionalCode(int campaignId, string code, string uidCode, string uidSerie)
        {
            return CampaignCodes(campaignId).Any(p => p.Code == code && p.CustomerId == null
                && (p.UidCode == null || (p.UidCode == uidCode && p.UidSerie == uidSerie)));
        }

        /// <summary>The code exists in the campaign and is the customer's, or free or reserved for the customer's document.</summary>
        public bool ValidatePromotionalCode(int campaignId, string code, Guid customerId)
        {
            var customer = _context.Query<Customer>().FirstOrDefault(c => c.Id == customerId);
            if (customer == null || customer.Person == null)
            {
                return false;
            }
            string uidCode = customer.Person.UidCode;
            string uidSerie = customer.Person.UidSerie;
            return CampaignCodes(campaignId).Any(p => p.Code == code && (p.CustomerId == customerId
                || (p.CustomerId == null && (p.UidCode == null || (p.UidCode == uidCode && p.UidSerie == uidSerie)))));
        }

        /// <summary>The customer got the benefit of a code of the campaign.</summary>
        public bool ValidatePromotionalCode(int campaignId, Guid customerId)
        {
            return CampaignCodes(campaignId).Any(p => p.CustomerId == customerId);
        }

        /// <summary>The document holds a code of the campaign.</summary>
        public bool ValidatePromotionalCode(int campaignId, string uidCode, string uidSerie)
        {
            return CampaignCodes(campaignId).Any(p => p.UidCode == uidCode && p.UidSerie == uidSerie);
        }

        public CampaignPromotionalCode GetCampaignPromotionalCode(int campaignId, string uidCode, string uidSerie)
        {
            return CampaignCodes(campaignId).FirstOrDefault(p => p.UidCode == uidCode && p.UidSerie == uidSerie);
        }

        public CampaignPromotionalCode GetPromotionalCode(int campaignId, string code)
        {
            return CampaignCodes(campaignId).FirstOrDefault(p => p.Code == code);
        }

        public CampaignPromotionalCode GetPromotionalCode(string code)
        {
            return _context.Query<CampaignPromotionalCode>().FirstOrDefault(p => p.Code == code);
        }

        /// <summary>Reserves the code for the document when it is valid for it; null when it is not.</summary>
        public CampaignPromotionalCode ValidateReservePromotionalCode(string code, string uidCode, string uidSerie)
        {
            var promotionalCode = GetPromotionalCode(code);
            if (promotionalCode == null || !ValidatePromotionalCode(promotionalCode.CampaignId, code, uidCode, uidSerie))
            {
                return null;
            }
            promotionalCode.UidCode = uidCode;
            promotionalCode.UidSerie = uidSerie;
            promotionalCode.ReservedDate = DateTimeOffset.Now;
            _context.SaveChanges();
            return promotionalCode;
        }

        #endregion

        #region Benefits

        /// <summary>
        /// Gives the customer the campaign benefit of the code the document holds: the points, logged with
        /// the description. False when the document holds no code of the campaign, its benefit was already
        /// given, or the customer does not exist.
        /// </summary>
        public bool AddBenefit(int campaignId, Guid customerId, string uidCode, string uidSerie, int benefitsPoints, string benefitsDescription)
        {
            var promotionalCode = GetCampaignPromotionalCode(campaignId, uidCode, uidSerie);
            var customerService = new CustomerService(_context);
            if (promotionalCode == null || promotionalCode.CustomerId != null || customerService.GetCustomer(customerId) == null)
            {
                return false;
            }
            promotionalCode.CustomerId = customerId;
            return customerService.AddGiftPointsToCustomer(customerId, CodeConst.PointsEventType.CampaignBenefit.Code, benefitsPoints, null, benefitsDescription) != null;
        }

        #endregion

        #region Chances

        public Chance GetChanceByArticleId(int articleId)
        {
            return _context.Query<Chance>().FirstOrDefault(c => c.ArticleId == articleId);
        }

        public Chance GetChanceById(int? chanceId)
        {
            return _context.Query<Chance>().FirstOrDefault(c => c.Id == chanceId);
        }

        /// <summary>The exchange options that give chances: one of their articles has a chance.</summary>
        public IEnumerable<ExchangeOption> GetChanceExchangeList()
        {
            var chanceArticleIds = _context.Query<Chance>().Select(c => c.ArticleId);
            var groupIds = _context.Query<ExchangeOptionDetail>().Where(d => chanceArticleIds.Contains(d.ArticleId)).Select(d => d.ExchangeOptionGroupId);
            var optionIds = _context.Query<ExchangeOptionGroup>().Where(g => groupIds.Contains(g.Id)).Select(g => g.ExchangeOptionId);
            return _context.Query<ExchangeOption>().Where(o => optionIds.Contains(o.Id)).OrderBy(o => o.Id).ToList();
        }

        /// <summary>
        /// Exchanges the customer's points for the chance article of the option at the branch office (the
        /// exchange service spends the points) and gives the customer that chance, tied to the exchange.
        /// </summary>
        public Exchange DoChancesExchange(Guid customerId, Guid branchOfficeId, int exchangeOptionId)
        {
            var customer = _context.Query<Customer>().FirstOrDefault(c => c.Id == customerId);
            if (customer == null)
            {
                throw BusinessRulesCode.CustomerNotExists.NewBusinessException();
            }
            var chanceLine = (from d in _context.Query<ExchangeOptionDetail>()
                              join g in _context.Query<ExchangeOptionGroup>() on d.ExchangeOptionGroupId equals g.Id
                              join c in _context.Query<Chance>() on d.ArticleId equals c.ArticleId
                              where g.ExchangeOptionId == exchangeOptionId
                              select new { d.ArticleId, g.Amount, ChanceId = c.Id }).FirstOrDefault();
            if (chanceLine == null)
            {
                throw BusinessRulesCode.ChanceNotExists.NewBusinessException();
            }

            var optionLineId = Guid.NewGuid();
            var exchange = new ExchangeService(_context).AddExchange(new ExchangeDto
            {
                CustomerId = customerId,
                BranchOfficeId = branchOfficeId,
                CustomerCardId = customer.ActiveCard == null ? (Guid?)null : customer.ActiveCard.Id,
                ExchangeExchangeOptions = new List<ExchangeExchangeOptionDto> { new ExchangeExchangeOptionDto { Id = optionLineId, ExchangeOptionId = exchangeOptionId } },
                Detail = new List<ExchangeDetailDto> { new ExchangeDetailDto { ArticleId = chanceLine.ArticleId, Amount = chanceLine.Amount, ExchangeExchangeOptionId = optionLineId } }
            });

            _context.Add(new CustomerChance { CustomerId = customerId, ChanceId = chanceLine.ChanceId, ExchangeId = exchange.Id, ActivatedDate = DateTimeOffset.Now });
            _context.SaveChanges();
            return exchange;
        }

        #endregion
    }
}
