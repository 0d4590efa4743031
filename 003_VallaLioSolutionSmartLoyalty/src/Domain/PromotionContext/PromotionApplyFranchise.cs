/*
 * Links one promotion to one branch office; PromotionService.ApplyTo rebuilds these rows from
 * distinct BranchOfficeIds, and the branch-office QueryPromotion keeps only promotions linked
 * here.
 */
using System;
using VallaLio.Solution.SmartLoyalty.Domain.FranchiseContext;

namespace VallaLio.Solution.SmartLoyalty.Domain.PromotionContext
{
    /// <summary>A branch office where a promotion applies.</summary>
    public class PromotionApplyFranchise
    {
        public int Id { get; set; }
        public int PromotionId { get; set; }
        public virtual Promotion Promotion { get; set; }
        public Guid BranchOfficeId { get; set; }
        public virtual BranchOffice BranchOffice { get; set; }
    }
}
