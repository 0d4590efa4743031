/*
 * Declares the campaign service: campaigns are fetched, added and paged; promotional codes are
 * added, looked up, checked and reserved; a customer's benefits are read and chances exchanged.
 * Every member is synchronous.
 */
using System;
using System.Collections.Generic;
using VallaLio.Seed.NLayer.Data;

namespace VallaLio.Solution.SmartLoyalty.Service.CampaignContext
{
    /// <summary>Campaigns, their promotional codes, customer benefits and chances.</summary>
    public interface ICampaignApplicationService
    {
        CampaignDto GetCampaign(int id);

        ICollection<CampaignDto> QueryCampaign(int pageIndex, int pageSize, ICollection<SortInfo> sortInfo, FilterInfo filterInfo = null);

        CampaignDto AddCampaign(CampaignDto campaignInfo);

        CampaignPromotionalCodeDto AddCampaignPromotionalCode(CampaignPromotionalCodeDto campaignPromotionalCodeInfo);

        ChanceDto GetChanceByArticleId(int articleId);

        ChanceExchangeListDto GetChanceExchangeList();

        bool AddBenefit(int campaingId, Guid customerId, string uidCode, string uidSerie, int benefitsPoints, string benefitsDescription);

        CustomerBenefitsDto GetCustomerBenefits(Guid customerId);

        ChanceExchangeDto DoChancesExchange(Guid customerId, Guid branchOfficeId, int exchangeOptionId);

        /// <summary>
        /// The five ValidatePromotionalCode overloads all take the campaign id and differ in how
        /// the code is named: by text alone, text plus document, text plus customer, customer
        /// alone, or document alone; each answers only true or false.
        /// </summary>
        bool ValidatePromotionalCode(int campaingId, string code);

        bool ValidatePromotionalCode(int campaingId, string code, string uidCode, string uidSerie);

        bool ValidatePromotionalCode(int campaingId, string code, Guid customerId);

        bool ValidatePromotionalCode(int campaingId, Guid customerId);

        bool ValidatePromotionalCode(int campaingId, string uidCode, string uidSerie);

        CampaignPromotionalCodeDto GetCampaignPromotionalCode(int campaingId, string uidCode, string uidSerie);

        PromotionalCodeDto GetPromotionalCode(int campaingId, string code);

        PromotionalCodeDto GetPromotionalCode(string code);

        /// <summary>
        /// Unlike the other code lookups this one takes no campaign id, and it returns the code's
        /// DTO, which has ReservedDate, instead of a bool.
        /// </summary>
        PromotionalCodeDto ValidateReservePromotionalCode(string code, string uidCode, string uidSerie);
    }
}
