/*
 * Stores one phone number of a branch office together with its Telco; the office's Phones
 * collection holds these rows.
 */
using System;
using VallaLio.Solution.SmartLoyalty.Domain.PhoneContext;

namespace VallaLio.Solution.SmartLoyalty.Domain.FranchiseContext
{
    /// <summary>A phone of a branch office.</summary>
    public class BranchOfficePhone
    {
        public int Id { get; set; }
        /// <summary>
        /// A Guid, to match BranchOffice.Id.
        /// </summary>
        public Guid BranchOfficeId { get; set; }
        public virtual BranchOffice BranchOffice { get; set; }
        public int TelcoId { get; set; }
        public virtual Telco Telco { get; set; }
        public string Number { get; set; }
    }
}
