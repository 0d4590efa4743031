using System;

namespace VallaLio.Solution.SmartLoyalty.Domain.Query
{
    /// <summary>
    /// New registrations of a branch office (ReportService.QueryReportCountCustomerByBranchOffice): its
    /// customers and pending cards, and of those the ones with more sales than the limit (*More).
    /// </summary>
    public class Result034
    {
        public Guid BranchOfficeId { get; set; }
        public string BranchOfficeCode { get; set; }
        public string BranchOfficeName { get; set; }
        public int CountCustomers { get; set; }
        public int CountCustomersMore { get; set; }
        public int CountPendingCards { get; set; }
        public int CountPendingCardsMore { get; set; }
    }
}
