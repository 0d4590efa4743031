/*
 * Places one article in an exchange-option group; the group's Details collection holds these rows.
 */
using VallaLio.Solution.SmartLoyalty.Domain.ProductContext;

namespace VallaLio.Solution.SmartLoyalty.Domain.ExchangeOptionContext
{
    /// <summary>An article of an exchange-option group.</summary>
    public class ExchangeOptionDetail
    {
        public int Id { get; set; }
        /// <summary>
        /// This is the key of the group, not of the option; the option is reached through the
        /// group.
        /// </summary>
        public int ExchangeOptionGroupId { get; set; }
        public virtual ExchangeOptionGroup ExchangeOptionGroup { get; set; }
        public int ArticleId { get; set; }
        public virtual Article Article { get; set; }
    }
}
