/*
 * Tests the campaign service end to end. It covers adding and paging campaigns, validating and
 * reserving promotional codes, granting benefits, and trading points for article chances. All
 * tests share the "Start" fixture container, so each one works under its own NewCode tag and
 * filters or looks up by that tag. Customers and branch offices come from the CustomerJobsTests
 * helpers. Promotions, chances and exchange options are seeded through a data context resolved by
 * the SmartLoyalty context name, then read back through the services.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Seed.NLayer.Exception;
using VallaLio.Solution.SmartLoyalty.Domain.CampaignContext;
using VallaLio.Solution.SmartLoyalty.Domain.CustomerContext;
using VallaLio.Solution.SmartLoyalty.Domain.ExchangeOptionContext;
using VallaLio.Solution.SmartLoyalty.Domain.ProductContext;
using VallaLio.Solution.SmartLoyalty.Service;
using VallaLio.Solution.SmartLoyalty.Service.CampaignContext;
using VallaLio.Solution.SmartLoyalty.Service.CustomerContext;
using VallaLio.Solution.SmartLoyalty.Service.SaleProviderContext;
using Xunit;

namespace VallaLio.Solution.SmartLoyalty.Tests
{
    [Collection("Start")]
    public class CampaignJobsTests
    {
        private readonly StartFixture _start;
        private readonly ICampaignApplicationService _campaigns;
        private readonly ICustomerApplicationService _customers;
        private readonly IDataContext _ctx;

        public CampaignJobsTests(StartFixture start)
        {
            _start = start;
            _campaigns = start.Resolve<ICampaignApplicationService>();
            _customers = start.Resolve<ICustomerApplicationService>();
            // The data context is resolved by name, SmartLoyaltyStart.ContextName, so seeded rows
            // land where the services are expected to read them.
            _ctx = start.Container.Resolve<IDataContext>(SmartLoyaltyStart.ContextName);
        }

        /// <summary>
        /// Creates a branch office for the tag, then a customer registered at that office and built
        /// from the same tag. Later tests use that tag as the customer's DNI series.
        /// </summary>
        private CustomerDto NewCustomer(string tag)
        {
            return CustomerJobsTests.NewCustomer(_customers, tag, CustomerJobsTests.NewBranchOffice(_start, tag).Id);
        }

        /// <summary>A campaign with the codes tag-1 and tag-2.</summary>
        private int NewCampaign(string tag)
        {
            // Only the campaign id is returned. Both codes start unreserved, and the tests reserve
            // them as needed.
            int id = _campaigns.AddCampaign(new CampaignDto { Name = tag, Description = "Spring" }).Id;
            _campaigns.AddCampaignPromotionalCode(new CampaignPromotionalCodeDto { CampaignId = id, Code = tag + "-1" });
            _campaigns.AddCampaignPromotionalCode(new CampaignPromotionalCodeDto { CampaignId = id, Code = tag + "-2" });
            return id;
        }

        [Fact]
        public void AddGetAndQueryCampaigns()
        {
            string tag = StartFixture.NewCode("K");
            CampaignDto first = _campaigns.AddCampaign(new CampaignDto { Name = tag + "a", Description = "one" });
            CampaignDto second = _campaigns.AddCampaign(new CampaignDto { Name = tag + "b", Description = "two" });

            Assert.Equal("one", _campaigns.GetCampaign(first.Id).Description);
            Assert.Null(_campaigns.GetCampaign(-1));
            var sort = new[] { new SortInfo { Field = "Name", Direction = OrderDirection.Descending } };
            // The filter value is the bare tag, yet both "tag+a" and "tag+b" are expected back, so
            // the Name filter must match on part of the name.
            var filter = new FilterInfo { Spec = "Name", Value = tag };
            // Sorting by Name descending puts "tag+b" (second) before "tag+a" (first).
            Assert.Equal(new[] { second.Id, first.Id }, _campaigns.QueryCampaign(1, 10, sort, filter).Select(c => c.Id));
            // Page 2 with size 1 skips second and leaves only first.
            Assert.Equal(new[] { first.Id }, _campaigns.QueryCampaign(2, 1, sort, filter).Select(c => c.Id));
        }

        [Fact]
        public void AddGetValidateAndReservePromotionalCodes()
        {
            string tag = StartFixture.NewCode("K");
            int campaign = NewCampaign(tag);

            // The surrounding spaces are expected to be ignored when the code is matched.
            Assert.True(_campaigns.ValidatePromotionalCode(campaign, " " + tag + "-1 "));
            Assert.Equal(campaign, _campaigns.GetPromotionalCode(tag + "-2").CampaignId);
            Assert.Equal(tag + "-2", _campaigns.GetPromotionalCode(campaign, tag + "-2").Code);

            // Reserves code -1 for document DNI/tag. The result carries a ReservedDate, and the
            // document can then find the code by campaign.
            PromotionalCodeDto reserved = _campaigns.ValidateReservePromotionalCode(tag + "-1", "DNI", tag);
            Assert.NotNull(reserved.ReservedDate);
            Assert.Equal(tag + "-1", _campaigns.GetCampaignPromotionalCode(campaign, "DNI", tag).Code);
            Assert.True(_campaigns.ValidatePromotionalCode(campaign, "DNI", tag));
            Assert.False(_campaigns.ValidatePromotionalCode(campaign, "DNI", tag + "X"));
            // Campaign id -1 does not exist, so adding a code to it must raise a business rule
            // error.
            Assert.Throws<BusinessRulesException>(() => _campaigns.AddCampaignPromotionalCode(new CampaignPromotionalCodeDto { CampaignId = -1, Code = tag }));
        }

        [Fact]
        public void CodeValidationForms()
        {
            string tag = StartFixture.NewCode("K");
            int campaign = NewCampaign(tag);
            int other = NewCampaign(tag + "o");
            CustomerDto customer = NewCustomer(tag);
            // The reservation is the precondition for every check below: code -1 now belongs to
            // document DNI/tag.
            Assert.NotNull(_campaigns.ValidateReservePromotionalCode(tag + "-1", "DNI", tag));

            // A code reserved by a document is no longer free, but stays valid for that document and its customer.
            Assert.False(_campaigns.ValidatePromotionalCode(campaign, tag + "-1"));
            Assert.True(_campaigns.ValidatePromotionalCode(campaign, tag + "-1", "DNI", tag));
            Assert.False(_campaigns.ValidatePromotionalCode(campaign, tag + "-1", "DNI", tag + "X"));
            // The customer was built from the same tag, so the reservation made for DNI/tag is
            // expected to count for that customer too.
            Assert.True(_campaigns.ValidatePromotionalCode(campaign, tag + "-1", customer.Id));
            // A second document cannot reserve a code that is already held, and the call returns
            // null instead of throwing.
            Assert.Null(_campaigns.ValidateReservePromotionalCode(tag + "-1", "DNI", tag + "X"));
            // A code of another campaign, or one that does not exist, is not valid.
            Assert.False(_campaigns.ValidatePromotionalCode(other, tag + "-1", "DNI", tag));
            Assert.False(_campaigns.ValidatePromotionalCode(campaign, tag + "-9"));
            Assert.Null(_campaigns.ValidateReservePromotionalCode(tag + "-9", "DNI", tag));

            // The benefit uses the code: it is then the customer's only.
            Assert.False(_campaigns.ValidatePromotionalCode(campaign, customer.Id));
            // The document is passed as "DNI " with a trailing space and is still expected to find
            // the reservation.
            Assert.True(_campaigns.AddBenefit(campaign, customer.Id, "DNI ", tag, 10, "code"));
            Assert.True(_campaigns.ValidatePromotionalCode(campaign, customer.Id));
            Assert.False(_campaigns.ValidatePromotionalCode(campaign, tag + "-1", "DNI", tag));
            Assert.True(_campaigns.ValidatePromotionalCode(campaign, tag + "-1", customer.Id));
            Assert.False(_campaigns.ValidatePromotionalCode(campaign, tag + "-1", NewCustomer(tag + "Y").Id));
        }

        [Fact]
        public void GiveAndReadCustomerBenefits()
        {
            string tag = StartFixture.NewCode("K");
            int campaign = NewCampaign(tag);
            CustomerDto customer = NewCustomer(tag);
            // Only code -2 is reserved, for DNI/tag. A benefit for any other document has no code
            // to use.
            _campaigns.ValidateReservePromotionalCode(tag + "-2", "DNI", tag);

            // Document tag+"X" reserved nothing, so no benefit is granted and no points are added.
            Assert.False(_campaigns.AddBenefit(campaign, customer.Id, "DNI", tag + "X", 40, "no code"));
            Assert.True(_campaigns.AddBenefit(campaign, customer.Id, "DNI", tag, 40, "Spring code"));
            // The reserved code is used by the first benefit, so a repeat for the same document is
            // refused. The points stay at 40.
            Assert.False(_campaigns.AddBenefit(campaign, customer.Id, "DNI", tag, 40, "twice"));
            Assert.Equal(40, _customers.GetCustomer(customer.Id).Points);
            Assert.Equal("Spring code", _customers.GetCustomerPoingLog(customer.Id).Single().Note);

            // All three chances share one Chance worth 3.
            var chance = new Chance { Article = new Article { Name = tag }, Amount = 3 };
            var day = new DateTimeOffset(2024, 5, 1, 0, 0, 0, TimeSpan.Zero);
            _ctx.Add(new CustomerPromotion { CustomerId = customer.Id, PromotionId = 1, ActivatedDate = day });
            _ctx.Add(new CustomerChance { CustomerId = customer.Id, Chance = chance, ActivatedDate = day.AddDays(1) });
            // ExchangeId 7 marks this chance as taken in an exchange, so it is left out of the
            // gift list.
            _ctx.Add(new CustomerChance { CustomerId = customer.Id, Chance = chance, ActivatedDate = day, ExchangeId = 7 });
            // This chance has an InvalidatedDate. It still appears among the gifts (day-1) but
            // adds nothing to ChancesWon.
            _ctx.Add(new CustomerChance { CustomerId = customer.Id, Chance = chance, ActivatedDate = day.AddDays(-1), InvalidatedDate = day });
            _ctx.SaveChanges();

            CustomerBenefitsDto benefits = _campaigns.GetCustomerBenefits(customer.Id);
            // Gifts: the promotion and the chances not taken in an exchange, newest first; the
            // chances won count those not invalidated.
            Assert.Equal(new[] { day.AddDays(1), day, day.AddDays(-1) }, benefits.CustomerPromotions.Select(g => g.ActivatedDate.Value));
            // Index 1 is the promotion dated `day`, which sits between the day+1 and day-1
            // chances.
            Assert.NotNull(benefits.CustomerPromotions.ElementAt(1).CustomerPromotionId);
            // 6 = 3 (day+1 chance) + 3 (exchanged chance). The invalidated chance is not counted.
            Assert.Equal(6, benefits.ChancesWon);
            Assert.False(benefits.SecondaryGift);
        }

        [Fact]
        public void ChancesOfArticlesAndTheirExchange()
        {
            string tag = StartFixture.NewCode("K");
            CustomerDto customer = NewCustomer(tag);
            // The office where the customer was registered also serves as the office for the
            // exchange and its invalidation.
            Guid office = customer.RegisterById;
            var article = new Article { Name = tag };
            _ctx.Add(new Chance { Article = article, Amount = 5 });
            // The option costs 30 points and is valid from yesterday to tomorrow, so today falls
            // inside its window. Its single group holds the seeded article.
            var option = new ExchangeOption
            {
                Name = tag, Points = 30, ActivatedDate = DateTimeOffset.UtcNow, ValidSinceDate = DateTime.Today.AddDays(-1), ValidToDate = DateTime.Today.AddDays(1),
                Groups = new List<ExchangeOptionGroup> { new ExchangeOptionGroup { Amount = 1, Details = new List<ExchangeOptionDetail> { new ExchangeOptionDetail { Article = article } } } }
            };
            _ctx.Add(option);
            _ctx.SaveChanges();

            ChanceDto chance = _campaigns.GetChanceByArticleId(article.Id);
            Assert.Equal(5, chance.Amount);
            Assert.Equal(tag, chance.Article.Name);
            Assert.Contains(_campaigns.GetChanceExchangeList().Exchanges, e => e.Id == option.Id && e.Points == 30);

            // Not enough points: the exchange service refuses it.
            Assert.Equal("InsufficientPoints", Assert.Throws<BusinessRulesException>(() => _campaigns.DoChancesExchange(customer.Id, office, option.Id)).Code);
            // The customer starts with 0 points, as the failed exchange shows. 100 points leave
            // 100 - 30 = 70 after the exchange.
            _customers.AddGiftPointsToCustomer(customer.Id, "Manual", 100);
            ChanceExchangeDto exchange = _campaigns.DoChancesExchange(customer.Id, office, option.Id);
            Assert.Equal(30, exchange.Points);
            // Chances equals the 5 from the article's Chance.Amount.
            Assert.Equal(5, exchange.Chances);
            Assert.Equal(70, _customers.GetCustomer(customer.Id).Points);
            // The chances taken count as won, but are no gift.
            CustomerBenefitsDto benefits = _campaigns.GetCustomerBenefits(customer.Id);
            Assert.Equal(5, benefits.ChancesWon);
            Assert.Empty(benefits.CustomerPromotions);
            // Invalidating the exchange gives the points back and takes the chances away.
            _start.Resolve<ISaleProviderApplicationService>().InvalidateExchange(exchange.Id, "DNI", tag, office);
            // After invalidation the 5 exchanged chances no longer count, so ChancesWon falls back
            // to 0.
            Assert.Equal(0, _campaigns.GetCustomerBenefits(customer.Id).ChancesWon);
        }
    }
}
