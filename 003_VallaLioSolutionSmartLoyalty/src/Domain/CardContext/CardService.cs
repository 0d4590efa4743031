using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using VallaLio.Seed.Cryptography;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Solution.SmartLoyalty.Code;
using VallaLio.Solution.SmartLoyalty.Domain.CustomerContext;
using VallaLio.Solution.SmartLoyalty.Service.CustomerContext;

namespace VallaLio.Solution.SmartLoyalty.Domain.CardContext
{
    /// <summary>
    /// Cards, and cards handed to a document that is not a customer yet (CardPendingAffiliate,
    /// ordered by the card's ActivatedDate) with the points held for them.
    /// </summary>
    public class CardService
    {
        private readonly IDataContext ctx;

        public CardService(IDataContext ctx)
        {
            this.ctx = ctx;
        }

        /// <summary>The card with the number, or null; with onlyActive a deactivated card is null too.</summary>
        public Card GetCard(string cardNumber, bool onlyActive)
        {
            Card card = ctx.Query<Card>().FirstOrDefault(c => c.Number == cardNumber);
            return card != null && onlyActive && card.DeactivatedDate.HasValue ? null : card;
        }

        /// <summary>The customer's card activated first, for the document, or null.</summary>
        public Card GetFirstActivatedCard(string uidCode, string uidSerie)
        {
            return ctx.Query<CustomerCard>().Where(c => c.Customer != null && c.Customer.Person != null
                    && c.Customer.Person.UidCode == uidCode && c.Customer.Person.UidSerie == uidSerie
                    && c.Card != null)
                .Select(c => c.Card).OrderBy(c => c.ActivatedDate).FirstOrDefault();
        }

        public DateTimeOffset? GetActivatedDateCard(string uidCode, string uidSerie)
        {
            Card card = GetFirstActivatedCard(uidCode, uidSerie);
            return card == null ? (DateTimeOffset?)null : card.ActivatedDate;
        }

        /// <summary>Lets the customer with the document exchange points with the card; false when the card is not theirs.</summary>
        public bool ActivateCardForExchange(string cardNumber, string uidCode, string uidSerie)
        {
            CustomerCard customerCard = new CustomerService(ctx).GetCustomerCard(cardNumber);
            if (customerCard == null || customerCard.Customer.Person.UidCode != uidCode || customerCard.Customer.Person.UidSerie != uidSerie)
                return false;
            customerCard.Card.ExchangeActivated = true;
            ctx.SaveChanges();
            return true;
        }

        #region Pending cards

        /// <summary>Hands the card to a document that is not a customer (see AddCardPendingAffiliate).</summary>
        public CardPendingAffiliate AddCustomerCardPending(CustomerCardPendingDto info)
        {
            if (new CustomerService(ctx).GetCustomer(info.UidCode, info.UidSerie) != null)
                throw BusinessRulesCode.CustomerExists.NewBusinessException();
            CardPendingAffiliate pending = AddCardPendingAffiliate(info.CardNumber, info.UidCode, info.UidSerie, info.BranchOfficeId);
            pending.GiftPoints = info.GiftPoints;
            ctx.SaveChanges();
            return pending;
        }

        /// <summary>
        /// Activates the card (created at the branch office when new) for the document, with a new
        /// identity token stored encoded. A card that is a customer's or already pending is refused.
        /// </summary>
        public CardPendingAffiliate AddCardPendingAffiliate(string cardNumber, string uidCode, string uidSerie, Guid branchOfficeId)
        {
            Card card = GetCard(cardNumber, false);
            if (card != null && (card.CustomerCard != null || card.CardPendingAffiliate != null))
                throw BusinessRulesCode.CardAlreadyAssigned.NewBusinessException();
            if (card == null)
            {
                card = new Card { Number = cardNumber, BranchOfficeId = branchOfficeId, ValidSince = DateTime.UtcNow.Date };
                ctx.Add(card);
            }
            card.ActivatedDate = DateTimeOffset.UtcNow;
            var pending = new CardPendingAffiliate
            {
                Card = card,
                CustomerUidCode = uidCode,
                CustomerUidSerie = uidSerie,
                TokenDate = DateTimeOffset.UtcNow,
                CryptoTokenIdentity = Crypto.Encode(RandomNumberGenerator.GetInt32(1000000).ToString("D6"), 0)
            };
            ctx.Add(pending);
            ctx.SaveChanges();
            return pending;
        }

        /// <summary>
        /// A new identity token (stored encoded) for the card and document: the card's pending
        /// affiliation is refreshed, or made as in AddCardPendingAffiliate; a card pending for
        /// another document is refused.
        /// </summary>
        public CardPendingAffiliate NewTokenIdentity(string cardNumber, string uidCode, string uidSerie, Guid branchOfficeId)
        {
            CardPendingAffiliate pending = GetCardPendingAffiliate(cardNumber);
            if (pending == null)
                return AddCardPendingAffiliate(cardNumber, uidCode, uidSerie, branchOfficeId);
            if (pending.CustomerUidCode != uidCode || pending.CustomerUidSerie != uidSerie)
                throw BusinessRulesCode.CardAlreadyAssigned.NewBusinessException();
            pending.TokenDate = DateTimeOffset.UtcNow;
            pending.CryptoTokenIdentity = Crypto.Encode(RandomNumberGenerator.GetInt32(1000000).ToString("D6"), 0);
            ctx.SaveChanges();
            return pending;
        }

        public CardPendingAffiliate GetCardPendingAffiliate(string cardNumber)
        {
            return ctx.Query<CardPendingAffiliate>().FirstOrDefault(p => p.Card != null && p.Card.Number == cardNumber);
        }

        /// <summary>The last pending card of the document, or null.</summary>
        public CardPendingAffiliate GetCardPendingAffiliate(string uidCode, string uidSerie)
        {
            return PendingCards(uidCode, uidSerie).OrderByDescending(p => p.Card.ActivatedDate).FirstOrDefault();
        }

        /// <summary>The first pending card of the document, or null.</summary>
        public CardPendingAffiliate GetFirstCardPendingAffiliate(string uidCode, string uidSerie)
        {
            return PendingCards(uidCode, uidSerie).OrderBy(p => p.Card.ActivatedDate).FirstOrDefault();
        }

        /// <summary>The pending card of the document with the newest identity token, or null.</summary>
        public CardPendingAffiliate GetPengindCardByNewestSecutiryCode(string uidCode, string uidSerie)
        {
            return PendingCards(uidCode, uidSerie).Where(p => p.CryptoTokenIdentity != null).OrderByDescending(p => p.TokenDate).FirstOrDefault();
        }

        private IQueryable<CardPendingAffiliate> PendingCards(string uidCode, string uidSerie)
        {
            return ctx.Query<CardPendingAffiliate>().Where(p => p.Card != null && p.CustomerUidCode == uidCode && p.CustomerUidSerie == uidSerie);
        }

        /// <summary>Corrects the document of the pending card; refused once it is tied to a customer.</summary>
        public CardPendingAffiliate ModifyUidInCardPending(FixPendingCardDto info)
        {
            CardPendingAffiliate pending = OpenPendingCard(info.CardNumber);
            if (pending == null)
                throw BusinessRulesCode.PendingCustomerNotExists.NewBusinessException();
            pending.CustomerUidCode = info.UidCode;
            pending.CustomerUidSerie = info.UidSerie;
            ctx.SaveChanges();
            return pending;
        }

        /// <summary>Sets the gift points of the pending card Number; null when there is none.</summary>
        public CardPendingAffiliate ModifyGiftPointsInCardPending(CardDto info)
        {
            CardPendingAffiliate pending = OpenPendingCard(info.Number);
            if (pending == null)
                return null;
            pending.GiftPoints = info.GiftPoints ?? 0;
            ctx.SaveChanges();
            return pending;
        }

        /// <summary>Deactivates the pending card Number with the note; false when there is none.</summary>
        public bool DeactivateCustomerPendingCard(CardDto info)
        {
            CardPendingAffiliate pending = OpenPendingCard(info.Number);
            if (pending == null)
                return false;
            pending.Card.DeactivatedDate = DateTimeOffset.UtcNow;
            pending.Card.DeactivateNote = info.DeactivateNote;
            ctx.SaveChanges();
            return true;
        }

        /// <summary>The pending card with the number, or null; refused when already tied to a customer.</summary>
        private CardPendingAffiliate OpenPendingCard(string cardNumber)
        {
            CardPendingAffiliate pending = GetCardPendingAffiliate(cardNumber);
            if (pending != null && pending.CustomerCardId != null)
                throw BusinessRulesCode.PendingCardAlreadyAffiliated.NewBusinessException();
            return pending;
        }

        #endregion

        #region Points held for pending cards

        /// <summary>Holds points for the pending card (by CardPendingAffiliateId, else CardNumber).</summary>
        public CardPendingAffiliatePoints AddCardPendingAffiliatePoints(CardPendingAffiliatePointsDto info)
        {
            CardPendingAffiliate pending = info.CardPendingAffiliateId != Guid.Empty
                ? ctx.Query<CardPendingAffiliate>().FirstOrDefault(p => p.Id == info.CardPendingAffiliateId)
                : GetCardPendingAffiliate(info.CardNumber);
            if (pending == null)
                throw BusinessRulesCode.PendingCustomerNotExists.NewBusinessException();
            if (pending.CustomerCardId != null)
                throw BusinessRulesCode.PendingCardAlreadyAffiliated.NewBusinessException();
            var points = new CardPendingAffiliatePoints
            {
                CardPendingAffiliate = pending,
                Points = info.Points,
                Description = info.Description,
                LogDate = info.LogDate == default(DateTimeOffset) ? DateTimeOffset.UtcNow : info.LogDate
            };
            ctx.Add(points);
            ctx.SaveChanges();
            return points;
        }

        public IEnumerable<CardPendingAffiliatePoints> QueryCardPendingAffiliatePoints(int pageIndex, int pageSize, ICollection<SortInfo> sortInfo, FilterInfo filterInfo)
        {
            return ctx.Query<CardPendingAffiliatePoints>().FilterBy(filterInfo).SortBy(sortInfo).Page(pageIndex, pageSize);
        }

        /// <summary>Invalidates the held points (once); null when they do not exist.</summary>
        public CardPendingAffiliatePoints InvalidateCardPendingAffiliatePoints(CardPendingAffiliatePointsDto info)
        {
            CardPendingAffiliatePoints points = ctx.Query<CardPendingAffiliatePoints>().FirstOrDefault(p => p.Id == info.Id);
            if (points == null)
                return null;
            points.InvalidatedDate = points.InvalidatedDate ?? DateTimeOffset.UtcNow;
            ctx.SaveChanges();
            return points;
        }

        #endregion
    }
}
