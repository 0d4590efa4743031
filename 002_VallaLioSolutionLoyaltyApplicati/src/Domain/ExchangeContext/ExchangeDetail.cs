/*
 * One article line of an exchange, giving ArticleId and Amount. It is tied to its exchange and to
 * the ExchangeExchangeOption it was given under, found by that option's key.
 */
using System;

namespace VallaLio.Solution.LoyaltyApplication.Domain.ExchangeContext
{
    /// <summary>An article given in an exchange.</summary>
    public class ExchangeDetail
    {
        public int Id { get; set; }
        public int ExchangeId { get; set; }
        public virtual Exchange Exchange { get; set; }
        public Guid ExchangeExchangeOptionId { get; set; }
        public virtual ExchangeExchangeOption ExchangeExchangeOption { get; set; }
        public int ArticleId { get; set; }
        public int Amount { get; set; }
    }
}
