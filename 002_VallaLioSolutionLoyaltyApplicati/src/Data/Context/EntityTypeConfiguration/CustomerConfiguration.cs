/*
 * Gives the Customer entity an explicit table name equal to its class name; the context adds this
 * mapping when it builds the model.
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

    public class CustomerConfiguration : EntityTypeConfiguration<Customer>
    {
        public CustomerConfiguration()
        {
            // In EF6, an explicit ToTable on a type in an inheritance hierarchy gives that type
            // its own table.
            this.ToTable(typeof(Customer).Name);
        }
    }
}
