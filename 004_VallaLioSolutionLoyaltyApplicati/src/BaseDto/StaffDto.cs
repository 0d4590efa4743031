using System;

namespace VallaLio.Solution.LoyaltyApplication.Service.BaseDto
{
    /// <summary>A staff member (franchise or group staff); its Id is its person's.</summary>
    public class StaffDto
    {
        public Guid Id { get; set; }
        public PersonDto Person { get; set; }
    }
}
