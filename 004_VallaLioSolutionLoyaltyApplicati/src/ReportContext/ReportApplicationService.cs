/*
 * Builds report results for callers. The two customer-count queries adapt each row from
 * ReportService into a DTO while accumulating a grand total, and the franchise version also groups
 * the adapted rows into per-franchise totals. The GetReport methods create a ReportService over
 * the shared LoyaltyApplicationCtx and return its report objects as they are, with no adaptation
 * or exception translation. Apart from that context property, no state is kept between calls.
 */
using System;
using System.Transactions;
using System.Collections.Generic;
using System.Linq;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Solution.LoyaltyApplication.Domain.ReportContext;
using VallaLio.Seed.Adapter;
using VallaLio.Solution.LoyaltyApplication.Service.ReportContext.Report;

namespace VallaLio.Solution.LoyaltyApplication.Service.ReportContext
{
    internal class ReportApplicationService : IReportApplicationService
    {
        /// <summary>
        /// This must be assigned before any query, because each method passes it to a new
        /// ReportService.
        /// </summary>
        public IDataContext LoyaltyApplicationCtx { get; set; }

        #region Queries

        public ReportCountCustomerByBranchOfficePlusTotalDto QueryCountCustomerByBranchOffice(Guid franchiseGroupId, DateTime? sinceDate, DateTime? toDate)
        {
            var reportService = new ReportService(LoyaltyApplicationCtx);
            var typeAdapter   = TypeAdapterFactory.CreateTypeAdapter();

            var customersQtdByBranchOfficeList = new List<ReportCountCustomerByBranchOfficeDto>();
            int total = 0;

            // The franchise group id and both date bounds are passed through unchanged, including
            // null dates.
            var customersQtdByBranchOfficeSearchList = reportService.QueryReportCountCustomerByBranchOffice(franchiseGroupId, sinceDate, toDate);
            foreach (var customerQtdByBranchOffice in customersQtdByBranchOfficeSearchList)
            {
                customersQtdByBranchOfficeList.Add(typeAdapter.Adapt<ReportCountCustomerByBranchOfficeDto>(customerQtdByBranchOffice));
                // The total is summed from the domain rows' Count, not from the adapted DTOs. For
                // example, rows with Count 3 and 5 yield two DTOs and a Total of 8, and an empty
                // result yields an empty list and a Total of 0.
                total += customerQtdByBranchOffice.Count;
            }

            return new ReportCountCustomerByBranchOfficePlusTotalDto()
            {
                CustomerByBranchOfficeList = customersQtdByBranchOfficeList,
                Total = total
            };
        }

        public ReportCountCustomerByFranchisePlusTotalDto QueryCountCustomerByFranchise(DateTime? sinceDate, DateTime? toDate)
        {
            var reportService = new ReportService(LoyaltyApplicationCtx);
            var typeAdapter   = TypeAdapterFactory.CreateTypeAdapter();

            var customersQtdByFranchiseList = new List<ReportCountCustomerByFranchiseDto>();
            int total = 0;

            var customersQtdByFranchiseSearchList = reportService.QueryReportCountCustomerByFranchise(sinceDate, toDate);
            foreach (var customerQtdByFranchise in customersQtdByFranchiseSearchList)
            {
                customersQtdByFranchiseList.Add(typeAdapter.Adapt<ReportCountCustomerByFranchiseDto>(customerQtdByFranchise));
                // Total adds CountCustomers over every row, so several rows for the same franchise
                // all contribute to it.
                total += customerQtdByFranchise.CountCustomers;
            }

            // Sum of Customers by Franchise
            var customerByFranchiseSearchList = typeAdapter.Adapt<List<TotalByFranchiseDto>>((
                from c in customersQtdByFranchiseList
                group c by c.FranchiseGroupId into f
                select new
                {
                    // The grouping runs over the adapted DTOs keyed by FranchiseGroupId, and the
                    // anonymous results are then adapted into TotalByFranchiseDto. For example,
                    // rows (F1, 2), (F1, 4) and (F2, 1) give a Total of 7 and per-franchise totals
                    // of F1 = 6 and F2 = 1.
                    FranchiseGroupId = f.Key,
                    CustomerCount    = f.Sum(p => p.CountCustomers)
                }));
            
            return new ReportCountCustomerByFranchisePlusTotalDto()
            {
                CustomerByFranchiseList = customersQtdByFranchiseList,
                Total = total,
                CustomerTotalByFranchise = customerByFranchiseSearchList
            };
        }
                

        /// <summary>
        /// The GetReport methods are pass-throughs: the ReportService result is returned directly
        /// as the caller's type, and any exception propagates unchanged.
        /// </summary>
        public Report001 GetReport001(DateTimeOffset sinceDate, DateTimeOffset toDate)
        {
            var reportService = new ReportService(LoyaltyApplicationCtx);
            return reportService.GetReport001(sinceDate, toDate);
        }

        public Report002 GetReport002(DateTimeOffset sinceDate, DateTimeOffset toDate, Guid? franchiseGroupId)
        {
            var reportService = new ReportService(LoyaltyApplicationCtx);
            return reportService.GetReport002(sinceDate, toDate, franchiseGroupId);
        }

        public Report003 GetReport003(DateTimeOffset sinceDate, DateTimeOffset toDate, Guid? franchiseGroupId)
        {
            var reportService = new ReportService(LoyaltyApplicationCtx);
            return reportService.GetReport003(sinceDate, toDate, franchiseGroupId);
        }

        public Report004 GetReport004(Guid? franchiseGroupId)
        {
            var reportService = new ReportService(LoyaltyApplicationCtx);
            return reportService.GetReport004(franchiseGroupId);
        }

        /// <summary>
        /// This report takes no filter at all, so every call hands the service the same request.
        /// </summary>
        public Report005 GetReport005()
        {
            var reportService = new ReportService(LoyaltyApplicationCtx);
            return reportService.GetReport005();
        }

        #endregion
    }
}
