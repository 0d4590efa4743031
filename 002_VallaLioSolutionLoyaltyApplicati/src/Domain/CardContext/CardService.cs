using System.Linq;
using VallaLio.Seed.NLayer.Data;

namespace VallaLio.Solution.LoyaltyApplication.Domain.CardContext
{
    /// <summary>Loyalty cards.</summary>
    public class CardService
    {
        private readonly IDataContext _context;

        public CardService(IDataContext context)
        {
            _context = context;
        }

        /// <summary>The card of the number, or null; its CustomerCard is null while it is unassigned.</summary>
        public Card GetCard(string cardNumber)
        {
            return _context.Query<Card>().FirstOrDefault(r => r.Number == cardNumber);
        }
    }
}
