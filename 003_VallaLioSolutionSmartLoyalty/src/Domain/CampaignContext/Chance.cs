/*
 * Ties an article to a number of chances; CampaignService finds chance exchange options by joining
 * detail lines on ArticleId.
 */
using VallaLio.Solution.SmartLoyalty.Domain.ProductContext;

namespace VallaLio.Solution.SmartLoyalty.Domain.CampaignContext
{
    /// <summary>The chances (Amount) that an article gives.</summary>
    public class Chance
    {
        public int Id { get; set; }
        public int ArticleId { get; set; }
        public virtual Article Article { get; set; }
        public int Amount { get; set; }
    }
}
