/*
 * Lists every telephone company, ordered by Name and read into a list.
 */
using System.Collections.Generic;
using System.Linq;
using VallaLio.Seed.NLayer.Data;

namespace VallaLio.Solution.LoyaltyApplication.Domain.PhoneContext
{
    /// <summary>The telephone companies of the phones.</summary>
    public class PhoneService
    {
        private readonly IDataContext _context;

        public PhoneService(IDataContext context)
        {
            _context = context;
        }

        public IEnumerable<Telco> QueryTelco()
        {
            return _context.Query<Telco>().OrderBy(t => t.Name).ToList();
        }
    }
}
