using System;
using System.Collections.Generic;

namespace VallaLio.Solution.LoyaltyApplication.Service.ReportContext
{
    /// <summary>The customers registered at a branch office.</summary>
    public class ReportCountCustomerByBranchOfficeDto
    {
        public Guid BranchOfficeId { get; set; }
        public string BranchOfficeCode { get; set; }
        public string BranchOfficeName { get; set; }
        public int Count { get; set; }
    }

    public class ReportCountCustomerByBranchOfficePlusTotalDto
    {
        public ICollection<ReportCountCustomerByBranchOfficeDto> CustomerByBranchOfficeList { get; set; }
        public int Total { get; set; }
    }

    /// <summary>The customers registered at a branch office, with its franchise group.</summary>
    public class ReportCountCustomerByFranchiseDto
    {
        public Guid FranchiseGroupId { get; set; }
        public string FranchiseGroupName { get; set; }
        public Guid BranchOfficeId { get; set; }
        public string BranchOfficeCode { get; set; }
        public string BranchOfficeName { get; set; }
        public int CountCustomers { get; set; }
    }

    public class ReportCountCustomerByFranchisePlusTotalDto
    {
        public ICollection<ReportCountCustomerByFranchiseDto> CustomerByFranchiseList { get; set; }
        public int Total { get; set; }
        public ICollection<TotalByFranchiseDto> CustomerTotalByFranchise { get; set; }
    }

    public class TotalByFranchiseDto
    {
        public Guid FranchiseGroupId { get; set; }
        public int CustomerCount { get; set; }
    }
}

namespace VallaLio.Solution.LoyaltyApplication.Service.ReportContext.Report
{
    /// <summary>Intake of cards and coupons (sign-up forms) per day of the period.</summary>
    public class Report001
    {
        public ICollection<Report001Row> Rows { get; set; }
        public int TotalCards { get; set; }
        public int TotalForms { get; set; }
    }

    public class Report001Row
    {
        public DateTime Date { get; set; }
        public int Cards { get; set; }
        public int Forms { get; set; }
    }

    /// <summary>Number of intakes: the customers registered at each branch office in the period.</summary>
    public class Report002
    {
        public ICollection<Report002Row> Rows { get; set; }
        public int Total { get; set; }
    }

    public class Report002Row
    {
        public Guid FranchiseGroupId { get; set; }
        public string FranchiseGroupName { get; set; }
        public Guid BranchOfficeId { get; set; }
        public string BranchOfficeName { get; set; }
        public int Customers { get; set; }
    }

    /// <summary>Number of points: those earned in sales and spent in exchanges at each branch office in the period.</summary>
    public class Report003
    {
        public ICollection<Report003Row> Rows { get; set; }
        public int TotalEarnedPoints { get; set; }
        public int TotalSpentPoints { get; set; }
    }

    public class Report003Row
    {
        public Guid FranchiseGroupId { get; set; }
        public string FranchiseGroupName { get; set; }
        public Guid BranchOfficeId { get; set; }
        public string BranchOfficeName { get; set; }
        public int EarnedPoints { get; set; }
        public int SpentPoints { get; set; }
    }

    /// <summary>Points held now by the customers registered at each branch office.</summary>
    public class Report004
    {
        public ICollection<Report004Row> Rows { get; set; }
        public int TotalCustomers { get; set; }
        public int TotalPoints { get; set; }
    }

    public class Report004Row
    {
        public Guid FranchiseGroupId { get; set; }
        public string FranchiseGroupName { get; set; }
        public Guid BranchOfficeId { get; set; }
        public string BranchOfficeName { get; set; }
        public int Customers { get; set; }
        public int Points { get; set; }
    }

    /// <summary>Intake behaviour: the customers registered in each month since the programme began.</summary>
    public class Report005
    {
        public ICollection<Report005Row> Rows { get; set; }
        public int Total { get; set; }
    }

    public class Report005Row
    {
        public int Year { get; set; }
        public int Month { get; set; }
        public int Customers { get; set; }
    }
}
