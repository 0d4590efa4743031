using System;
using System.Collections.Generic;

namespace VallaLio.Solution.SmartLoyalty.Service.ReportContext.Report
{
    /// <summary>Intake of cards and coupons: per day, the cards activated and the coupons (sales) loaded.</summary>
    public class Report001
    {
        public ICollection<Report001Row> Rows { get; set; }
    }

    public class Report001Row
    {
        public DateTime Date { get; set; }
        public int Cards { get; set; }
        public int Coupons { get; set; }
    }

    /// <summary>Number of intakes: per franchise group, the coupons loaded and the customers who loaded them.</summary>
    public class Report002
    {
        public ICollection<Report002Row> Rows { get; set; }
    }

    public class Report002Row
    {
        public Guid FranchiseGroupId { get; set; }
        public string FranchiseGroupName { get; set; }
        public int Coupons { get; set; }
        public int Customers { get; set; }
    }

    /// <summary>Number of points: per franchise group, the points earned by sales and spent in exchanges.</summary>
    public class Report003
    {
        public ICollection<Report003Row> Rows { get; set; }
    }

    public class Report003Row
    {
        public Guid FranchiseGroupId { get; set; }
        public string FranchiseGroupName { get; set; }
        public int EarnedPoints { get; set; }
        public int ExchangedPoints { get; set; }
    }

    /// <summary>Intake behaviour: how many customers loaded each number of coupons.</summary>
    public class Report005
    {
        public ICollection<Report005Row> Rows { get; set; }
    }

    public class Report005Row
    {
        public int Coupons { get; set; }
        public int Customers { get; set; }
    }

    /// <summary>Monthly average trend: per month, the coupons, the customers who loaded them and the coupons per customer.</summary>
    public class Report006
    {
        public ICollection<Report006Row> Rows { get; set; }
    }

    public class Report006Row
    {
        public int Year { get; set; }
        public int Month { get; set; }
        public int Coupons { get; set; }
        public int Customers { get; set; }
        public decimal Average { get; set; }
    }

    /// <summary>Message counts: per notification type, the notifications sent to customers (the model keeps notifications, not SMS).</summary>
    public class Report007
    {
        public ICollection<Report007Row> Rows { get; set; }
    }

    public class Report007Row
    {
        public string NotificationTypeCode { get; set; }
        public int Count { get; set; }
    }

    /// <summary>Intake progress: per month, the new customers and the customers registered up to then.</summary>
    public class Report008
    {
        public ICollection<Report008Row> Rows { get; set; }
    }

    public class Report008Row
    {
        public int Year { get; set; }
        public int Month { get; set; }
        public int Customers { get; set; }
        public int TotalCustomers { get; set; }
    }

    /// <summary>Number of intakes per branch office: the coupons loaded at each.</summary>
    public class Report011
    {
        public ICollection<Report011Row> Rows { get; set; }
    }

    public class Report011Row
    {
        public Guid BranchOfficeId { get; set; }
        public string BranchOfficeCode { get; set; }
        public string BranchOfficeName { get; set; }
        public int Coupons { get; set; }
    }

    /// <summary>Number of intakes: per region of the branch offices, the coupons loaded.</summary>
    public class Report012
    {
        public ICollection<Report012Row> Rows { get; set; }
    }

    public class Report012Row
    {
        public int? RegionId { get; set; }
        public string RegionName { get; set; }
        public int Coupons { get; set; }
    }

    /// <summary>State of cards and coupons: Item Cards (Active, Deactivated, Pending) or Coupons (Valid, Pending, Invalidated) with its count.</summary>
    public class Report013
    {
        public ICollection<Report013Row> Rows { get; set; }
    }

    public class Report013Row
    {
        public string Item { get; set; }
        public string State { get; set; }
        public int Count { get; set; }
    }

    /// <summary>Ranking of intakes by provider: branch offices by coupons loaded, most first.</summary>
    public class Report014
    {
        public ICollection<Report014Row> Rows { get; set; }
    }

    public class Report014Row
    {
        public int Position { get; set; }
        public Guid BranchOfficeId { get; set; }
        public string BranchOfficeCode { get; set; }
        public string BranchOfficeName { get; set; }
        public int Coupons { get; set; }
    }

    /// <summary>Trend of cards: per month, the cards activated and the cards activated up to then.</summary>
    public class Report015
    {
        public ICollection<Report015Row> Rows { get; set; }
    }

    public class Report015Row
    {
        public int Year { get; set; }
        public int Month { get; set; }
        public int Cards { get; set; }
        public int TotalCards { get; set; }
    }

    /// <summary>Average response days per provider: the days from a customer's form to its loading, averaged per registering branch office.</summary>
    public class Report016
    {
        public ICollection<Report016Row> Rows { get; set; }
    }

    public class Report016Row
    {
        public Guid BranchOfficeId { get; set; }
        public string BranchOfficeCode { get; set; }
        public string BranchOfficeName { get; set; }
        public double AverageDays { get; set; }
    }

    /// <summary>Expired cards: the cards whose validity ended in the period.</summary>
    public class Report017
    {
        public ICollection<Report017Row> Rows { get; set; }
    }

    public class Report017Row
    {
        public string BranchOfficeCode { get; set; }
        public string Number { get; set; }
        public DateTime ValidTo { get; set; }
    }

    /// <summary>Exchanges: per day and branch office, the exchanges made and the points they spent.</summary>
    public class Report018
    {
        public ICollection<Report018Row> Rows { get; set; }
    }

    public class Report018Row
    {
        public DateTime Date { get; set; }
        public string BranchOfficeCode { get; set; }
        public int Exchanges { get; set; }
        public int Points { get; set; }
    }

    /// <summary>Price list: the active exchange options with their points and price.</summary>
    public class Report020
    {
        public ICollection<Report020Row> Rows { get; set; }
    }

    public class Report020Row
    {
        public int ExchangeOptionId { get; set; }
        public string Name { get; set; }
        public int Points { get; set; }
        public decimal Price { get; set; }
    }

    /// <summary>Points per pesos programme: the active promotions with their price, points and points per peso.</summary>
    public class Report022
    {
        public ICollection<Report022Row> Rows { get; set; }
    }

    public class Report022Row
    {
        public int PromotionId { get; set; }
        public string Name { get; set; }
        public decimal Price { get; set; }
        public int Points { get; set; }
        public decimal PointsPerPeso { get; set; }
    }

    /// <summary>Trend of stock control: per month and article, the units given in exchanges.</summary>
    public class Report023
    {
        public ICollection<Report023Row> Rows { get; set; }
    }

    public class Report023Row
    {
        public int Year { get; set; }
        public int Month { get; set; }
        public int ArticleId { get; set; }
        public string ArticleName { get; set; }
        public int Amount { get; set; }
    }

    /// <summary>Exchange options taken in the period, with their points, price and number of exchanges.</summary>
    public class Report024
    {
        public ICollection<Report024Row> Rows { get; set; }
    }

    public class Report024Row
    {
        public int ExchangeOptionId { get; set; }
        public string Name { get; set; }
        public int Points { get; set; }
        public decimal Price { get; set; }
        public int Exchanges { get; set; }
    }

    /// <summary>Provider response time: per registering branch office, how many customer forms were loaded after each number of days.</summary>
    public class Report025
    {
        public ICollection<Report025Row> Rows { get; set; }
    }

    public class Report025Row
    {
        public string BranchOfficeCode { get; set; }
        public string BranchOfficeName { get; set; }
        public int Days { get; set; }
        public int Customers { get; set; }
    }
}
