/*
 * Maps PromotionGroup.UnitPrice to a SQL Server money column, where EF6 would otherwise give a
 * decimal decimal(18,2).
 */
namespace VallaLio.Solution.LoyaltyApplication.Data.Context.EntityTypeConfiguration
{
    using System.Data.Entity.ModelConfiguration;
    using VallaLio.Solution.LoyaltyApplication.Domain.PromotionContext;

    public class PromotionGroupConfiguration : EntityTypeConfiguration<PromotionGroup>
    {
        public PromotionGroupConfiguration()
        {

            // For example, 1.2345 keeps its four decimals rather than being rounded to 1.23.
            this.Property(pg => pg.UnitPrice).HasColumnType("Money");
        }
    }
}
