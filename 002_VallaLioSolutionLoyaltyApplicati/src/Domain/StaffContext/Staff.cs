using System;
using System.ComponentModel.DataAnnotations;
using VallaLio.Solution.LoyaltyApplication.Domain.PersonContext;

namespace VallaLio.Solution.LoyaltyApplication.Domain.StaffContext
{
    /// <summary>A staff member; shares its key with its person.</summary>
    public class Staff
    {
        public Guid Id { get; set; }
        [Required]
        public virtual Person Person { get; set; }
    }
}
