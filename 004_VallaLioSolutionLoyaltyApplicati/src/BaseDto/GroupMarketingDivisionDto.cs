/*
 * Carries a marketing division of a group by its Id and Name.
 */
namespace VallaLio.Solution.LoyaltyApplication.Service.BaseDto
{
    public class GroupMarketingDivisionDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
