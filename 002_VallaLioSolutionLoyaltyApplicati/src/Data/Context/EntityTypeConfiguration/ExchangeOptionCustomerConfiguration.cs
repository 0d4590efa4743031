/*
 * Maps ExchangeOptionCustomer to a table of the same name; registering this mapping adds the type
 * to the model even though the context has no DbSet for it.
 */
namespace VallaLio.Solution.LoyaltyApplication.Data.Context.EntityTypeConfiguration
{
    using System.Data.Entity.ModelConfiguration;
    using System.Linq.Expressions;
    using Domain.ExchangeContext;
    using Seed.Helper;

    public class ExchangeOptionCustomerConfiguration : EntityTypeConfiguration<ExchangeOptionCustomer>
    {
        public ExchangeOptionCustomerConfiguration()
        {
            this.ToTable(typeof(ExchangeOptionCustomer).Name);
        }
    }
}
