/*
 * Converts card entities and pending sign-up cards into the DTOs the service layer returns. Plain
 * field copies go through the shared type adapter, and fields that come from related entities are
 * filled by hand. The pending-card overloads build on the plain card mapping. The info mapping
 * chooses between customer data and pending data by which relation of the card is set.
 */
using VallaLio.Seed.Adapter;
using VallaLio.Solution.SmartLoyalty.Service.CustomerContext;

namespace VallaLio.Solution.SmartLoyalty.Domain.CardContext
{
    /// <summary>Maps cards and pending cards to their DTOs; null gives null.</summary>
    public static class CardAdapter
    {
        public static CardDto AdaptToCardDto(Card card)
        {
            // The adapter is requested from the factory on every call rather than kept in a field.
            return TypeAdapterFactory.CreateTypeAdapter().Adapt<CardDto>(card);
        }

        /// <summary>The card of the pending sign-up, with its gift points.</summary>
        public static CardDto AdaptToCardDto(CardPendingAffiliate pending)
        {
            // The null test guards the read of pending.Card, and the card itself goes through the
            // plain card mapping above.
            CardDto dto = pending == null ? null : AdaptToCardDto(pending.Card);
            // Gift points are copied only when a DTO came back, and they replace whatever the card
            // mapping put in GiftPoints.
            if (dto != null)
                dto.GiftPoints = pending.GiftPoints;
            return dto;
        }

        public static CardInfoDto AdaptToCardInfoDto(Card card)
        {
            // The card's own fields are copied first; the document fields below come from
            // whichever relation holds the card.
            CardInfoDto dto = TypeAdapterFactory.CreateTypeAdapter().Adapt<CardInfoDto>(card);
            if (dto == null)
                return null;
            // A customer link with a customer wins: the DTO then carries that customer's id and
            // document, and Pending keeps its default.
            if (card.CustomerCard != null && card.CustomerCard.Customer != null)
            {
                dto.CustomerId = card.CustomerCard.Customer.Id;
                dto.UidCode = card.CustomerCard.Customer.Person.UidCode;
                dto.UidSerie = card.CustomerCard.Customer.Person.UidSerie;
            }
            else if (card.CardPendingAffiliate != null)
            {
                // This branch runs only when no customer link is present, so a pending sign-up
                // marks the card as pending, takes the document from the pending record and leaves
                // CustomerId unset.
                dto.Pending = true;
                dto.UidCode = card.CardPendingAffiliate.CustomerUidCode;
                dto.UidSerie = card.CardPendingAffiliate.CustomerUidSerie;
            }
            return dto;
        }

        public static CustomerCardPendingDto AdaptToCustomerCardPendingDto(CardPendingAffiliate pending)
        {
            if (pending == null)
                return null;
            // Built by hand rather than with the type adapter; CardNumber and BranchOfficeId are
            // read through the pending record's related Card.
            return new CustomerCardPendingDto
            {
                Id = pending.Id,
                CardNumber = pending.Card.Number,
                UidCode = pending.CustomerUidCode,
                UidSerie = pending.CustomerUidSerie,
                BranchOfficeId = pending.Card.BranchOfficeId,
                CustomerCardId = pending.CustomerCardId,
                GiftPoints = pending.GiftPoints,
                TokenDate = pending.TokenDate
            };
        }

        public static FixPendingCardDto AdaptToFixPendingCardDto(CardPendingAffiliate pending)
        {
            if (pending == null)
                return null;
            // Carries only the card number and the recorded document, the shape
            // CardService.ModifyUidInCardPending takes in to correct a document.
            return new FixPendingCardDto { CardNumber = pending.Card.Number, UidCode = pending.CustomerUidCode, UidSerie = pending.CustomerUidSerie };
        }

        public static CardPendingAffiliatePointsDto AdaptToCardPendingAffiliatePointsDto(CardPendingAffiliatePoints points)
        {
            CardPendingAffiliatePointsDto dto = TypeAdapterFactory.CreateTypeAdapter().Adapt<CardPendingAffiliatePointsDto>(points);
            // CardNumber is filled only when the DTO exists and the points record reaches a card
            // through its pending record; otherwise it stays as the adapter left it.
            if (dto != null && points.CardPendingAffiliate != null && points.CardPendingAffiliate.Card != null)
                dto.CardNumber = points.CardPendingAffiliate.Card.Number;
            return dto;
        }
    }
}
