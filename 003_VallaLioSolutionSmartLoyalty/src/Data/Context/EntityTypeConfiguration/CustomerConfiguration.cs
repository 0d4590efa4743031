/*
 * Maps Customer as the optional dependent of Person: every Customer must have a Person, while a
 * Person has zero or one Customer.
 */
using System.Data.Entity.ModelConfiguration;
using VallaLio.Solution.SmartLoyalty.Domain.CustomerContext;
using VallaLio.Solution.SmartLoyalty.Domain.PersonContext;

namespace VallaLio.Solution.SmartLoyalty.Data.Context.EntityTypeConfiguration
{
    class CustomerConfiguration : EntityTypeConfiguration<Customer>
    {
        public CustomerConfiguration()
        {
            this.HasRequired(p => p.Person).WithOptional(b => b.Customer);
        }
    }
}
