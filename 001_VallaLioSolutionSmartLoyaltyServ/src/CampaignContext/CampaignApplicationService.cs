/*
 * Campaign and customer-benefit operations are exposed here to callers as DTOs. Each public method
 * creates a new CampaignService or CustomerService over the shared SmartLoyaltyCtx, hands the work
 * to it, and maps the returned domain objects through CampaignAdapter or ProductAdapter or by
 * hand. SmartLoyaltyCtx must be assigned before any call, because every service is built from it.
 * DoChancesExchange creates a second instance of this class on the same context to read the chance
 * amount of the exchanged article. Only QueryCampaign turns a DataException into a
 * DistributedServiceException; the other methods let exceptions pass through unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

using VallaLio.Seed.NLayer.Data;
using VallaLio.Seed.NLayer.ExceptionHandling;

using VallaLio.Solution.SmartLoyalty.Service;
using VallaLio.Solution.SmartLoyalty.Code;
using VallaLio.Solution.SmartLoyalty.Domain.CampaignContext;
using VallaLio.Solution.SmartLoyalty.Domain.ProductContext;
using VallaLio.Solution.SmartLoyalty.Domain.CustomerContext;
using VallaLio.Solution.SmartLoyalty.Service.CustomerContext;
using VallaLio.Solution.SmartLoyalty.Service.ExchangeContext;

using VallaLio.Solution.SmartLoyalty.Domain;

namespace VallaLio.Solution.SmartLoyalty.Service.CampaignContext
{
	internal class CampaignApplicationService : ICampaignApplicationService
	{
        /// <summary>
        /// Every service created in this class reads this context, and nothing here checks it. If
        /// it is unset, null is passed to each service constructor.
        /// </summary>
        public IDataContext SmartLoyaltyCtx { get; set; }

        public CampaignDto GetCampaign(int id)
        {
            CampaignService campaignService = new CampaignService(this.SmartLoyaltyCtx);
            return CampaignAdapter.AdaptToCampaignDto(campaignService.GetCampaign(id));
        }

        /// <summary>
        /// Paging, sorting and the optional filter are passed to the service unchanged. ToList runs
        /// inside the try, so a DataException raised while the deferred Select is being enumerated
        /// is still caught here.
        /// </summary>
        public ICollection<CampaignDto> QueryCampaign(int pageIndex, int pageSize, ICollection<SortInfo> sortInfo, FilterInfo filterInfo = null)
        {
            try
            {
                CampaignService campaignService = new CampaignService(this.SmartLoyaltyCtx);
                return campaignService.QueryCampaign(pageIndex, pageSize, sortInfo, filterInfo).Select(r =>
                {
                    return CampaignAdapter.AdaptToCampaignDto(r);
                }).ToList();
            }
            catch (DataException)
            {
                // The original DataException is not attached, so the caller gets only the
                // business-rule message and code for the failed database connection.
                throw new DistributedServiceException(VallaLio.Solution.SmartLoyalty.Code.BusinessRulesCode.FailedConnectDatabase.Message, VallaLio.Solution.SmartLoyalty.Code.BusinessRulesCode.FailedConnectDatabase.Code);
            }
        }

        /// <summary>
        /// The service takes the DTO itself. The value returned is the adapted domain object the
        /// service produced, not the input DTO.
        /// </summary>
        public CampaignDto AddCampaign(CampaignDto campaignInfo)
        {
            CampaignService campaignService = new CampaignService(this.SmartLoyaltyCtx);
            var campaignAdded = campaignService.AddCampaign(campaignInfo);
            return CampaignAdapter.AdaptToCampaignDto(campaignAdded);
        }

        public CampaignPromotionalCodeDto AddCampaignPromotionalCode(CampaignPromotionalCodeDto campaignPromotionalCodeInfo)
        {
            CampaignService campaignService = new CampaignService(this.SmartLoyaltyCtx);
            var campaignPromotionalCodeAdded = campaignService.AddCampaignPromotionalCode(campaignPromotionalCodeInfo);
            return CampaignAdapter.AdaptToCampaignPromotionalCodeDto(campaignPromotionalCodeAdded);
        }

        /// <summary>
        /// The chance is dereferenced with no check, so this method can only return if the service
        /// yields a chance for the article. The nested article is mapped through ProductAdapter.
        /// </summary>
        public ChanceDto GetChanceByArticleId(int articleId)
        {
            CampaignService campaignService = new CampaignService(this.SmartLoyaltyCtx);
            var chance = campaignService.GetChanceByArticleId(articleId);
            var chanceDto = new ChanceDto()
            {
                ArticleId = chance.ArticleId,
                Amount = chance.Amount,
                Article = ProductAdapter.AdaptToArticleDto(chance.Article)
            };
            return chanceDto;
        }

        public ChanceExchangeListDto GetChanceExchangeList()
        {
            CampaignService campaignService = new CampaignService(this.SmartLoyaltyCtx);
            var exchangeOptions = campaignService.GetChanceExchangeList();
            var exchangeList = new ChanceExchangeListDto();

            // Only Id, Name, Description and Points are copied. Any other ChanceExchangeDto
            // members keep their defaults.
            exchangeList.Exchanges = exchangeOptions.Select(e => new ChanceExchangeDto()
            {
                Id = e.Id,
                Name = e.Name,
                Description = e.Description,
                Points = e.Points
            }).ToList();

            return exchangeList;
        }

        #region CustomerBenefits

        public bool AddBenefit(int campaingId, Guid customerId, string uidCode, string uidSerie, int benefitsPoints, string benefitsDescription)
        {
            CampaignService campaignService = new CampaignService(this.SmartLoyaltyCtx);
            // The document code is trimmed before it reaches the service, but the series is passed as
            // given; a null code throws before any lookup.
            return campaignService.AddBenefit(campaingId, customerId, uidCode.Trim(), uidSerie, benefitsPoints, benefitsDescription);
        }

        /// <summary>
        /// The list merges promotions with chances that have not been exchanged, but ChancesWon
        /// counts every chance that is not invalidated, including exchanged ones. Take chance A
        /// (amount 2, exchanged, valid), B (amount 3, not exchanged, invalidated) and C (amount 1,
        /// not exchanged, valid). The list shows B and C, and ChancesWon is 2 + 1 = 3.
        /// </summary>
        public CustomerBenefitsDto GetCustomerBenefits(Guid customerId)
        {
            CustomerService customerService = new CustomerService(this.SmartLoyaltyCtx);
            var customer = customerService.GetCustomer(customerId);
            
            CustomerBenefitsDto customerBenefits = new CustomerBenefitsDto();
            var customerPromotions = customer.CustomerPromotions.Select(r => CampaignAdapter.AdaptToCustomerGiftDto(r)).ToList();
            var customerChances = customer.CustomerChances.Where(c => c.ExchangeId == null).Select(r => CampaignAdapter.AdaptToCustomerGiftDto(r)).ToList();
            
            // Union drops entries the DTO type treats as equal. The merged list is then ordered
            // newest activation first.
            customerBenefits.CustomerPromotions = customerPromotions.Union(customerChances).OrderByDescending(c => c.ActivatedDate).ToList();
            customerBenefits.ChancesWon = customer.CustomerChances.Where(c => c.InvalidatedDate == null).Sum(c => c.Chance.Amount);
            // The secondary gift is reported as a flag plus a won date. The date is null when the
            // customer has no secondary gift.
            customerBenefits.SecondaryGift = customer.SecondaryGift != null;
            // The cast to a nullable DateTimeOffset gives both branches of the conditional the
            // same type.
            customerBenefits.SecondaryGiftWonDate = customer.SecondaryGift == null ? (DateTimeOffset?)null : customer.SecondaryGift.GiftWonDate;

            return customerBenefits;
        }

        public ChanceExchangeDto DoChancesExchange(Guid customerId, Guid branchOfficeId, int exchangeOptionId)
        {
            CampaignService campaignService = new CampaignService(this.SmartLoyaltyCtx);
            var exchange = campaignService.DoChancesExchange(customerId, branchOfficeId, exchangeOptionId);

            // The logged points are negated for the result, so a log entry of -50 is reported as
            // 50 and a log entry of 50 as -50.
            var points = exchange.PointsLog.Points * -1;

	        // This second instance shares the same context, so the chance lookup reads the same
	        // data as the exchange just made.
	        var campaignApplicationService = new CampaignApplicationService(){ SmartLoyaltyCtx = this.SmartLoyaltyCtx };
            // The first detail line alone decides which article's chance amount is reported. If
            // the exchange has no detail, null is returned even though the service call has
            // already run.
            var detail = exchange.Detail.FirstOrDefault();
            if (detail == null)
            {
                return null;
            }
	        var chances = campaignApplicationService.GetChanceByArticleId(detail.ArticleId).Amount;

            // Detail and ExchangeExchangeOptions are always returned as empty lists, whatever the
            // exchange holds.
            var exchangeDto = new ChanceExchangeDto()
                                    {
                                        Id = exchange.Id,
                                        CustomerId = exchange.CustomerId,
                                        BranchOfficeId = exchange.BranchOfficeId,
                                        CustomerCardId = exchange.CustomerCardId,
                                        Detail = new List<ExchangeDetailDto>(),
                                        ExchangeExchangeOptions = new List<ExchangeExchangeOptionDto>(),
                                        Points = points,
                                        Chances = chances
                                    };
            
            return exchangeDto;
        }

        #endregion CustomerBenefits

        #region CampaignPromotionalCode

        /// <summary>
        /// The overloads differ in what the code is checked against: the campaign alone, a document
        /// code and series, or a customer. Each one that takes a promotional code trims it first.
        /// </summary>
        public bool ValidatePromotionalCode(int campaingId, string code)
        {
            CampaignService campaignService = new CampaignService(this.SmartLoyaltyCtx);
            return campaignService.ValidatePromotionalCode(campaingId, code.Trim());
        }

        public bool ValidatePromotionalCode(int campaingId, string code, string uidCode, string uidSerie)
        {
            CampaignService campaignService = new CampaignService(this.SmartLoyaltyCtx);
            return campaignService.ValidatePromotionalCode(campaingId, code.Trim(), uidCode, uidSerie);
        }

        public bool ValidatePromotionalCode(int campaingId, string code, Guid customerId)
        {
            CampaignService campaignService = new CampaignService(this.SmartLoyaltyCtx);
            return campaignService.ValidatePromotionalCode(campaingId, code.Trim(), customerId);
        }

        /// <summary>
        /// The check here is by customer only. No promotional code is passed at all.
        /// </summary>
        public bool ValidatePromotionalCode(int campaingId, Guid customerId)
        {
            CampaignService campaignService = new CampaignService(this.SmartLoyaltyCtx);
            return campaignService.ValidatePromotionalCode(campaingId, customerId);
        }

        public bool ValidatePromotionalCode(int campaingId, string uidCode, string uidSerie)
        {
            CampaignService campaignService = new CampaignService(this.SmartLoyaltyCtx);
            // Unlike the other overloads, this one takes no promotional code and trims nothing.
            return campaignService.ValidatePromotionalCode(campaingId, uidCode, uidSerie);
        }

        /// <summary>
        /// The document code and series reach the service untrimmed. Surrounding spaces therefore
        /// take part in the match here, unlike the trimmed document code in AddBenefit.
        /// </summary>
        public CampaignPromotionalCodeDto GetCampaignPromotionalCode(int campaingId, string uidCode, string uidSerie)
        {
            CampaignService campaignService = new CampaignService(this.SmartLoyaltyCtx);
            var campaignPromotionalCode = campaignService.GetCampaignPromotionalCode(campaingId, uidCode, uidSerie);
            return CampaignAdapter.AdaptToCampaignPromotionalCodeDto(campaignPromotionalCode);
        }

        /// <summary>
        /// The code is trimmed and looked up within the given campaign. The domain result is passed
        /// straight to the adapter.
        /// </summary>
        public PromotionalCodeDto GetPromotionalCode(int campaingId, string code)
        {
            CampaignService campaignService = new CampaignService(this.SmartLoyaltyCtx);
            var promotionalCode = campaignService.GetPromotionalCode(campaingId, code.Trim());
            return CampaignAdapter.AdaptToPromotionalCodeDto(promotionalCode);
        }

        /// <summary>
        /// No campaign id is passed, so the service receives only the trimmed code to match on.
        /// </summary>
        public PromotionalCodeDto GetPromotionalCode(string code)
        {
            CampaignService campaignService = new CampaignService(this.SmartLoyaltyCtx);
            var promotionalCode = campaignService.GetPromotionalCode(code.Trim());
            return CampaignAdapter.AdaptToPromotionalCodeDto(promotionalCode);
        }

        /// <summary>
        /// Checks the code and reserves it for the given document in one service call; the trimmed code
        /// is what gets matched.
        /// </summary>
        public PromotionalCodeDto ValidateReservePromotionalCode(string code, string uidCode, string uidSerie)
        {

            CampaignService campaignService = new CampaignService(this.SmartLoyaltyCtx);
            // Only the promotional code is trimmed. The document code and series are forwarded as
            // given, unlike AddBenefit, which trims the document code.
            var promotionalCode = campaignService.ValidateReservePromotionalCode(code.Trim(), uidCode, uidSerie);
            return CampaignAdapter.AdaptToPromotionalCodeDto(promotionalCode);
        }

        #endregion 
        
    }
}
