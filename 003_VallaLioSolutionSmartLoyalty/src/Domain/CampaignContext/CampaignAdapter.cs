/*
 * Copies campaign, promotional code, customer promotion and customer chance entities into service
 * DTOs field by field. Each method returns null for a null entity, so the result of an optional
 * lookup can be mapped directly. The two CustomerGiftDto overloads fill one DTO for both gift
 * kinds, and the kind shows in which id field is set.
 */
using VallaLio.Solution.SmartLoyalty.Domain.CustomerContext;
using VallaLio.Solution.SmartLoyalty.Service.CampaignContext;

namespace VallaLio.Solution.SmartLoyalty.Domain.CampaignContext
{
    /// <summary>Maps the campaign entities to their service DTOs; null maps to null.</summary>
    public static class CampaignAdapter
    {
        public static CampaignDto AdaptToCampaignDto(Campaign entity)
        {
            if (entity == null)
            {
                return null;
            }
            return new CampaignDto { Id = entity.Id, Name = entity.Name, Description = entity.Description };
        }

        /// <summary>
        /// This DTO carries CustomerId but not ReservedDate, while AdaptToPromotionalCodeDto below
        /// does the reverse. Pick the mapping by which of the two fields the caller needs.
        /// </summary>
        public static CampaignPromotionalCodeDto AdaptToCampaignPromotionalCodeDto(CampaignPromotionalCode entity)
        {
            if (entity == null)
            {
                return null;
            }
            return new CampaignPromotionalCodeDto
            {
                Id = entity.Id,
                CampaignId = entity.CampaignId,
                Code = entity.Code,
                UidCode = entity.UidCode,
                UidSerie = entity.UidSerie,
                CustomerId = entity.CustomerId
            };
        }

        public static PromotionalCodeDto AdaptToPromotionalCodeDto(CampaignPromotionalCode entity)
        {
            if (entity == null)
            {
                return null;
            }
            return new PromotionalCodeDto
            {
                Id = entity.Id,
                CampaignId = entity.CampaignId,
                Code = entity.Code,
                UidCode = entity.UidCode,
                UidSerie = entity.UidSerie,
                ReservedDate = entity.ReservedDate
            };
        }

        public static CustomerGiftDto AdaptToCustomerGiftDto(CustomerPromotion entity)
        {
            if (entity == null)
            {
                return null;
            }
            // The promotion's own Id fills both Id and CustomerPromotionId, and ChanceId is left
            // unset.
            return new CustomerGiftDto { Id = entity.Id, CustomerPromotionId = entity.Id, ActivatedDate = entity.ActivatedDate };
        }

        public static CustomerGiftDto AdaptToCustomerGiftDto(CustomerChance entity)
        {
            if (entity == null)
            {
                return null;
            }
            // ChanceId is filled from the chance row, and CustomerPromotionId is left unset.
            return new CustomerGiftDto { Id = entity.Id, ChanceId = entity.ChanceId, ActivatedDate = entity.ActivatedDate };
        }
    }
}
