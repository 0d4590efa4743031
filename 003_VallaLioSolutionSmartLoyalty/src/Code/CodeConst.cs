using System.Collections.Generic;
using VallaLio.Seed.CodeTable;

namespace VallaLio.Solution.SmartLoyalty.Code
{
    /// <summary>Code tables of the SmartLoyalty programme.</summary>
    public static class CodeConst
    {
        /// <summary>What a sale won (SaleService.GetSaleGift); each code names its receipt message in CommunicationData.xml.</summary>
        public static class GiftResultTypeTable
        {
            public static readonly CodeItem IsPendingCustomer = new CodeItem("IsPendingCustomer", "Pending customer", "A sale for a card whose customer has not completed the sign-up.");
            public static readonly CodeItem WonPromotionGift = new CodeItem("WonPromotionGift", "Won a promotion", "The sale won a promotion for the customer.");
            public static readonly CodeItem WonChanceGift = new CodeItem("WonChanceGift", "Won a chance", "The sale won a chance for the customer.");
        }

        /// <summary>The kinds of promotion limits that set the next time the point of sale asks for promotions.</summary>
        public static class PromotionQuery
        {
            public static readonly CodeItem StartingDate = new CodeItem("StartingDate", "Starting date");
            public static readonly CodeItem ExpiringDate = new CodeItem("ExpiringDate", "Expiring date");
            public static readonly CodeItem StartingMinute = new CodeItem("StartingMinute", "Starting minute");
            public static readonly CodeItem ExpiringMinute = new CodeItem("ExpiringMinute", "Expiring minute");
        }

        /// <summary>Telephone companies of the phones (seeded into the Telco table).</summary>
        public static class Telco
        {
            public static readonly CodeItem Claro = new CodeItem("CLARO", "Claro", "Claro");
            public static readonly CodeItem Movistar = new CodeItem("MOVISTAR", "Movistar", "Movistar");
            public static readonly CodeItem Personal = new CodeItem("PERSONAL", "Personal", "Personal");
            public static readonly CodeItem Nextel = new CodeItem("NEXTEL", "Nextel", "Nextel");
            public static readonly CodeItem Other = new CodeItem("OTHER", "Other", "Other company");

            public static IEnumerable<CodeItem> Values()
            {
                return new[] { Claro, Movistar, Personal, Nextel, Other };
            }
        }

        /// <summary>States of an account recovery request.</summary>
        public static class AccountRecoveryState
        {
            public static readonly CodeItem Pending = new CodeItem("Pending");
            public static readonly CodeItem Accepted = new CodeItem("Accepted");
            public static readonly CodeItem Discarded = new CodeItem("Discarded");
        }

        /// <summary>Operations that move points (CustomerMovementDto.OperationType).</summary>
        public static class MovementOperationType
        {
            public static readonly CodeItem Sale = new CodeItem("Sale");
            public static readonly CodeItem Exchange = new CodeItem("Exchange");
        }

        /// <summary>The objectives of the cards indicator (ReportService.QueryReportCardsIndicator).</summary>
        public static class CardIndicatorType
        {
            public static readonly CodeItem Customers = new CodeItem("Customers", "New customers");
            public static readonly CodeItem PendingCards = new CodeItem("PendingCards", "New pending cards");
        }

        /// <summary>Event types of gift points (CustomerPointsLog.EventTypeCode).</summary>
        public static class PointsEventType
        {
            public static readonly CodeItem CampaignBenefit = new CodeItem("CampaignBenefit");
            public static readonly CodeItem EmployeePoints = new CodeItem("EmployeePoints");
        }
    }
}
