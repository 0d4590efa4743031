/*
 * Holds a loyalty customer's record: its person, the branch office that registered it, the staff
 * who enrolled it, and its cards, points movements, notifications, promotions and chances. The
 * balance and the current card are not stored. They are computed from those collections on each
 * read.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using VallaLio.Solution.SmartLoyalty.Domain.CampaignContext;
using VallaLio.Solution.SmartLoyalty.Domain.FranchiseContext;
using VallaLio.Solution.SmartLoyalty.Domain.PersonContext;
using VallaLio.Solution.SmartLoyalty.Domain.StaffContext;

namespace VallaLio.Solution.SmartLoyalty.Domain.CustomerContext
{
    /// <summary>A loyalty customer; shares its key with its person.</summary>
    public class Customer
    {
        public Guid Id { get; set; }
        public virtual Person Person { get; set; }
        public Guid UserId { get; set; }
        public DateTimeOffset CreatedDate { get; set; }
        public DateTimeOffset? FormDate { get; set; }
        public Guid RegisterById { get; set; }
        public virtual BranchOffice RegisterBy { get; set; }
        public Guid? EnrolledId { get; set; }
        public virtual Staff Enrolled { get; set; }
        public virtual ICollection<CustomerCard> Cards { get; set; }
        public virtual ICollection<CustomerPointsLog> PointsLog { get; set; }
        /// <summary>
        /// Notifications, promotions and chances start as empty lists. Cards and PointsLog stay
        /// null unless set, which CustomerService.AddCustomer does.
        /// </summary>
        public virtual ICollection<CustomerNotification> Notifications { get; set; } = new List<CustomerNotification>();
        public virtual ICollection<CustomerPromotion> CustomerPromotions { get; set; } = new List<CustomerPromotion>();
        public virtual ICollection<CustomerChance> CustomerChances { get; set; } = new List<CustomerChance>();
        public virtual SecondaryGift SecondaryGift { get; set; }

        /// <summary>The balance: the sum of the points log.</summary>
        [NotMapped]
        public int Points
        {
            // A null log counts as zero; for example, movements of 100, -30 and 5 give a balance
            // of 75.
            get { return PointsLog == null ? 0 : PointsLog.Sum(r => r.Points); }
        }

        /// <summary>The current card: the one activated last (it may be deactivated since), or null.</summary>
        [NotMapped]
        public CustomerCard ActiveCard
        {
            // Links without a loaded Card are skipped, and among the rest the greatest
            // ActivatedDate wins. A card attached through CustomerService.AttachCard is stamped
            // with the current time, so it becomes the active one.
            get { return Cards == null ? null : Cards.Where(r => r.Card != null).OrderByDescending(r => r.Card.ActivatedDate).FirstOrDefault(); }
        }
    }
}
