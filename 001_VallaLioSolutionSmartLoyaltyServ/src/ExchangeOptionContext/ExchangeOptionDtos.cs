/*
 * Data shapes for exchange options: an option costs Points, has a Price and Quantity, and holds
 * groups, each with an Amount and the article details it covers.
 */
using System;
using System.Collections.Generic;

namespace VallaLio.Solution.SmartLoyalty.Service.ExchangeOptionContext
{
    public class ExchangeOptionDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int Points { get; set; }
        public decimal Price { get; set; }
        public int Quantity { get; set; }
        /// <summary>Set by ActivateExchangeOption, cleared by DeactivateExchangeOption; Add and Modify leave it.</summary>
        public DateTimeOffset? ActivatedDate { get; set; }
        /// <summary>
        /// Both validity dates are non-nullable DateTime, so every option always has a window,
        /// unlike the nullable DateTimeOffset ActivatedDate.
        /// </summary>
        public DateTime ValidSinceDate { get; set; }
        public DateTime ValidToDate { get; set; }
        public ICollection<ExchangeOptionGroupDto> Groups { get; set; }
    }

    public class ExchangeOptionGroupDto
    {
        public int Id { get; set; }
        public int Amount { get; set; }
        public ICollection<ExchangeOptionDetailDto> Details { get; set; }
    }

    public class ExchangeOptionDetailDto
    {
        public int Id { get; set; }
        public int ArticleId { get; set; }
    }
}
