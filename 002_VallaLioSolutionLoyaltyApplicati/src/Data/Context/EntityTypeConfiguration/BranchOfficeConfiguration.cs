/*
 * Maps BranchOffice in Entity Framework to a required one-to-one link with Points, with
 * BranchOffice as the dependent end whose key references Points.
 */
using System.Data.Entity.ModelConfiguration;
using VallaLio.Solution.LoyaltyApplication.Domain.FranchiseContext;

namespace VallaLio.Solution.LoyaltyApplication.Data.Context.EntityTypeConfiguration
{
    public class BranchOfficeConfiguration
        :EntityTypeConfiguration<BranchOffice>
    {
        public BranchOfficeConfiguration()
        {
            this.HasRequired(p => p.Points)
                .WithRequiredDependent(b => b.BranchOffice);
        }
    }
}
