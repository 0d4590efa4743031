using System;
using System.Collections.Generic;

namespace VallaLio.Solution.LoyaltyApplication.Service.ExchangeContext
{
    /// <summary>An exchange of a customer's points for exchange options; ExchangeDate null means now.</summary>
    public class ExchangeDto
    {
        public int Id { get; set; }
        public Guid BranchOfficeId { get; set; }
        public Guid? CustomerCardId { get; set; }
        public Guid CustomerId { get; set; }
        public int Points { get; set; }
        public DateTimeOffset? ExchangeDate { get; set; }
        public ICollection<ExchangeExchangeOptionDto> ExchangeExchangeOptions { get; set; }
        public ICollection<ExchangeDetailDto> Detail { get; set; }
    }

    /// <summary>An exchange option taken in an exchange; the point of sale gives its Id.</summary>
    public class ExchangeExchangeOptionDto
    {
        public Guid Id { get; set; }
        public int ExchangeOptionId { get; set; }
    }

    public class ExchangeDetailDto
    {
        public int Id { get; set; }
        public int Amount { get; set; }
        public int ArticleId { get; set; }
        public Guid ExchangeExchangeOptionId { get; set; }
    }
}
