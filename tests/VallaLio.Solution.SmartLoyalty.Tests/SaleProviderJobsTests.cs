/*
 * Drives the point-of-sale provider service and its management counterpart end to end: identifying
 * customers by card or document, subscriptions and card changes, data updates, sales and exchanges
 * with their invalidation, and the article, promotion and exchange-option lists. Each instance
 * gets a new tag and a branch office with its own franchise group, so tests do not see each
 * other's data. Products and exchange options are written straight to the data context and saved
 * at once, while customers and promotions go through their application services. Card numbers
 * follow the form tag + "-n", and the customer helper's first card is tag + "-1".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VallaLio.Business.Membership.Service.UserManagement;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Seed.NLayer.Exception;
using VallaLio.Solution.SmartLoyalty.Domain.CardContext;
using VallaLio.Solution.SmartLoyalty.Domain.CustomerContext;
using VallaLio.Solution.SmartLoyalty.Domain.ExchangeOptionContext;
using VallaLio.Solution.SmartLoyalty.Domain.FranchiseContext;
using VallaLio.Solution.SmartLoyalty.Domain.ProductContext;
using VallaLio.Solution.SmartLoyalty.Service;
using VallaLio.Solution.SmartLoyalty.Service.CustomerContext;
using VallaLio.Solution.SmartLoyalty.Service.PromotionContext;
using VallaLio.Solution.SmartLoyalty.Service.SaleProviderContext;
using Xunit;

namespace VallaLio.Solution.SmartLoyalty.Tests
{
    [Collection("Start")]
    public class SaleProviderJobsTests
    {
        /// <summary>
        /// A fixed UTC−3 zone, serialized for the promotion and exchange-option queries that take a
        /// time zone.
        /// </summary>
        private static readonly string Zone = TimeZoneInfo.CreateCustomTimeZone("Pos", TimeSpan.FromHours(-3), "Pos", "Pos").ToSerializedString();
        private readonly ISaleProviderApplicationService _pos;
        private readonly ISaleManagementProviderApplicationService _management;
        private readonly ICustomerApplicationService _customers;
        private readonly IPromotionApplicationService _promotions;
        private readonly IUserManagementApplicationService _users;
        private readonly IDataContext _ctx;
        /// <summary>
        /// xUnit creates one instance for each test, so every test gets its own tag.
        /// </summary>
        private readonly string _tag = StartFixture.NewCode("S");
        private readonly BranchOffice _office;

        public SaleProviderJobsTests(StartFixture start)
        {
            _pos = start.Resolve<ISaleProviderApplicationService>();
            _management = start.Resolve<ISaleManagementProviderApplicationService>();
            _customers = start.Resolve<ICustomerApplicationService>();
            _promotions = start.Resolve<IPromotionApplicationService>();
            _users = start.Resolve<IUserManagementApplicationService>();
            _ctx = start.Container.Resolve<IDataContext>(SmartLoyaltyStart.ContextName);
            // The franchise group is created through the navigation property and saved along with
            // the office.
            _office = new BranchOffice { Code = _tag, Name = _tag, ActivatedDate = DateTimeOffset.UtcNow, FranchiseGroup = new FranchiseGroup { Code = _tag, Name = "Group " + _tag } };
            Add(_office);
        }

        /// <summary>
        /// Saves immediately so that the following calls can use the store-generated ids.
        /// </summary>
        private T Add<T>(T entity) where T : class
        {
            _ctx.Add(entity);
            _ctx.SaveChanges();
            return entity;
        }

        /// <summary>
        /// Registers the customer at this office with document "DNI" and the given serie; the tests
        /// later find them by card tag + "-1".
        /// </summary>
        private CustomerDto NewCustomer(string serie)
        {
            return CustomerJobsTests.NewCustomer(_customers, serie, _office.Id);
        }

        private Product NewProduct(int points)
        {
            return Add(new Product { Name = _tag, Points = points, WeightGrams = 100 });
        }

        /// <summary>A promotion of the office in force all day from yesterday to tomorrow, added and activated through its service.</summary>
        private PromotionDto NewPromotion(int points, int? enabledForCustomer = null, Guid? customerId = null)
        {
            // ValidToMinute 1440 is 24 × 60, the end of the day, and all seven weekdays are
            // enabled. The promotion applies to this office only; a customerId restricts it to one
            // customer, and enabledForCustomer is the number of uses the customer is expected to
            // see as AmountForSale.
            var promotion = _promotions.AddPromotion(new PromotionDto
            {
                Name = _tag, Points = points, EnabledForCustomer = enabledForCustomer,
                ValidSinceDate = DateTime.Today.AddDays(-1), ValidToDate = DateTime.Today.AddDays(1), ValidToMinute = 1440,
                Monday = true, Tuesday = true, Wednesday = true, Thursday = true, Friday = true, Saturday = true, Sunday = true,
                PromotionApplyFranchises = new List<PromotionApplyFranchiseDto> { new PromotionApplyFranchiseDto { BranchOfficeId = _office.Id } },
                PromotionApplyCustomers = customerId == null ? null : new List<PromotionApplyCustomerDto> { new PromotionApplyCustomerDto { CustomerId = customerId.Value } }
            });
            // Each promotion is activated right after it is added, and the tests expect it in the
            // active lists.
            _promotions.ActivatePromotion(promotion);
            return promotion;
        }

        /// <summary>
        /// An id of 0 lets the store assign one; passing activated as false leaves ActivatedDate
        /// null, which the exchange refuses as "ExchangeOptionNotActive".
        /// </summary>
        private ExchangeOption NewOption(int points, bool activated = true, int id = 0)
        {
            return Add(new ExchangeOption
            {
                Id = id, Name = _tag, Points = points, ActivatedDate = activated ? DateTimeOffset.UtcNow : (DateTimeOffset?)null,
                ValidSinceDate = DateTime.Today.AddDays(-1), ValidToDate = DateTime.Today.AddDays(1), Groups = new List<ExchangeOptionGroup>()
            });
        }

        /// <summary>
        /// The buyer is identified either by card number or by customer card id; the sale is paid
        /// in cash at this office.
        /// </summary>
        private SaleProviderSaleResponse Sell(string cardNumber, Guid? customerCardId, params SaleProviderSaleDetailDto[] detail)
        {
            return _pos.AddSale(new SaleProviderSaleDto { CardNumber = cardNumber, CustomerCardId = customerCardId, PaymentTypeCode = "Cash", Detail = detail.ToList() }, _office.Id);
        }

        /// <summary>
        /// Exchanges one unit of a new zero-point product; the fresh line id ties the detail to the
        /// option.
        /// </summary>
        private SaleProviderExchangeResponse Exchange(CustomerDto customer, ExchangeOption option)
        {
            var line = Guid.NewGuid();
            return _pos.AddExchange(new SaleProviderExchangeDto
            {
                CustomerId = customer.Id,
                Detail = new List<SaleProviderExchangeDetailDto> { new SaleProviderExchangeDetailDto { Amount = 1, ArticleId = NewProduct(0).Id, ExchangeExchangeOptionId = line, ExchangeOptionId = option.Id } }
            }, _office.Id);
        }

        /// <summary>
        /// Assert.Throws requires exactly BusinessRulesException, and this returns its Code for
        /// comparison.
        /// </summary>
        private static string Refusal(Action job)
        {
            return Assert.Throws<BusinessRulesException>(job).Code;
        }

        [Fact]
        public void IdentifiesCustomersByCardAndDocumentWithTheirPromotions()
        {
            CustomerDto ana = NewCustomer(_tag);
            // The exclusive promotion allows two uses, for this customer only; the second
            // promotion applies to everyone at the office.
            PromotionDto exclusive = NewPromotion(5, 2, ana.Id);
            NewPromotion(5);

            SaleProviderCustomerResponse byCard = _pos.GetCustomer(_tag + "-1", _office.Id);
            Assert.Equal(ana.Id, byCard.Customer.Id);
            Assert.True(byCard.Customer.IsLoyalHere);
            // A newly registered customer has one pending "VerifyEmail" notification.
            Assert.Equal("VerifyEmail", byCard.Notifications.Single().NotificationTypeCode);
            Assert.Equal(_tag + "-1", _pos.GetCustomer("DNI", _tag, _office.Id).CurrentCard.Number);

            var withPromotions = _pos.GetCustomerAndPromotionList(null, null, _tag + "-1", Zone, _office.Id);
            Assert.Equal(_tag, withPromotions.UidSerie);
            Assert.Equal(2, withPromotions.Promotions.Single().AmountForSale);
            Assert.Equal(exclusive.Id, _pos.QueryActiveCustomerPromotion(ana.Id, Zone, _office.Id).Promotions.Single().Id);
            // A sale line under the exclusive promotion uses one of its two uses, so AmountForSale
            // drops from 2 to 1.
            Sell(null, ana.ActiveCard.Id, new SaleProviderSaleDetailDto { ArticleId = NewProduct(1).Id, Amount = 1, SalePromotionId = Guid.NewGuid(), PromotionId = exclusive.Id });
            Assert.Equal(1, _pos.GetCustomerAndPromotionList(null, null, _tag + "-1", Zone, _office.Id).Promotions.Single().AmountForSale);

            Assert.Equal("CardNotExists", Refusal(() => _pos.GetCustomer(_tag + "-X", _office.Id)));
            Assert.Equal("CustomerNotExists", Refusal(() => _pos.GetCustomer("DNI", _tag + "X", _office.Id)));
            // Deactivating the card directly in the store makes the next lookup by card fail with
            // "DeactivatedCard".
            _ctx.Query<Card>().Single(c => c.Number == _tag + "-1").DeactivatedDate = DateTimeOffset.UtcNow;
            _ctx.SaveChanges();
            Assert.Equal("DeactivatedCard", Refusal(() => _pos.GetCustomer(_tag + "-1", _office.Id)));
        }

        [Fact]
        public void SubscribesIssuesTokensAndCardsFollowingTheBranches()
        {
            // Subscribing an unknown document creates a pending customer on card tag + "-1" and
            // returns a 6-character token.
            SaleProviderActivateCardResponse subscribed = _pos.NewSubscription(_tag + "-1", "DNI", _tag, _office.Id);
            Assert.Equal(6, subscribed.TokenIdentity.Length);
            Assert.True(_pos.GetCustomer(_tag + "-1", _office.Id).Pending);
            Assert.Equal("PendingCustomerExists", Refusal(() => _pos.NewSubscription(_tag + "-2", "DNI", _tag, _office.Id)));
            // A new token for the same card and document refers to the same card.
            Assert.Equal(subscribed.CardId, _pos.NewTokenIdentity(_tag + "-1", "DNI", _tag, _office.Id).CardId);

            // For a pending customer, NewCard and ActivateCard each replace the current card and
            // report the card they replace; a document with no subscription is refused.
            SaleProviderActivateCardResponse newCard = _pos.NewCard(_tag + "-2", "DNI", _tag, _office.Id);
            Assert.Equal(_tag + "-1", newCard.PreviousCard.Number);
            Assert.Equal("NotYetSubscribed", Refusal(() => _pos.NewCard(_tag + "-3", "DNI", _tag + "X", _office.Id)));
            Assert.Equal(_tag + "-2", _pos.ActivateCard(_tag + "-3", "DNI", _tag, _office.Id).PreviousCard.Number);

            // Once the pending customer's personal data is recorded, a new subscription fails with
            // a different code, and ActivateCustomer turns the pending customer into a customer.
            _customers.AddCustomerPendingAffiliate(new CustomerPendingAffiliateDto { UidCode = "DNI", UidSerie = _tag, FirstName = "Eva", Email = "eva@example.com" }, 1);
            Assert.Equal("PendingCustomerExistsAndDataInVigency", Refusal(() => _pos.NewSubscription(_tag + "-4", "DNI", _tag, _office.Id)));
            SaleProviderActivateCardResponse activated = _pos.ActivateCustomer(_tag + "-3", "DNI", _tag, _office.Id);
            Assert.Equal(50, activated.Customer.Points);
            Assert.Equal("CustomerExists", Refusal(() => _pos.NewSubscription(_tag + "-4", "DNI", _tag, _office.Id)));
            Assert.Equal("PendingCustomerNotExists", Refusal(() => _pos.ActivateCustomer(_tag + "-4", "DNI", _tag, _office.Id)));

            // For an active customer, ActivateCard moves the customer from tag + "-3" to tag +
            // "-4".
            SaleProviderActivateCardResponse customerCard = _pos.ActivateCard(_tag + "-4", "DNI", _tag, _office.Id);
            Assert.Equal(_tag + "-3", customerCard.PreviousCard.Number);
            Assert.Equal(_tag + "-4", _pos.GetCustomer("DNI", _tag, _office.Id).CurrentCard.Number);
            Assert.Equal("CardAlreadyAssigned", Refusal(() => _pos.NewTokenIdentity(_tag + "-4", "DNI", _tag, _office.Id)));
            var user = _users.GetUser(_ctx.Query<Customer>().Single(c => c.Id == activated.Customer.Id).UserId);
            // Recording a login on the customer's user makes another token request fail with
            // "CustomerAllReadyActive".
            user.LastLoginDate = DateTimeOffset.UtcNow;
            _users.ModifyUser(user);
            Assert.Equal("CustomerAllReadyActive", Refusal(() => _pos.NewTokenIdentity(_tag + "-5", "DNI", _tag, _office.Id)));
        }

        [Fact]
        public void UpdatesDataGivesRecoveryCodesAndValidatesTheBranchOffice()
        {
            CustomerDto ana = NewCustomer(_tag);
            // The notification and the Email attribute are both sent for the new customer;
            // afterwards the email is changed and the "VerifyEmail" notification is gone.
            _pos.UpdateData(
                new List<SaleProviderNotificationDto> { new SaleProviderNotificationDto { Id = Guid.NewGuid(), EntityTypeCode = "Customer", NotificationTypeCode = "VerifyEmail", EntityId = ana.Id.ToString() } },
                new List<SaleProviderUpdateDataDto> { new SaleProviderUpdateDataDto { AttributeTypeCode = "Email", EntityTypeCode = "Customer", EntityId = ana.Id.ToString(), Data = "ana@example.com" } },
                _office.Id);
            Assert.Equal("ana@example.com", _customers.GetCustomer(ana.Id).Person.Email);
            Assert.Empty(_pos.GetCustomer(_tag + "-1", _office.Id).Notifications);

            var code = _pos.NewRecoveryCodeOfAccount(_tag + "-1", "DNI", _tag, _office.Id, "u1", "User");
            Assert.Matches("^[0-9]{6}$", code.RecoveryCode);

            var office = _pos.ValidateBranchOffice(_office.Id, _tag, _office.FranchiseGroupId, _tag).BranchOffice;
            Assert.Equal("Group " + _tag, office.FranchiseGroupName);
            // The office was created without ManualExchangeEnabled, so it comes back null.
            Assert.Null(office.ManualExchangeEnabled);
            // A franchise group id and code that do not match the office make validation throw.
            Assert.Throws<BusinessRulesException>(() => _pos.ValidateBranchOffice(_office.Id, _tag, Guid.NewGuid(), _tag + "X"));
            Assert.Equal(_tag, _management.ValidateBranchOffice(_office.Id, _tag, _office.FranchiseGroupId, _tag).BranchOffice.Code);
            Assert.Equal(_office.Id, _management.QueryBranchOfficeByFranchiseGroup(_office.FranchiseGroupId).BranchOffices.Single().Id);
        }

        [Fact]
        public void SaleEarnsPointsOfItsLinesAndPromotionsAndInvalidationTakesThemBack()
        {
            CustomerDto ana = NewCustomer(_tag);
            Product coffee = NewProduct(10);
            PromotionDto combo = NewPromotion(25);
            var salePromotion = Guid.NewGuid();

            // The two lines that share salePromotion make up a single use of the combo: the plain
            // line earns 3 × 10 = 30, the combo adds 25 and its own lines add no product points,
            // for 55 in total.
            SaleProviderSaleResponse sale = Sell(null, ana.ActiveCard.Id,
                new SaleProviderSaleDetailDto { ArticleId = coffee.Id, Amount = 3 },
                new SaleProviderSaleDetailDto { ArticleId = coffee.Id, Amount = 2, SalePromotionId = salePromotion, PromotionId = combo.Id },
                new SaleProviderSaleDetailDto { ArticleId = coffee.Id, Amount = 1, SalePromotionId = salePromotion, PromotionId = combo.Id });
            Assert.Equal(3 * 10 + 25, sale.Points);
            Assert.Equal(55, sale.CustomerPoints);
            Assert.Null(sale.ComunicationData);
            Assert.Equal(combo.Id, sale.Sale.Detail.Last().PromotionId);
            // The two combo lines count as one sale of the promotion.
            Assert.Equal(1, _pos.GetCountSalePromotion(combo.Id));
            Assert.Equal(55, _customers.GetCustomerMovements(ana.Id, 10).Movements.Single().Points);

            SaleProviderInvalidateSaleResponse invalidated = _pos.InvalidateSale(sale.Id, "DNI", _tag, _office.Id);
            Assert.Equal(0, invalidated.CustomerPoints);
            Assert.Equal("SaleAlreadyInvalidated", Refusal(() => _pos.InvalidateSale(sale.Id, "DNI", _tag, _office.Id)));
            // With a document that does not match the sale's customer, the sale is reported as not
            // existing.
            Assert.Equal("SaleNotExists", Refusal(() => _pos.InvalidateSale(sale.Id, "DNI", _tag + "X", _office.Id)));
        }

        [Fact]
        public void SaleOfAPendingCardHoldsItsPointsWithTheSignUpMessage()
        {
            _pos.NewSubscription(_tag + "-1", "DNI", _tag, _office.Id);
            // The card is still pending, so the 2 × 7 = 14 points are held against the pending
            // document instead of a customer balance, and a sign-up message is returned.
            SaleProviderSaleResponse sale = Sell(_tag + "-1", null, new SaleProviderSaleDetailDto { ArticleId = NewProduct(7).Id, Amount = 2 });

            Assert.Equal(14, sale.Points);
            Assert.Equal(0, sale.CustomerPoints);
            Assert.StartsWith("Complete your sign-up", sale.ComunicationData.ViewData);
            Assert.Equal(14, _customers.GetPendingCustomerMovements("DNI", _tag, null).Points);
            // An unknown card number is refused before the missing detail lines come into play.
            Assert.Equal("CardNotExists", Refusal(() => Sell(_tag + "-X", null)));

            _pos.InvalidateSale(sale.Id, "DNI", _tag, _office.Id);
            // Invalidating the sale removes the held points from the pending document.
            Assert.Equal(0, _customers.GetPendingCustomerMovements("DNI", _tag, null).Points);
        }

        [Fact]
        public void ExchangeSpendsPointsOfActiveOptionsAndInvalidationGivesThemBack()
        {
            CustomerDto ana = NewCustomer(_tag);
            // The sale gives the customer 50 points, enough for one 40-point exchange.
            Sell(null, ana.ActiveCard.Id, new SaleProviderSaleDetailDto { ArticleId = NewProduct(50).Id, Amount = 1 });
            ExchangeOption mug = NewOption(40);

            // 50 − 40 leaves 10 points, so a second exchange of the same option fails with
            // "InsufficientPoints".
            SaleProviderExchangeResponse exchange = Exchange(ana, mug);
            Assert.Equal(40, exchange.Points);
            Assert.Equal(10, exchange.CustomerPoints);
            Assert.Equal(mug.Id, exchange.Exchange.Detail.Single().ExchangeOptionId);
            Assert.Equal("InsufficientPoints", Refusal(() => Exchange(ana, mug)));
            Assert.Equal("ExchangeOptionNotActive", Refusal(() => Exchange(ana, NewOption(1, false))));

            SaleProviderInvalidateExchangeResponse invalidated = _pos.InvalidateExchange(exchange.Id, "DNI", _tag, _office.Id);
            // Invalidating the exchange gives back the 40 points, which restores the balance of
            // 50.
            Assert.Equal(50, invalidated.CustomerPoints);
            Assert.Equal("ExchangeAlreadyInvalidated", Refusal(() => _pos.InvalidateExchange(exchange.Id, "DNI", _tag, _office.Id)));
        }

        [Fact]
        public void ListsArticlesPromotionsAndExchangeOptionsForThePointOfSale()
        {
            Product coffee = NewProduct(10);
            PromotionDto combo = NewPromotion(25);
            ExchangeOption mug = NewOption(40);
            // An active option with the fixed id 99999 is expected to be absent from all three
            // option lists below.
            ExchangeOption excluded = NewOption(40, true, 99999);

            Assert.Equal(10, _pos.GetArticle(coffee.Id, _office.Id).Article.Points);
            Assert.Equal("ProductNotExists", Refusal(() => _pos.GetArticle(-1, _office.Id)));
            Assert.Contains(_pos.QueryAvailableArticle(_office.Id).Articles, a => a.Id == coffee.Id);
            Assert.Equal(coffee.Name, _management.GetArticle(coffee.Id, _office.FranchiseGroupId).Article.Name);
            Assert.Contains(_management.QueryAvailableArticle(_office.FranchiseGroupId).Articles, a => a.Id == coffee.Id);

            SaleProviderPromotionListResponse active = _pos.QueryActivePromotion(Zone, _office.Id);
            Assert.Equal(new[] { combo.Id }, active.Promotions.Select(p => p.Id));
            Assert.InRange(active.ValidTo, DateTimeOffset.UtcNow.AddMinutes(-1), DateTimeOffset.UtcNow.AddHours(6).AddMinutes(1));
            Assert.Equal(DateTime.Today.AddDays(2), _pos.QueryAvailablePromotion(Zone, _office.Id).Promotions.Single().ValidToDate);
            Assert.Contains(_management.QueryAvailablePromotion(Zone, _office.Id).Promotions, p => p.Id == combo.Id);
            Assert.Empty(_pos.QueryActiveCustomerPromotion("DNI", _tag, Zone, _office.Id).Promotions);

            // The two provider lists and the management list are expected to agree for both
            // options.
            foreach (var options in new[] { _pos.QueryActiveExchangeOption(Zone, _office.Id), _pos.QueryAvailableExchangeOption(Zone, _office.Id), _management.QueryAvailableExchangeOption(Zone, _office.Id) })
            {
                Assert.Contains(options.ExchangeOptions, o => o.Id == mug.Id);
                Assert.DoesNotContain(options.ExchangeOptions, o => o.Id == excluded.Id);
            }
        }
    }
}
