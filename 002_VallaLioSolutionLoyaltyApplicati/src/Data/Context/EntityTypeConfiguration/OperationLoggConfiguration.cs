/*
 * Entity Framework fluent mapping that makes the database store each OperationLogg's
 * OperationDetail in an xml-typed column.
 */
using System.Data.Entity.ModelConfiguration;
using VallaLio.Solution.LoyaltyApplication.Domain.LoggContext;

namespace VallaLio.Solution.LoyaltyApplication.Data.Context.EntityTypeConfiguration
{
    internal class OperationLoggConfiguration : EntityTypeConfiguration<OperationLogg>
    {
        public OperationLoggConfiguration()
        {
            // Without HasColumnType, Entity Framework chooses the column type by convention.
            Property(r => r.OperationDetail).HasColumnType("xml");
        }

    }
}
