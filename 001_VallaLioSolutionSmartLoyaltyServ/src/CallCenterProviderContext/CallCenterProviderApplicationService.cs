/*
 * Resolves a card's code and series for the call center into a customer response: either a
 * registered customer with its active card number, or a pending card affiliation with no customer
 * yet. When neither applies, it raises a business exception instead of returning. Both lookups
 * build domain services over the shared SmartLoyaltyCtx, which must be assigned before GetCustomer
 * runs.
 */
namespace VallaLio.Solution.SmartLoyalty.Service.CallCenterProviderContext {
    using VallaLio.Business.Membership.Service.UserManagement;
    using VallaLio.Seed.NLayer.Data;
    using VallaLio.Seed.NLayer.ExceptionHandling;
    using VallaLio.Solution.SmartLoyalty.Code;
    using VallaLio.Solution.SmartLoyalty.Domain.CardContext;
    using VallaLio.Solution.SmartLoyalty.Domain.CustomerContext;

    /// <summary>
    /// Handles the CallCenterProvider application service functions.
    /// </summary>
    internal class CallCenterProviderApplicationService : ICallCenterProviderApplicationService {

        /// <summary>
        /// Data context handed to each domain service created in GetCustomer; it has a public
        /// setter and no default here.
        /// </summary>
        public IDataContext SmartLoyaltyCtx {
            get;
            set;
        }

        public IUserManagementApplicationService UserManagementSvc {
            get;
            set;
        }

        /// <summary>
        /// Looks up by card code and series: the customer found, not pending, with its active card's
        /// number, or else the pending sign-up for the codes.
        /// </summary>
        public CallCenterProviderCustomerResponse GetCustomer(string uidCode, string uidSerie) {
            var service = new CustomerService(SmartLoyaltyCtx);
            var customer = service.GetCustomer(uidCode,uidSerie);
            // No customer matches these codes, so fall back to the card's pending affiliation
            // record.
            if (customer == null) {
                var cardService = new CardService(SmartLoyaltyCtx);
                var cardPendingAffiliate = cardService.GetCardPendingAffiliate(uidCode, uidSerie);
                if (cardPendingAffiliate == null) {
                    throw BusinessRulesCode.CustomerNotExists.NewBusinessException();
                } else {
                    // A pending record already linked to a customer card is not an open sign-up,
                    // so it is reported as a mismatch rather than returned as pending.
                    if (cardPendingAffiliate.CustomerCardId!=null) {
                        throw BusinessRulesCode.NotCustomerForUid.NewBusinessException();
                    }
                    return new CallCenterProviderCustomerResponse {
                        Customer = null,
                        Pending = true,
                        UidCode = uidCode,
                        UidSerie = uidSerie,
                        CardNumber = cardPendingAffiliate.Card.Number
                    };
                }
            } else {
                // CardNumber stays null when the customer has no active card, so callers must
                // handle a null number even when a customer is found.
                return new CallCenterProviderCustomerResponse {
                    Customer = CustomerAdapter.AdaptToCustomerDto(customer),
                    Pending = false,
                    UidCode = uidCode,
                    UidSerie = uidSerie,
                    CardNumber = customer.ActiveCard == null ? null : customer.ActiveCard.Card.Number
                };
            }
        }
    }
}
