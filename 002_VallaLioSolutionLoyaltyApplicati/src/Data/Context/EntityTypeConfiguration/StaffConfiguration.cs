/*
 * Pins the Staff table name to the class name; the context registers this alongside the Customer
 * and CustomerCard mappings, which do the same.
 */
namespace VallaLio.Solution.LoyaltyApplication.Data.Context.EntityTypeConfiguration
{
    using System.Data.Entity.ModelConfiguration;
    using System.Linq.Expressions;
    using Solution.LoyaltyApplication.Domain.StaffContext;
    using Seed.Helper;

    public class StaffConfiguration : EntityTypeConfiguration<Staff>
    {
        public StaffConfiguration()
        {
            this.ToTable(typeof(Staff).Name);
        }
    }
}
