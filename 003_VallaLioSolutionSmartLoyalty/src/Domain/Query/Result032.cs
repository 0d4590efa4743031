using System;

namespace VallaLio.Solution.SmartLoyalty.Domain.Query
{
    /// <summary>
    /// A promotion limit that falls on the point of sale's day (PromotionService.GetPromotionValidSinceDateForPos):
    /// PromotionState is one of the CodeConst.PromotionQuery codes; minutes count from midnight,
    /// above 1440 meaning the next day.
    /// </summary>
    public class Result032
    {
        public string PromotionState { get; set; }
        public DateTime ValidSinceDate { get; set; }
        public DateTime ValidToDate { get; set; }
        public int ValidSinceMinute { get; set; }
        public int ValidToMinute { get; set; }
    }
}
