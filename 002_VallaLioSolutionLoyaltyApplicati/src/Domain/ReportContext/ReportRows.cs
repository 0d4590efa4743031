using System;

namespace VallaLio.Solution.LoyaltyApplication.Domain.ReportContext
{
    /// <summary>The customers registered at a branch office of a franchise group.</summary>
    public class RowByBranchOffice
    {
        public Guid BranchOfficeId { get; set; }
        public string BranchOfficeCode { get; set; }
        public string BranchOfficeName { get; set; }
        public int Count { get; set; }
    }

    /// <summary>The customers registered at a branch office, with its franchise group.</summary>
    public class RowByFranchise
    {
        public Guid FranchiseGroupId { get; set; }
        public string FranchiseGroupName { get; set; }
        public Guid BranchOfficeId { get; set; }
        public string BranchOfficeCode { get; set; }
        public string BranchOfficeName { get; set; }
        public int CountCustomers { get; set; }
    }
}
