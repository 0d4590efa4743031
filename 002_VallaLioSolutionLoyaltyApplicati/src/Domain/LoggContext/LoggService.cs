/*
 * Writes operation log entries reported by callers and reads them back singly or a page at a time.
 * AddLogg saves each entry at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Solution.LoyaltyApplication.Service.LoggContext;

namespace VallaLio.Solution.LoyaltyApplication.Domain.LoggContext
{
    /// <summary>The log of the operations that callers report.</summary>
    public class LoggService
    {
        private readonly IDataContext _context;

        public LoggService(IDataContext context)
        {
            _context = context;
        }

        /// <summary>Stores the entry, dated now.</summary>
        public OperationLogg AddLogg(LoggAddDto loggInfo)
        {
            // OperationDate is local time with its offset, unlike the UTC creation date of
            // franchise groups. UserName, OperationCode and OperationDetail are copied as given.
            var logg = new OperationLogg
            {
                OperationDate = DateTimeOffset.Now,
                UserName = loggInfo.UserName,
                OperationCode = loggInfo.OperationCode,
                OperationDetail = loggInfo.OperationDetail
            };
            _context.Add(logg);
            _context.SaveChanges();
            return logg;
        }

        public OperationLogg GetLogg(int loggId)
        {
            return _context.Query<OperationLogg>().FirstOrDefault(l => l.Id == loggId);
        }

        /// <summary>One page of the entries; the newest first unless sortInfo says otherwise.</summary>
        public IEnumerable<OperationLogg> QueryLogg(int pageIndex, int pageSize, IEnumerable<SortInfo> sortInfo, FilterInfo filterInfo)
        {
            var query = _context.Query<OperationLogg>().FilterBy(filterInfo);
            // An explicit sort replaces the default entirely; a null or empty sortInfo orders by
            // descending Id.
            query = sortInfo != null && sortInfo.Any() ? query.SortBy(sortInfo) : query.OrderByDescending(l => l.Id);
            return query.Page(pageIndex, pageSize).ToList();
        }
    }
}
