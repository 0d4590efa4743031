/*
 * Maps the CustomerCard entity to a table named after its class; LoyaltyApplicationContext
 * registers this mapping in OnModelCreating.
 */
namespace VallaLio.Solution.LoyaltyApplication.Data.Context.EntityTypeConfiguration
{
    using System.Data.Entity.ModelConfiguration;
    using System.Linq.Expressions;
    using Seed.Helper;
    using Domain.CustomerContext;
    using System.ComponentModel.DataAnnotations.Schema;
    using Domain.SaleContext;
    using Solution.LoyaltyApplication.Domain;

    public class CustomerCardConfiguration : EntityTypeConfiguration<CustomerCard>
    {
        public CustomerCardConfiguration()
        {
            // The name comes from typeof, so renaming the class also renames the table.
            this.ToTable(typeof(CustomerCard).Name);
        }
    }
}
