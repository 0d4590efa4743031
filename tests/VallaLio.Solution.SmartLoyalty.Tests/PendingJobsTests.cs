/*
 * Exercises the pending-affiliate side of the customer application service: pending sign-ups with
 * a vigency in days, pending cards, held points and pending movements, account recovery requests,
 * recovery codes, and unsubscriptions. Each test takes a unique tag from StartFixture.NewCode and
 * uses it as the uid serie and as the stem of card numbers, so tests sharing the store do not
 * meet. Branch offices and full customers come from CustomerJobsTests helpers. Rows the service
 * cannot add are written through Context().
 */
using System;
using System.Linq;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Seed.NLayer.Exception;
using VallaLio.Solution.SmartLoyalty.Domain.CardContext;
using VallaLio.Solution.SmartLoyalty.Domain.CustomerContext;
using VallaLio.Solution.SmartLoyalty.Domain.SaleContext;
using VallaLio.Solution.SmartLoyalty.Service;
using VallaLio.Solution.SmartLoyalty.Service.CustomerContext;
using Xunit;

namespace VallaLio.Solution.SmartLoyalty.Tests
{
    /// <summary>
    /// Shares the StartFixture instance of the "Start" collection, with no parallel runs inside it.
    /// </summary>
    [Collection("Start")]
    public class PendingJobsTests
    {
        private readonly StartFixture _start;
        private readonly ICustomerApplicationService _customers;

        public PendingJobsTests(StartFixture start)
        {
            _start = start;
            _customers = start.Resolve<ICustomerApplicationService>();
        }

        /// <summary>
        /// Each call resolves a context registered under SmartLoyaltyStart.ContextName. Tests use
        /// it to insert a pending sale and to read a stored recovery code as written.
        /// </summary>
        private IDataContext Context() => _start.Container.Resolve<IDataContext>(SmartLoyaltyStart.ContextName);

        private CustomerCardPendingDto NewPendingCard(string uidSerie, string cardNumber, Guid office)
        {
            // Every pending card starts with 5 gift points, which later assertions compare
            // against.
            return _customers.AddCustomerCardPending(new CustomerCardPendingDto { CardNumber = cardNumber, UidCode = "DNI", UidSerie = uidSerie, BranchOfficeId = office, GiftPoints = 5 });
        }

        [Fact]
        public void PendingSignUpsAndTheirVigency()
        {
            string tag = StartFixture.NewCode("P");
            var info = new CustomerPendingAffiliateDto { UidCode = "DNI", UidSerie = tag, FirstName = "Eva", Email = "eva@example.com" };
            CustomerPendingAffiliateDto added = _customers.AddCustomerPendingAffiliate(info, 1);
            Assert.Equal("Eva", _customers.GetCustomerPendingAffiliateByUid("DNI", tag).FirstName);
            // A vigency of 1 day keeps the data in force, so verifying returns the same record.
            Assert.Equal(added.Id, _customers.VerifyCustomerPendingAffiliate("DNI", tag, 1).Id);
            // Adding the same uid again while its data is still in force is refused.
            Assert.Equal("PendingCustomerExistsAndDataInVigency", Assert.Throws<BusinessRulesException>(() => _customers.AddCustomerPendingAffiliate(info, 1)).Code);

            added.UidSerie = tag + "2";
            added.FirstName = "Eve";
            // The serie changes too, so the record moves: the old serie no longer finds anything,
            // as the next line checks.
            Assert.Equal("Eve", _customers.ModifyCustomerPengindAffiliate(added, 1).FirstName);
            Assert.Null(_customers.GetCustomerPendingAffiliateByUid("DNI", tag));

            // With a vigency of -1 day the data is already out of force.
            Assert.Null(_customers.VerifyCustomerPendingAffiliate("DNI", tag + "2", -1));
            // The same expired vigency that makes Verify return null makes Modify throw.
            Assert.Equal("PendingCustomerDataExpired", Assert.Throws<BusinessRulesException>(() => _customers.ModifyCustomerPengindAffiliate(added, -1)).Code);
            info.UidSerie = tag + "2";
            // Adding over expired data does not throw. It creates a record with a new Id.
            CustomerPendingAffiliateDto replaced = _customers.AddCustomerPendingAffiliate(info, -1);
            Assert.NotEqual(added.Id, replaced.Id);

            Assert.True(_customers.DeleteCustomerPendingAffiliate(replaced.Id));
            // A second delete of the same Id returns false instead of throwing.
            Assert.False(_customers.DeleteCustomerPendingAffiliate(replaced.Id));
            Assert.Null(_customers.GetCustomerPendingAffiliateByUid("DNI", tag + "2"));
        }

        [Fact]
        public void PendingCardsFixGiftPointsDeactivateAndExchange()
        {
            string tag = StartFixture.NewCode("P");
            Guid office = CustomerJobsTests.NewBranchOffice(_start, tag).Id;
            Assert.Equal(5, NewPendingCard(tag, tag + "-1", office).GiftPoints);
            NewPendingCard(tag, tag + "-2", office);

            // Both cards share one uid. "First" and "last" follow the order in which they were
            // added, so plain lookups by uid give "-2".
            Assert.Equal(tag + "-1", _customers.GetFirstPendingCard("DNI", tag).Number);
            Assert.Equal(tag + "-2", _customers.GetLastPendingCard("DNI", tag).Number);
            Assert.Equal(tag + "-2", _customers.GetPendingCard("DNI", tag).Number);
            Assert.Equal(tag + "-2", _customers.GetPengindCardByNewestSecutiryCode("DNI", tag).Number);
            Assert.Equal(5, _customers.GetPendingCard(tag + "-1").GiftPoints);
            // An unknown card number gives null.
            Assert.Null(_customers.GetPendingCard(tag + "-9"));

            Assert.True(_customers.ModifyGiftPointsInCardPending(new CardDto { Number = tag + "-1", GiftPoints = 40 }));
            Assert.Equal(40, _customers.GetPendingCard(tag + "-1").GiftPoints);
            // Changing gift points on an unknown card returns false.
            Assert.False(_customers.ModifyGiftPointsInCardPending(new CardDto { Number = tag + "-9", GiftPoints = 1 }));

            // Moves card "-2" to the uid serie tag+"F", so a lookup by that new uid finds it.
            FixPendingCardDto fixedCard = _customers.ModifyUidInCardPending(new FixPendingCardDto { CardNumber = tag + "-2", UidCode = "DNI", UidSerie = tag + "F" });
            Assert.Equal(tag + "F", fixedCard.UidSerie);
            Assert.Equal(tag + "-2", _customers.GetPendingCard("DNI", tag + "F").Number);

            Assert.True(_customers.DeactivateCustomerPendingCard(new CardDto { Number = tag + "-1", DeactivateNote = "lost" }));
            // Deactivation is recorded as a DeactivatedDate on the pending card.
            Assert.NotNull(_customers.GetPendingCard(tag + "-1").DeactivatedDate);

            // Once the holder of "-2" is a customer, the pending card is closed and the card can exchange.
            CustomerJobsTests.NewCustomer(_customers, tag + "F", office);
            // Gives the new customer the card number "-2" that is still pending under the same
            // uid.
            _customers.AddCustomerCard(_customers.GetCustomer("DNI", tag + "F").Id, new CardDto { Number = tag + "-2" });
            Assert.Equal("PendingCardAlreadyAffiliated", Assert.Throws<BusinessRulesException>(
                () => _customers.ModifyUidInCardPending(new FixPendingCardDto { CardNumber = tag + "-2", UidCode = "DNI", UidSerie = tag })).Code);
            // A pending card cannot be opened for a uid that is already a customer.
            Assert.Equal("CustomerExists", Assert.Throws<BusinessRulesException>(() => NewPendingCard(tag + "F", tag + "-3", office)).Code);
            // Exchange is only activated when the uid given matches the card's current holder, so
            // the old serie fails and tag+"F" succeeds.
            Assert.False(_customers.ActivateCardForExchange(tag + "-2", "DNI", tag));
            Assert.True(_customers.ActivateCardForExchange(tag + "-2", "DNI", tag + "F"));
            Assert.True(_customers.GetCardInfo(tag + "-2").ExchangeActivated);
        }

        [Fact]
        public void HeldPointsPendingMovementsAndFirstSale()
        {
            string tag = StartFixture.NewCode("P");
            Guid office = CustomerJobsTests.NewBranchOffice(_start, tag).Id;
            CustomerCardPendingDto card = NewPendingCard(tag, tag + "-1", office);
            var day = new DateTimeOffset(2024, 5, 1, 0, 0, 0, TimeSpan.Zero);

            // The first points are matched to the pending card by card number, the second directly
            // by its Id, so both ways are covered.
            CardPendingAffiliatePointsDto held = _customers.AddCardPendingAffiliatePoints(new CardPendingAffiliatePointsDto { CardNumber = tag + "-1", Points = 15, LogDate = day });
            _customers.AddCardPendingAffiliatePoints(new CardPendingAffiliatePointsDto { CardPendingAffiliateId = card.Id, Points = 7, LogDate = day.AddDays(2) });
            var filter = new FilterInfo { Spec = "CardPendingAffiliateId", Value = card.Id.ToString() };
            // With no Direction set, the Points sort is expected to be ascending: 7 before 15.
            Assert.Equal(new[] { 7, 15 }, _customers.QueryCardPendingAffiliatePoints(0, 10, new[] { new SortInfo { Field = "Points" } }, filter).Select(p => p.Points));
            // Invalidating the 15 held points keeps them out of the totals checked further down.
            Assert.NotNull(_customers.InvalidateCardPendingAffiliatePoints(held).InvalidatedDate);

            var ctx = Context();
            // The pending sale is inserted directly, one day after the base day, with 20 points.
            // The card is loaded from the same context so it is attached, not added as a new row.
            ctx.Add(new SalePendingAffiliate
            {
                Sale = new Sale { SaleDate = day.AddDays(1), BranchOfficeId = office },
                CardPendingAffiliate = ctx.Query<CardPendingAffiliate>().Single(p => p.Id == card.Id),
                Points = 20
            });
            ctx.SaveChanges();

            CustomerMovementsDto movements = _customers.GetPendingCustomerMovements("DNI", tag, null);
            // 27 = 7 held points + 20 sale points. The invalidated 15 are left out.
            Assert.Equal(27, movements.Points);
            // The list runs newest first: the 7 points on day +2 come before the sale on day +1.
            Assert.Equal(new[] { 7, 20 }, movements.Movements.Select(m => m.Points));
            // With 1 as the last argument only the newest movement, 7, comes back, while null
            // returned both.
            Assert.Equal(new[] { 7 }, _customers.GetPendingCustomerMovements("DNI", tag, 1).Movements.Select(m => m.Points));
            // The range runs from the base day to day +1 and takes the sale dated exactly day +1,
            // so its end is inclusive. The points on day +2 fall outside.
            Assert.Equal(new[] { 20 }, _customers.GetPendingCustomerMovementsByDate("DNI", tag, day.UtcDateTime, day.UtcDateTime.AddDays(1)).Movements.Select(m => m.Points));
            CustomerFirstPendingSaleDto sale = _customers.GetFirstSale("DNI", tag);
            Assert.Equal(tag + "-1", sale.CardNumber);
            // The sale Id from GetFirstSale, with the "Sale" type, picks out just that movement.
            Assert.Equal(new[] { 20 }, _customers.GetPendingCustomerMovementsByCode("DNI", tag, sale.SaleId.ToString(), "Sale").Movements.Select(m => m.Points));
        }

        [Fact]
        public void AccountRecoveryRequestStates()
        {
            string tag = StartFixture.NewCode("P");
            Guid office = CustomerJobsTests.NewBranchOffice(_start, tag).Id;
            CustomerDto customer = CustomerJobsTests.NewCustomer(_customers, tag, office);
            // An unknown card number gives null rather than a request.
            Assert.Null(_customers.AddCustomerAccountRecovery(new CustomerAccountRecoveryDto(), tag + "-9"));

            // The request uses card tag+"-1", which this test treats as the card NewCustomer gives
            // the customer. It is expected to resolve to that customer.
            CustomerAccountRecoveryDto request = _customers.AddCustomerAccountRecovery(new CustomerAccountRecoveryDto { UidCode = "DNI", UidSerie = tag, Email = "new@example.com" }, tag + "-1");
            Assert.Equal(customer.Id, _customers.GetCustomerAccountRecovery(request.Id).CustomerId);
            var filter = new[] { new FilterInfo { Spec = "CardNumber", Value = tag + "-1" } };
            Assert.Equal("Pending", _customers.QueryCustomerAccountRecovery(0, 10, null, filter).Single().StateCode);
            // A new request starts in the "Pending" state, and the card filter counts just this
            // one.
            Assert.Equal(1, _customers.CountCustomerAccountRecovery(filter));

            Assert.True(_customers.BlockCustomerAccountRecoveryRequest(request.Id));
            // A blocked request cannot be accepted until it is unblocked.
            Assert.Equal("AccountRecoveryBlocked", Assert.Throws<BusinessRulesException>(() => _customers.AcceptCustomerAccountRecoveryRequest(request)).Code);
            Assert.True(_customers.UnblockCustomerAccountRecoveryRequest(request.Id));
            Assert.Equal("Accepted", _customers.AcceptCustomerAccountRecoveryRequest(request).StateCode);
            // After acceptance the request is no longer pending, so it cannot be discarded.
            Assert.Equal("AccountRecoveryNotPending", Assert.Throws<BusinessRulesException>(() => _customers.DiscardCustomerAccountRecoveryRequest(request)).Code);
            // Blocking an unknown Id returns false.
            Assert.False(_customers.BlockCustomerAccountRecoveryRequest(-1));
        }

        [Fact]
        public void RecoveryCodesAreStoredEncodedAndChecked()
        {
            string tag = StartFixture.NewCode("P");
            Guid office = CustomerJobsTests.NewBranchOffice(_start, tag).Id;
            CustomerJobsTests.NewCustomer(_customers, tag, office);

            CustomerRecoveryCodeDto code = _customers.GetNewCustomerRecoveryCode(tag + "-1", "DNI", tag, office, "u1", "User One");
            // The returned code is six digits, but the stored column holds something else, so only
            // an encoded form is kept.
            Assert.Matches("^[0-9]{6}$", code.RecoveryCode);
            Assert.NotEqual(code.RecoveryCode, Context().Query<CustomerRecoveryCode>().Single(r => r.Id == code.Id).RecoveryCode);

            Assert.Equal(code.Id, _customers.GetCustomerRecoveryCode(tag + "-1", "DNI", tag, code.RecoveryCode).Id);
            Assert.Equal(code.Id, _customers.GetCustomerRecoveryCodeExists(tag + "-1", "DNI", tag, code.RecoveryCode).Id);
            // Picks a six-digit code that is sure to differ from the real one.
            string wrong = code.RecoveryCode == "000000" ? "000001" : "000000";
            Assert.Equal("InvalidRecoveryCode", Assert.Throws<BusinessRulesException>(() => _customers.GetCustomerRecoveryCode(tag + "-1", "DNI", tag, wrong)).Code);
            // GetCustomerRecoveryCode throws on a wrong code, while GetCustomerRecoveryCodeExists
            // returns null.
            Assert.Null(_customers.GetCustomerRecoveryCodeExists(tag + "-1", "DNI", tag, wrong));
            Assert.Equal("NotCustomerForUid", Assert.Throws<BusinessRulesException>(
                () => _customers.GetNewCustomerRecoveryCode(tag + "-9", "DNI", tag, null, "u1", "User One")).Code);
        }

        [Fact]
        public void UnsubscriptionsNotificationsAndOutOfRange()
        {
            string tag = StartFixture.NewCode("P");
            Guid office = CustomerJobsTests.NewBranchOffice(_start, tag).Id;
            CustomerDto customer = CustomerJobsTests.NewCustomer(_customers, tag, office);

            // The first unsubscription is found by customer Id, the second by uid. The filter
            // below counts both under the uid serie, so the first one must also have its uid
            // filled in.
            CustomerUnsubscriptionDto first = _customers.AddCustomerUnsubscription(new CustomerUnsubscriptionDto { CustomerId = customer.Id, Reason = "moved" });
            CustomerUnsubscriptionDto second = _customers.AddCustomerUnsubscription(new CustomerUnsubscriptionDto { UidCode = "DNI", UidSerie = tag });
            // With two unprocessed entries, the last one added wins.
            Assert.Equal(second.Id, _customers.GetLastCustomerUnsubscriptionUnprocessedByCustomerId(customer.Id).Id);
            Assert.Equal(second.Id, _customers.GetCustomerUnsubscription("DNI", tag).Id);
            Assert.Equal("moved", _customers.GetCustomerUnsubscription(first.Id).Reason);
            Assert.Equal(2, _customers.QueryCustomerUnsubscription(0, 10, null, new[] { new FilterInfo { Spec = "UidSerie", Value = tag } }).Count);

            // A vigency of -1 day puts the request out of force, so it cannot be canceled.
            Assert.Equal("UnsubscriptionNotInVigency", Assert.Throws<BusinessRulesException>(() => _customers.CancelCustomerUnsubscription(second, -1)).Code);
            Assert.NotNull(_customers.CancelCustomerUnsubscription(second, 30).CanceledDate);
            // Once canceled, it cannot be canceled again, even within 30 days.
            Assert.Equal("UnsubscriptionNotInVigency", Assert.Throws<BusinessRulesException>(() => _customers.CancelCustomerUnsubscription(second, 30)).Code);
            // After the cancel, the earlier unsubscription is again the last unprocessed one.
            Assert.Equal(first.Id, _customers.GetLastCustomerUnsubscriptionUnprocessedByCustomerId(customer.Id).Id);
            Assert.Equal("CustomerNotExists", Assert.Throws<BusinessRulesException>(
                () => _customers.AddCustomerUnsubscription(new CustomerUnsubscriptionDto { UidCode = "DNI", UidSerie = tag + "X" })).Code);

            var notice = _customers.AddCustomerNotification(new CustomerNotificationDto { CustomerId = customer.Id, NotificationTypeCode = "VerifyEmail", NotificationDate = DateTimeOffset.UtcNow });
            // A new notification must get a non-empty Guid Id.
            Assert.NotEqual(Guid.Empty, notice.Id);
            Assert.Equal(tag, _customers.AddCustomerOutOfRange(new CustomerOutOfRangeDto { UidCode = "DNI", UidSerie = tag, Note = "too far" }).UidSerie);
        }
    }
}
