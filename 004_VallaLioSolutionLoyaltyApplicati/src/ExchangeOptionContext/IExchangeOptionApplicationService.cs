/*
 * Declares the exchange-option operations: add, modify and get by id, plus a count and a paged
 * query that both take one FilterInfo.
 */
using System.Collections.Generic;
using VallaLio.Seed.NLayer.Data;

namespace VallaLio.Solution.LoyaltyApplication.Service.ExchangeOptionContext
{
    public interface IExchangeOptionApplicationService
    {
        ExchangeOptionDto AddExchangeOption(ExchangeOptionDto exchangeOptionInfo);
        ExchangeOptionDto ModifyExchangeOption(ExchangeOptionDto exchangeOptionInfo);
        ExchangeOptionDto GetExchangeOption(int exchangeOptionId);
        /// <summary>
        /// Takes a single FilterInfo, not the collection that the customer queries take.
        /// </summary>
        int CountExchangeOption(FilterInfo filterInfo);
        ICollection<ExchangeOptionDto> QueryExchangeOption(int pageIndex, int pageSize, ICollection<SortInfo> sortInfo, FilterInfo filterInfo);
    }
}
