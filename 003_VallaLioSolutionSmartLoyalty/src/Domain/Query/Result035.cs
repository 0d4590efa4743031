using System;

namespace VallaLio.Solution.SmartLoyalty.Domain.Query
{
    /// <summary>
    /// New registrations of a branch office with its franchise group and place
    /// (ReportService.QueryReportCountCustomerByFranchise); a place not known is null.
    /// </summary>
    public class Result035 : Result034
    {
        public string FranchiseCode { get; set; }
        public Guid FranchiseGroupId { get; set; }
        public string FranchiseGroupName { get; set; }
        public int? BranchOfficeRegionId { get; set; }
        public string BranchOfficeRegion { get; set; }
        public int? BranchOfficeStateId { get; set; }
        public string BranchOfficeState { get; set; }
        public int? BranchOfficeLocationId { get; set; }
        public string BranchOfficeLocation { get; set; }
    }
}
