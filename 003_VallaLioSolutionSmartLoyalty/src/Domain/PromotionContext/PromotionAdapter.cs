using VallaLio.Seed.Adapter;
using VallaLio.Solution.SmartLoyalty.Service.PromotionContext;

namespace VallaLio.Solution.SmartLoyalty.Domain.PromotionContext
{
    public static class PromotionAdapter
    {
        /// <summary>The promotion with its groups, details and where it applies, member by member.</summary>
        public static PromotionDto AdaptToPromotionDto(Promotion promotion)
        {
            if (promotion == null) return null;
            return TypeAdapterFactory.CreateTypeAdapter().Adapt<PromotionDto>(promotion);
        }
    }
}
