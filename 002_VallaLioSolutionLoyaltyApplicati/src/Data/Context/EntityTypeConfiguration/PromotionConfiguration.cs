/*
 * Stores Promotion.Price in a SQL Server money column instead of the EF6 default decimal(18,2).
 */
namespace VallaLio.Solution.LoyaltyApplication.Data.Context.EntityTypeConfiguration
{
    using System.Data.Entity.ModelConfiguration;
    using VallaLio.Solution.LoyaltyApplication.Domain.PromotionContext;

    public class PromotionConfiguration : EntityTypeConfiguration<Promotion>
    {
        public PromotionConfiguration()
        {

            // Money keeps four decimal places, so 9.9999 stays 9.9999.
            this.Property(pg => pg.Price).HasColumnType("Money");
        }
    }
}
