/*
 * Entity Framework code-first mapping for OperationLogg that stores its OperationDetail property
 * in an xml-typed database column.
 */
using VallaLio.Solution.SmartLoyalty.Domain.LoggContext;
using System.Data.Entity.ModelConfiguration;

namespace VallaLio.Solution.SmartLoyalty.Data.Context.EntityTypeConfiguration
{
    class OperationLoggConfiguration : EntityTypeConfiguration<OperationLogg>
    {
        public OperationLoggConfiguration() : base()
        {
            // Only the store column type changes here; the property's own CLR type is left as
            // declared.
            this.Property(r => r.OperationDetail).HasColumnType("xml");
        }
    }
}
