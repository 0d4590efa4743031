/*
 * Converts customer-context entities into DTOs. Most methods hand the entity straight to the
 * shared type adapter through one private helper. The customer and mailing mappings are built by
 * hand, flattening person fields and the computed balance and active card. The recovery code
 * mapping replaces the stored encoded code with its decoded form.
 */
using System.Collections.Generic;
using System.Linq;
using VallaLio.Seed.Adapter;
using VallaLio.Seed.Cryptography;
using VallaLio.Solution.SmartLoyalty.Domain.CardContext;
using VallaLio.Solution.SmartLoyalty.Service.BaseDto;
using VallaLio.Solution.SmartLoyalty.Service.CustomerContext;

namespace VallaLio.Solution.SmartLoyalty.Domain.CustomerContext
{
    /// <summary>Maps the customer context's entities to their DTOs; null gives null.</summary>
    public static class CustomerAdapter
    {
        /// <summary>
        /// Requests a type adapter from the factory on each call and maps the entity into T.
        /// </summary>
        private static T Adapt<T>(object entity)
        {
            return TypeAdapterFactory.CreateTypeAdapter().Adapt<T>(entity);
        }

        public static CustomerDto AdaptToCustomerDto(Customer customer)
        {
            if (customer == null)
                return null;
            // Points and ActiveCard are computed on Customer, so this reads the whole points log
            // and card list through the navigation properties. A null Cards collection becomes an
            // empty list, and each card is mapped through CardAdapter.
            return new CustomerDto
            {
                Id = customer.Id,
                UserId = customer.UserId,
                RegisterById = customer.RegisterById,
                CreatedDate = customer.CreatedDate,
                FormDate = customer.FormDate,
                Points = customer.Points,
                Person = Adapt<PersonDto>(customer.Person),
                ActiveCard = customer.ActiveCard == null ? null : CardAdapter.AdaptToCardDto(customer.ActiveCard.Card),
                Cards = (customer.Cards ?? new List<CustomerCard>()).Select(c => CardAdapter.AdaptToCardDto(c.Card)).ToList()
            };
        }

        public static CustomerForMailingDto AdaptToCustomerForMailingDto(Customer customer)
        {
            if (customer == null)
                return null;
            // Reads Person without a null check, so the customer's person must be loaded; Points
            // again sums the whole points log.
            return new CustomerForMailingDto
            {
                Id = customer.Id,
                FirstName = customer.Person.FirstName,
                LastName = customer.Person.LastName,
                Email = customer.Person.Email,
                UidCode = customer.Person.UidCode,
                UidSerie = customer.Person.UidSerie,
                Points = customer.Points
            };
        }

        /// <summary>
        /// Plain adapter copies like this one leave any null handling to the type adapter.
        /// </summary>
        public static CustomerUnsubscriptionDto AdaptToCustomerUnsubscriptionDto(CustomerUnsubscription unsubscription)
        {
            return Adapt<CustomerUnsubscriptionDto>(unsubscription);
        }

        public static CustomerPendingAffiliateDto AdaptToCustomerPendingAffiliateDto(CustomerPendingAffiliate pending)
        {
            return Adapt<CustomerPendingAffiliateDto>(pending);
        }

        public static CustomerOutOfRangeDto AdaptToCustomerOutOfRangeDto(CustomerOutOfRange outOfRange)
        {
            return Adapt<CustomerOutOfRangeDto>(outOfRange);
        }

        public static CustomerNotificationDto AdaptToCustomerNotificationDto(CustomerNotification notification)
        {
            return Adapt<CustomerNotificationDto>(notification);
        }

        public static PointLogDto AdaptToPointLogDto(CustomerPointsLog log)
        {
            return Adapt<PointLogDto>(log);
        }

        public static CustomerAccountRecoveryDto AdaptToCustomerAccountRecoveryDto(CustomerAccountRecovery recovery)
        {
            return Adapt<CustomerAccountRecoveryDto>(recovery);
        }

        /// <summary>The code in clear text.</summary>
        public static CustomerRecoveryCodeDto AdaptToCustomerRecoveryCodeDto(CustomerRecoveryCode recoveryCode)
        {
            // The adapter copies the stored, encoded code; when a DTO results, that value is
            // replaced by Crypto.Decode in mode 0, the mode CustomerService uses when it encodes
            // codes.
            CustomerRecoveryCodeDto dto = Adapt<CustomerRecoveryCodeDto>(recoveryCode);
            if (dto != null)
                dto.RecoveryCode = Crypto.Decode(recoveryCode.RecoveryCode, 0);
            return dto;
        }
    }
}
