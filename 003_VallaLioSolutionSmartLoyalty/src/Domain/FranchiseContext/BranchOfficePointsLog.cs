/*
 * Records one points movement of a branch office: the office's key, an integer Points amount and
 * the moment in LogDate.
 */
using System;

namespace VallaLio.Solution.SmartLoyalty.Domain.FranchiseContext
{
    /// <summary>A movement of a branch office's points.</summary>
    public class BranchOfficePointsLog
    {
        public int Id { get; set; }
        public Guid BranchOfficeId { get; set; }
        public virtual BranchOffice BranchOffice { get; set; }
        public int Points { get; set; }
        public DateTimeOffset LogDate { get; set; }
    }
}
