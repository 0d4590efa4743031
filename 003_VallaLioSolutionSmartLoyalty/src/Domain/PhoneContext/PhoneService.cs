/*
 * Read-only access to the telephone company table through the shared IDataContext.
 */
using System.Collections.Generic;
using System.Linq;
using VallaLio.Seed.NLayer.Data;

namespace VallaLio.Solution.SmartLoyalty.Domain.PhoneContext
{
    public class PhoneService
    {
        private readonly IDataContext _context;

        public PhoneService(IDataContext context)
        {
            _context = context;
        }

        /// <summary>Every telephone company, by name.</summary>
        public IEnumerable<Telco> QueryTelco()
        {
            // ToList runs the query at once, so callers get a finished list sorted by name.
            return _context.Query<Telco>().OrderBy(t => t.Name).ToList();
        }
    }
}
