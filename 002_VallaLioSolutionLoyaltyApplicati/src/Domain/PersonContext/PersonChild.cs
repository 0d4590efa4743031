/*
 * A child row tied to its parent person through ParentId and the Parent navigation.
 */
using System;

namespace VallaLio.Solution.LoyaltyApplication.Domain.PersonContext
{
    /// <summary>A child of a person.</summary>
    public class PersonChild
    {
        public int Id { get; set; }
        public Guid ParentId { get; set; }
        public virtual Person Parent { get; set; }
    }
}
