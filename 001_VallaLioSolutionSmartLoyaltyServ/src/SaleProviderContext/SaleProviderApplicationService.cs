/*
 * Serves point-of-sale requests for a loyalty program: it turns flat request values into calls on
 * domain services built over one shared data context, then shapes their results into sale-provider
 * response objects. Customer lookups fall back from a registered customer to a pending-affiliate
 * record. Card methods either attach a new card to an existing customer or record a pending card.
 * Sale and exchange methods map detail rows into service DTOs. Promotion queries also work out
 * when the point of sale should query again, and sale responses carry screen content built from an
 * XML template file and app settings.
 */
using VallaLio.Seed.Cryptography;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Solution.SmartLoyalty.Code;
using VallaLio.Solution.SmartLoyalty.Domain;
using VallaLio.Solution.SmartLoyalty.Domain.CampaignContext;
using VallaLio.Solution.SmartLoyalty.Domain.CardContext;
using VallaLio.Solution.SmartLoyalty.Domain.CustomerContext;
using VallaLio.Solution.SmartLoyalty.Domain.ExchangeContext;
using VallaLio.Solution.SmartLoyalty.Domain.ExchangeOptionContext;
using VallaLio.Solution.SmartLoyalty.Domain.FranchiseContext;
using VallaLio.Solution.SmartLoyalty.Domain.ProductContext;
using VallaLio.Solution.SmartLoyalty.Domain.PromotionContext;
using VallaLio.Solution.SmartLoyalty.Domain.SaleContext;
using VallaLio.Solution.SmartLoyalty.Service.CustomerContext;
using VallaLio.Business.Membership.Service.BaseDto;
using VallaLio.Business.Membership.Service.UserManagement;
using VallaLio.Solution.SmartLoyalty.Service.BaseDto;
using VallaLio.Solution.SmartLoyalty.Service.ExchangeContext;
using VallaLio.Solution.SmartLoyalty.Service.SaleContext;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using VallaLio.Solution.SmartLoyalty.Domain.Query;

namespace VallaLio.Solution.SmartLoyalty.Service.SaleProviderContext
{
    /// <summary>
    /// Keeps no per-call state in fields. Every public method builds its services on
    /// SmartLoyaltyCtx, so both properties must be assigned before any method is called.
    /// </summary>
    internal class SaleProviderApplicationService : ISaleProviderApplicationService
    {
        /// <summary>
        /// Windows time zone id used only to stamp the voucher date and time in
        /// GetComunicationData. Only its BaseUtcOffset is applied there, so daylight-saving
        /// adjustments are not taken into account.
        /// </summary>
        const string ArgentinaTimeZoneId = "Argentina Standard Time";

        #region Properties
        /// <summary>
        /// Data context handed to every domain service created in this class. All services created
        /// during one call work on the same context instance.
        /// </summary>
        public IDataContext SmartLoyaltyCtx { get; set; }

        /// <summary>
        /// Used directly to read a customer's user record in NewTokenIdentity. Elsewhere it is
        /// passed on to the adapter helpers and to CustomerService.ModifyCustomer.
        /// </summary>
        public IUserManagementApplicationService UserManagementSvc { get; set; }

        #endregion

        #region CustomerContext

        /// <summary>
        /// Resolves the customer with one of the two GetCustomer overloads, copies the result field
        /// by field into the combined response, and then attaches the customer's promotions from
        /// PromosByCustomer. Either lookup throws a business exception when nothing is found, and
        /// in that case no promotions are queried.
        /// </summary>
        public SaleProviderCustomerPromotionListResponse GetCustomerAndPromotionList(string uidCode, string uidSerie, string cardNumber,
                                                                           string timeZone, Guid branchOfficeId)
        {
            SaleProviderCustomerPromotionListResponse saleProviderCustomerPromotionListResponse;

            // The card-number lookup is used only when both uid parts are null or empty and a card
            // number is present. Uid "" with serie "" and card "123" goes by card. If any uid part
            // is given, the uid lookup runs, even when a card number is also supplied.
            if (string.IsNullOrEmpty(uidCode) && string.IsNullOrEmpty(uidSerie) && !string.IsNullOrEmpty(cardNumber))
            {
                var customerResponse = GetCustomer(cardNumber, branchOfficeId);

                saleProviderCustomerPromotionListResponse = new SaleProviderCustomerPromotionListResponse
                {
                    CardNumber = customerResponse.CardNumber,
                    Customer = customerResponse.Customer,
                    UidCode = customerResponse.UidCode,
                    UidSerie = customerResponse.UidSerie,
                    Pending = customerResponse.Pending,
                    CurrentCard = customerResponse.CurrentCard,
                    Notifications = customerResponse.Notifications
                };
            }
            else
            {
                var customerResponse = GetCustomer(uidCode, uidSerie, branchOfficeId);

                saleProviderCustomerPromotionListResponse = new SaleProviderCustomerPromotionListResponse
                {
                    CardNumber = customerResponse.CardNumber,
                    Customer = customerResponse.Customer,
                    UidCode = customerResponse.UidCode,
                    UidSerie = customerResponse.UidSerie,
                    Pending = customerResponse.Pending,
                    CurrentCard = customerResponse.CurrentCard,
                    Notifications = customerResponse.Notifications
                };

            }

            // Takes the uid from the resolved response, not from the arguments. After a
            // card-number lookup the arguments hold no uid, but the response carries the uid of
            // the linked or pending customer.
            var promotion = PromosByCustomer(saleProviderCustomerPromotionListResponse.UidCode, saleProviderCustomerPromotionListResponse.UidSerie, timeZone, branchOfficeId);

            saleProviderCustomerPromotionListResponse.Promotions = promotion.Promotions;

            return saleProviderCustomerPromotionListResponse;
        }

        /// <summary>
        /// Checks happen in a fixed order: the card must exist, then it must not be deactivated. A
        /// card linked to a customer returns that customer. Otherwise a pending-affiliate record
        /// for the card number is required. Each failure throws a different business-rule
        /// exception.
        /// </summary>
        public SaleProviderCustomerResponse GetCustomer(string cardNumber, Guid branchOfficeId)
        {
            CardService cardService;
            Card card;
            CardPendingAffiliate cardPendingAffiliate;

            cardService = new CardService(SmartLoyaltyCtx);
            card = cardService.GetCard(cardNumber, false);
            if (card == null)
            {
                throw BusinessRulesCode.CardNotExists.NewBusinessException();
            }

            // This runs before the customer link is examined, so a deactivated card is rejected
            // even when it still belongs to a customer.
            if (card.DeactivatedDate.HasValue)
            {
                throw BusinessRulesCode.DeactivatedCard.NewBusinessException();
            }

            if (card.CustomerCard != null)
            {
                // Also passes the card's customer-card link to the adapter. The uid overload
                // passes null in this position.
                return AdapterHelper.AdaptCustomerToResponse(card.CustomerCard.Customer, branchOfficeId, UserManagementSvc, card.CustomerCard);
            }

            cardPendingAffiliate = cardService.GetCardPendingAffiliate(cardNumber);
            if (cardPendingAffiliate == null)
            {
                throw BusinessRulesCode.PendingCustomerNotExists.NewBusinessException();
            }

            // Pending response: Customer stays null, the uid comes from the pending record, and
            // the card number is echoed from the argument.
            return new SaleProviderCustomerResponse
                       {
                           Customer = null,
                           Pending = true,
                           UidCode = cardPendingAffiliate.CustomerUidCode,
                           UidSerie = cardPendingAffiliate.CustomerUidSerie,
                           CardNumber = cardNumber,
                           CurrentCard = AdapterHelper.ToDto(card)
                       };
        }

        /// <summary>
        /// Looks up a registered customer by uid first and adapts it with no customer-card link.
        /// Otherwise it needs a pending-affiliate card for that uid. When neither exists it throws
        /// CustomerNotExists, not the PendingCustomerNotExists used by the card-number overload.
        /// </summary>
        public SaleProviderCustomerResponse GetCustomer(string uidCode, string uidSerie, Guid branchOfficeId)
        {
            CustomerService customerService;
            Customer customer;
            CardService cardService;
            CardPendingAffiliate cardPendingAffiliate;

            customerService = new CustomerService(SmartLoyaltyCtx);
            customer = customerService.GetCustomer(uidCode, uidSerie);

            if (customer != null)
            {
                return AdapterHelper.AdaptCustomerToResponse(customer, branchOfficeId, UserManagementSvc, null);
            }

            cardService = new CardService(SmartLoyaltyCtx);
            cardPendingAffiliate = cardService.GetCardPendingAffiliate(uidCode, uidSerie);
            if (cardPendingAffiliate == null)
            {
                throw BusinessRulesCode.CustomerNotExists.NewBusinessException();
            }
            // Here the card number comes from the pending record's Card, because the caller
            // supplied only the uid.
            return new SaleProviderCustomerResponse
                       {
                           Customer = null,
                           Pending = true,
                           UidCode = uidCode,
                           UidSerie = uidSerie,
                           CardNumber = cardPendingAffiliate.Card.Number,
                           CurrentCard = AdapterHelper.ToDto(cardPendingAffiliate.Card)
                       };
        }

        /// <summary>
        /// Both lookups run before any check. The card number must not already be linked to a
        /// customer, and an existing customer for the uid is refused once its user has a
        /// LastLoginDate. A customer that exists but has never logged in passes. CardService then
        /// creates the pending record that carries the token.
        /// </summary>
        public SaleProviderTokenIdentityResponse NewTokenIdentity(string cardNumber, string uidCode, string uidSerie, Guid branchOfficeId)
        {
            CustomerService customerService;
            CustomerCard customerCard;
            Customer customer;
            CardService cardService;
            CardPendingAffiliate cardPendingAffiliate;

            customerService = new CustomerService(SmartLoyaltyCtx);
            customer = customerService.GetCustomer(uidCode, uidSerie);
            customerCard = customerService.GetCustomerCard(cardNumber);

            // This card check comes first, so an assigned card is reported even when the uid's
            // customer is also already active.
            if (customerCard != null)
            {
                throw BusinessRulesCode.CardAlreadyAssigned.NewBusinessException();
            }

            if (customer != null)
            {
                UserDto user = UserManagementSvc.GetUser(customer.UserId);
                if (user.LastLoginDate.HasValue)
                {
                    throw BusinessRulesCode.CustomerAllReadyActive.NewBusinessException();
                }
            }

            cardService = new CardService(SmartLoyaltyCtx);
            cardPendingAffiliate = cardService.NewTokenIdentity(cardNumber, uidCode, uidSerie, branchOfficeId);

            // The token is stored encoded and is returned through Crypto.Decode. CardId is the
            // pending record's Id, not an id of the card entity.
            return new SaleProviderTokenIdentityResponse
                       {
                           UidCode = cardPendingAffiliate.CustomerUidCode,
                           UidSerie = cardPendingAffiliate.CustomerUidSerie,
                           CardNumber = cardNumber,
                           TokenDate = cardPendingAffiliate.TokenDate,
                           TokenIdentity = Crypto.Decode(cardPendingAffiliate.CryptoTokenIdentity,0),
                           CardId = cardPendingAffiliate.Id
                       };
        }

        /// <summary>
        /// Runs two independent steps and returns an empty response on both paths. The first
        /// records a VerifyEmail notification for a customer. The second applies an Email update to
        /// a customer. Only the first matching entry of each collection is used, and entries with
        /// any other type codes are ignored.
        /// </summary>
        public SaleProviderUpdateDataResponse UpdateData(ICollection<SaleProviderNotificationDto> notificationResponse,
                                                         ICollection<SaleProviderUpdateDataDto> updateData, Guid branchOfficeId)
        {
            CustomerService customerService = new CustomerService(SmartLoyaltyCtx);

            // Both codes are compared case-insensitively, so "customer"/"verifyemail" matches too.
            // Any further matching notifications after the first are not recorded.
            SaleProviderNotificationDto notificationDto = notificationResponse.FirstOrDefault(r => r.EntityTypeCode.Equals("Customer", StringComparison.InvariantCultureIgnoreCase) &&
                r.NotificationTypeCode.Equals("VerifyEmail", StringComparison.InvariantCultureIgnoreCase));

            // Shared by both steps. The TryParse for the email update overwrites whatever the
            // notification step parsed.
            Guid entityId;
            if (notificationDto != null && Guid.TryParse(notificationDto.EntityId, out entityId))
            {
                // When NotifiedDate is missing, the notification gets the server's current time
                // with its local offset (DateTimeOffset.Now).
                CustomerNotificationDto customerNotificationDto = new CustomerNotificationDto
                    {
                        Id = notificationDto.Id,
                        Data = notificationDto.Data,
                        CustomerId = entityId,
                        NotificationDate = notificationDto.NotifiedDate.GetValueOrDefault(DateTimeOffset.Now),
                        NotificationTypeCode = notificationDto.NotificationTypeCode
                    };

                customerService.AddCustomerNotification(customerNotificationDto);
            }


            SaleProviderUpdateDataDto updateDataDto = updateData.FirstOrDefault(r => r.AttributeTypeCode.Equals("Email", StringComparison.InvariantCultureIgnoreCase) &&
                r.EntityTypeCode.Equals("Customer", StringComparison.InvariantCultureIgnoreCase));

            // The notification step has already been stored by this point, so a request with a
            // valid notification but no usable Email entry still records the notification.
            if (updateDataDto == null || !Guid.TryParse(updateDataDto.EntityId, out entityId))
            {
                return new SaleProviderUpdateDataResponse();
            }

            CustomerDto customerDto = CustomerAdapter.AdaptToCustomerDto(customerService.GetCustomer(entityId));

            customerDto.Person.Email = string.IsNullOrWhiteSpace(updateDataDto.Data) ? null : updateDataDto.Data;

            customerService.ModifyCustomer(customerDto, UserManagementSvc, null, null);

            return new SaleProviderUpdateDataResponse();
        }

        /// <summary>
        /// Needs a pending customer for the uid, or it throws PendingCustomerNotExists. It then
        /// affiliates that customer with the card, passing the campaign benefit points and
        /// description from app settings (defaults 0 and empty). The response is built from the
        /// returned customer's ActiveCard.
        /// </summary>
        public SaleProviderActivateCardResponse ActivateCustomer(string cardNumber, string uidCode, string uidSerie, Guid branchOfficeId)
        {
            CustomerService customerService;
            CustomerPendingAffiliate customerPendingAffiliate;

            customerService = new CustomerService(SmartLoyaltyCtx);
            customerPendingAffiliate = customerService.GetCustomerPendingAffiliateByUid(uidCode, uidSerie);

            if (customerPendingAffiliate == null)
            {
                throw BusinessRulesCode.PendingCustomerNotExists.NewBusinessException();
            }

            // GetCampaignBenefitsPoints uses int.Parse, so a non-integer CampaignBenefitsPoints
            // setting throws FormatException before any affiliation happens.
            var customer = customerService.AffiliatePendingCustomer(customerPendingAffiliate, cardNumber, branchOfficeId, null, UserManagementSvc,
                GetCampaignBenefitsPoints(), GetCampaignBenefitsDescription());

            var customerCard = customer.ActiveCard;

            return new SaleProviderActivateCardResponse
                       {
                           Card = AdapterHelper.ToDto(customerCard.Card),
                           UidCode = uidCode,
                           UidSerie = uidSerie,
                           CardId = customerCard.Id,
                           CardNumber = cardNumber,
                           Customer = AdapterHelper.ToDto(customerCard.Customer, branchOfficeId)
                       };
        }
        #endregion

        #region FranchiseContext

        /// <summary>
        /// FranchiseService checks that the id/code pairs belong together and returns the branch
        /// office. The response flattens the franchise group's name and code into the DTO.
        /// </summary>
        public SaleProviderBranchOfficeResponse ValidateBranchOffice(Guid branchOfficeId, string branchOfficeCode,
                                                                     Guid franchiseGroupId, string franchiseGroupCode)
        {
            var franchiseService = new FranchiseService(SmartLoyaltyCtx);

            var branchOffice = franchiseService.ValidateBranchOffice(branchOfficeId, branchOfficeCode, franchiseGroupId,
                                                                     franchiseGroupCode);

            return new SaleProviderBranchOfficeResponse
                       {
                           BranchOffice = new SaleProviderBranchOfficeDto
                                              {
                                                  FranchiseGroupId = branchOffice.FranchiseGroupId,
                                                  FranchiseGroupName = branchOffice.FranchiseGroup.Name,
                                                  FranchiseGroupCode = branchOffice.FranchiseGroup.Code,
                                                  Name = branchOffice.Name,
                                                  Code = branchOffice.Code,
                                                  Id = branchOffice.Id,
                                                  ActivatedDate = branchOffice.ActivatedDate,
                                                  DeactivatedDate = branchOffice.DeactivatedDate,
                                                  ManualExchangeEnabled = franchiseService.GetBranchOfficeManualExchangeValidToDate(branchOfficeId),
                                              }
                       };
        }

        #endregion

        #region SaleContext

        /// <summary>
        /// Maps the provider DTO into a SaleAddDto. SaleDate and ComunicationData are left null for
        /// the service. The sale is saved, its gift result is loaded, and the response carries
        /// screen content built from that gift.
        /// </summary>
        public SaleProviderSaleResponse AddSale(SaleProviderSaleDto saleProvider, Guid branchOfficeId)
        {
            var saleService = new SaleService(SmartLoyaltyCtx);

            // SalePromotions keeps one entry per distinct non-null SalePromotionId among the
            // detail rows. Distinct keeps the first row with each id, so its PromotionId wins, and
            // a null PromotionId becomes 0. Rows with ids 7, 7, null and 9 yield two entries, 7
            // and 9. Detail still gets all four rows.
            var saleProviderDto = new SaleAddDto
            {
                CardNumber = saleProvider.CardNumber,
                CustomerUidCode = saleProvider.CustomerUidCode,
                CustomerUidSerie = saleProvider.CustomerUidSerie,
                ComunicationData = null,
                BranchOfficeId = branchOfficeId,
                CustomerCardId = saleProvider.CustomerCardId,
                CustomerId = saleProvider.CustomerId,
                Delivery = saleProvider.Delivery,
                PaymentTypeCode = saleProvider.PaymentTypeCode,
                SaleDate = null,
                SalePromotions = saleProvider.Detail.Where(r => r.SalePromotionId != null).Distinct(new EqualitySalePromotion()).Select(r => new SalePromotionDto
                    {
                        Id = r.SalePromotionId.GetValueOrDefault(),
                        PromotionId = r.PromotionId == null ? 0 : r.PromotionId.GetValueOrDefault(),
                    }).ToList(),
                Detail = saleProvider.Detail.Select(r => new SaleDetailDto
                    {
                        Amount = r.Amount,
                        PosArticleRef = r.PosArticleRef,
                        ArticleId = r.ArticleId,
                        SalePromotionId = r.SalePromotionId,
                    }).ToList()
            };

            // The sale must be saved first, because GetSaleGift needs the id it is given.
            var sale = saleService.AddSale(saleProviderDto);
            var saleGift = saleService.GetSaleGift(sale.Id);

            // The card number and uid in the response are echoed from the request, not read back
            // from the saved sale.
            return AdapterHelper.AdaptSaleToResponse(sale, saleProvider.CardNumber, saleProvider.CustomerUidCode, saleProvider.CustomerUidSerie, GetComunicationData(saleGift, sale.Id));
        }

        #endregion

        #region CardServiceContext

        /// <summary>
        /// With no registered customer for the uid, it records the card as pending, and any earlier
        /// pending card is passed along as the previous card. With a customer, it adds the card to
        /// the customer and reports both the new and the replaced card.
        /// </summary>
        public SaleProviderActivateCardResponse ActivateCard(string cardNumber, string uidCode, string uidSerie, Guid branchOfficeId)
        {
            Card card = null;
            Customer customer;
            Customer customerCard;
            CustomerService customerService;
            CardService cardService;
            CardPendingAffiliate cardPendingAffiliate;

            // Only the serie is trimmed; uidCode is used as given. The trimmed value is the one
            // used in every lookup and record below.
            uidSerie = uidSerie.Trim();
            customerService = new CustomerService(SmartLoyaltyCtx);
            customer = customerService.GetCustomer(uidCode, uidSerie);

            if (customer == null)
            {
                cardService = new CardService(SmartLoyaltyCtx);
                // Unlike NewCard, a missing pending record does not stop the call. The previous
                // card simply stays null and a pending record is still added.
                cardPendingAffiliate = cardService.GetCardPendingAffiliate(uidCode, uidSerie);
                if (cardPendingAffiliate != null)
                {
                    card = cardPendingAffiliate.Card;
                }
                cardPendingAffiliate = cardService.AddCardPendingAffiliate(cardNumber, uidCode, uidSerie, branchOfficeId);
                return AdapterHelper.AdaptActivateCardPendingToResponse(cardPendingAffiliate, card, uidCode, uidSerie);

            }
            // Read before the new card is added, so it holds the card being replaced rather than
            // the new one.
            card = customer.ActiveCard.Card;
            // The new card is valid from the current UTC date with the time cut off.
            customerCard = customerService.AddCustomerCard(customer.Id,
                                                           new CardDto
                                                               {
                                                                   Number = cardNumber,
                                                                   ValidSince = DateTime.UtcNow.Date,
                                                                   BranchOfficeId = branchOfficeId
                                                               });

            return AdapterHelper.AdaptActivateCardToResponse(customerCard.ActiveCard.Card, card, customer, branchOfficeId, UserManagementSvc);

        }

        /// <summary>
        /// Refuses in this order: a pending customer whose data is still within its validity
        /// window, a registered customer with this uid, or an existing pending card for this uid.
        /// Only when all three pass is a pending card recorded, with no previous card.
        /// </summary>
        public SaleProviderActivateCardResponse NewSubscription(string cardNumber, string uidCode, string uidSerie, Guid branchOfficeId)
        {
            CustomerService customerService;
            CustomerPendingAffiliate customerPendingAffiliate;

            uidSerie = uidSerie.Trim();
            customerService = new CustomerService(SmartLoyaltyCtx);
            customerPendingAffiliate = customerService.GetCustomerPendingAffiliateByUid(uidCode, uidSerie);

            if (customerPendingAffiliate != null)
            {
                var dataInVigency = customerPendingAffiliate.ActivatedDate;
                // DateTime drops the offset, so the stored clock time is compared directly with
                // the UTC clock. With the default of 1 day and an offset of zero, a record
                // activated at 10:00 yesterday blocks until 10:00 today. An expired record does
                // not block, and it is not removed here.
                if (dataInVigency.AddDays(GetPendingCustomerDataVigency()).DateTime >= DateTime.UtcNow)
                {
                    throw BusinessRulesCode.PendingCustomerExistsAndDataInVigency.NewBusinessException();
                }
            }

            if (customerService.GetCustomer(uidCode, uidSerie) != null)
            {
                throw BusinessRulesCode.CustomerExists.NewBusinessException();
            }

            var cardService = new CardService(SmartLoyaltyCtx);
            var cardPendingExists = cardService.GetCardPendingAffiliate(uidCode, uidSerie);

            if (cardPendingExists != null)
            {
                throw BusinessRulesCode.PendingCustomerExists.NewBusinessException();
            }

            var cardPendingAffiliate = cardService.AddCardPendingAffiliate(cardNumber, uidCode, uidSerie, branchOfficeId);
            return AdapterHelper.AdaptActivateCardPendingToResponse(cardPendingAffiliate, null, uidCode, uidSerie);


        }

        /// <summary>
        /// Same flow as ActivateCard, except that a uid with neither a registered customer nor a
        /// pending card is refused with NotYetSubscribed instead of creating a first pending
        /// record.
        /// </summary>
        public SaleProviderActivateCardResponse NewCard(string cardNumber, string uidCode, string uidSerie, Guid branchOfficeId)
        {
            CustomerService customerService;
            Customer customer;
            Card card;
            Customer customerCard;
            CardService cardService;
            CardPendingAffiliate cardPendingAffiliate;

            uidSerie = uidSerie.Trim();
            customerService = new CustomerService(SmartLoyaltyCtx);
            customer = customerService.GetCustomer(uidCode, uidSerie);

            cardService = new CardService(SmartLoyaltyCtx);

            if (customer == null)
            {
                cardPendingAffiliate = cardService.GetCardPendingAffiliate(uidCode, uidSerie);
                if (cardPendingAffiliate == null)
                {
                    throw BusinessRulesCode.NotYetSubscribed.NewBusinessException();
                }
                // The earlier pending card is reported as the previous card, and a new pending
                // record is then added for the new number.
                card = cardPendingAffiliate.Card;
                cardPendingAffiliate = cardService.AddCardPendingAffiliate(cardNumber, uidCode, uidSerie, branchOfficeId);
                return AdapterHelper.AdaptActivateCardPendingToResponse(cardPendingAffiliate, card, uidCode, uidSerie);
            }
            // Captured before AddCustomerCard, so the response can show the card being replaced
            // next to the new active one.
            card = customer.ActiveCard.Card;

            customerCard = customerService.AddCustomerCard(customer.Id,
                                                           new CardDto
                                                               {
                                                                   Number = cardNumber,
                                                                   ValidSince = DateTime.UtcNow.Date,
                                                                   BranchOfficeId = branchOfficeId
                                                               });

            return AdapterHelper.AdaptActivateCardToResponse(customerCard.ActiveCard.Card, card, customer, branchOfficeId, UserManagementSvc);
        }

        #endregion

        #region SaleContext

        /// <summary>
        /// All checks on the sale, uid and branch happen inside SaleService.InvalidateSale. This
        /// method only adapts the result, passing the branch and the user service to the adapter.
        /// </summary>
        public SaleProviderInvalidateSaleResponse InvalidateSale(int saleId, string uidCode, string uidSerie, Guid branchOfficeId)
        {
            var saleService = new SaleService(SmartLoyaltyCtx);

            var invalidatedSale = saleService.InvalidateSale(saleId, uidCode, uidSerie, branchOfficeId);

            return AdapterHelper.AdaptInvalidateSaleToResponse(invalidatedSale, branchOfficeId, UserManagementSvc);

        }

        /// <summary>
        /// Same pattern as InvalidateSale: ExchangeService validates and invalidates the exchange,
        /// and the adapter shapes the response.
        /// </summary>
        public SaleProviderInvalidateExchangeResponse InvalidateExchange(int exchangeId, string uidCode, string uidSerie, Guid branchOfficeId)
        {
            var exchangeService = new ExchangeService(SmartLoyaltyCtx);
            var invalidatedExchange = exchangeService.InvalidateExchange(exchangeId, uidCode, uidSerie, branchOfficeId);
            return AdapterHelper.AdaptInvalidateExchangeToResponse(invalidatedExchange, branchOfficeId, UserManagementSvc);
        }

        #endregion

        #region ExchangeContext

        /// <summary>
        /// Maps the provider exchange into an ExchangeDto with ExchangeDate left null. Unlike
        /// AddSale, rows are not filtered for a missing link id before the distinct step.
        /// </summary>
        public SaleProviderExchangeResponse AddExchange(SaleProviderExchangeDto exchangeProvider, Guid branchOfficeId)
        {
            var exchangeDto = new ExchangeDto
            {
                BranchOfficeId = branchOfficeId,
                CustomerCardId = exchangeProvider.CustomerCardId,
                CustomerId = exchangeProvider.CustomerId,
                ExchangeDate = null,
                ExchangeExchangeOptions = exchangeProvider.Detail.Distinct(new EqualityExchangeExchangeOption()).Select(r => new ExchangeExchangeOptionDto
                {
                    Id = r.ExchangeExchangeOptionId,
                    ExchangeOptionId = r.ExchangeOptionId
                }).ToList(),
                Detail = exchangeProvider.Detail.Select(r => new ExchangeDetailDto
                {
                    Amount = r.Amount,
                    ArticleId = r.ArticleId,
                    ExchangeExchangeOptionId = r.ExchangeExchangeOptionId
                }).ToList()
            };

            var exchangeService = new ExchangeService(SmartLoyaltyCtx);

            var exchange = exchangeService.AddExchange(exchangeDto);

            return AdapterHelper.AdaptExchangeToResponse(exchange);
        }
        #endregion

        #region ProductContext

        /// <summary>
        ///  Retorna la información de un artículo (producto) 
        /// </summary>
        /// <param name="articleId">Nùmero del artículo</param>
        /// <param name="branchOfficeId">Id de Sucursal</param>
        /// <returns>SaleProviderArticleResponse con articleDto</returns>
        public SaleProviderArticleResponse GetArticle(int articleId, Guid branchOfficeId)
        {
            var productService = new ProductService(SmartLoyaltyCtx);
            var product = productService.GetProduct(articleId);

            // A missing product is reported as a business exception rather than as an empty
            // article.
            if (product == null)
            {
                throw BusinessRulesCode.ProductNotExists.NewBusinessException();
            }

            return new SaleProviderArticleResponse
                       {
                           Article = AdapterHelper.ToDto(product)
                       };
        }

        /// <summary>
        /// Retorna la lista de productos que se encuentran disponibles de acuerdo a la nueva regla de vigencia
        /// </summary>
        /// <param name="branchOfficeId">Id de Sucursal</param>
        /// <returns>SaleProviderArticleListResponse</returns>
        public SaleProviderArticleListResponse QueryAvailableArticle(Guid branchOfficeId)
        {
            var productService = new ProductService(SmartLoyaltyCtx);

            // Page 1 with Int32.MaxValue as page size fetches every matching product in one page,
            // ordered by Id. The "Available" spec takes no value and no branch.
            var products = productService.QueryProduct(1, Int32.MaxValue, new List<SortInfo>
                                                                                 {
                                                                                     new SortInfo
                                                                                         {
                                                                                             Direction = OrderDirection.Ascending,
                                                                                             Field = "Id"
                                                                                         }
                                                                                 }, new FilterInfo
                                                                                        {
                                                                                            Spec = "Available",
                                                                                            Value = null
                                                                                        });

            return new SaleProviderArticleListResponse()
                       {
                           Articles = (from r in products
                                       select new SaleProviderArticleDto
                                                  {
                                                      // Each entry is marked as a product; only id, name,
                                                      // points and weight are copied.
                                                      Id = r.Id,
                                                      Name = r.Name,
                                                      Points = r.Points,
                                                      WeightGrams = r.WeightGrams,
                                                      IsProduct = true,
                                                  }).ToList()
                       };
        }

        #endregion

        #region PromotionQueryService

        /// <summary>
        /// Retorna la lista de promociones activas de acuerdo a la nueva regla de vigencia
        /// </summary>
        /// <param name="timeZone">Zona horaria local</param>
        /// <param name="branchOfficeId">Id de Sucursal</param>
        /// <returns>SaleProviderPromotionListResponse listado de promociones activas</returns>
        public SaleProviderPromotionListResponse QueryActivePromotion(string timeZone, Guid branchOfficeId)
        {
            var promotionService = new PromotionService(SmartLoyaltyCtx);
            // The time zone string goes to the "Active" filter and to PrepareNextQueryPos. That
            // method reads it with TimeZoneInfo.FromSerializedString, so it must be a serialized
            // TimeZoneInfo and not a plain id.
            var promotions = promotionService.QueryPromotion(1, Int32.MaxValue, new List<SortInfo>
                                                                                    {
                                                                                        new SortInfo
                                                                                            {
                                                                                                Direction = OrderDirection.Ascending,
                                                                                                Field = "Id"
                                                                                            }
                                                                                    }, new FilterInfo
                                                                                            {
                                                                                                Spec = "Active",
                                                                                                Value = timeZone
                                                                                            }, branchOfficeId);



            // ValidTo tells the point of sale when to query again. It is computed after the list,
            // in a separate set of service calls.
            SaleProviderPromotionListResponse promotionResponses = new SaleProviderPromotionListResponse()
                {

                    Promotions = (from r in promotions
                                  select AdapterHelper.ToDto(r)).ToList(),
                    ValidTo = PrepareNextQueryPos(timeZone,promotionService)
                };


            return promotionResponses;
        }


        /// <summary>
        /// Queries options under the "Available" spec for the time zone, then drops the ids listed
        /// in the ExcludeExchangeOptionIds setting. The exclusion runs in memory on the query
        /// result, after the service call.
        /// </summary>
        public SaleProviderExchangeOptionListResponse QueryAvailableExchangeOption(string timeZone, Guid branchOfficeId)
        {
            var exchangeOptionService = new ExchangeOptionService(SmartLoyaltyCtx);
            var arrayExchangeOptionIds = GetExcludeExchangeOption();
            var exchangeOptions = exchangeOptionService.QueryExchangeOption(1, Int32.MaxValue, new List<SortInfo>
                                                                                 {
                                                                                     new SortInfo
                                                                                     {
                                                                                         Direction = OrderDirection.Ascending,
                                                                                         Field = "Id"
                                                                                     }
                                                                                 }, new FilterInfo
                                                                                        {
                                                                                            Spec = "Available",
                                                                                            Value = timeZone
                                                                                        }).Where(eo => !arrayExchangeOptionIds.Contains(eo.Id));

            return new SaleProviderExchangeOptionListResponse
                   {
                       ExchangeOptions = (from r in exchangeOptions
                              select AdapterHelper.ToDto(r)).ToList()
                   };
        }

        /// <summary>
        /// Reads a comma-separated id list. A missing setting gives an empty list. "3, 7" gives 3
        /// and 7, since int.Parse accepts surrounding spaces. An empty value or a trailing comma
        /// leaves an empty piece, and int.Parse throws FormatException on it.
        /// </summary>
        private static IEnumerable<int> GetExcludeExchangeOption()
        {

            var excludeExchangeOption = new List<int>();

            var result = ConfigurationManager.AppSettings["ExcludeExchangeOptionIds"];
            if (result != null)
                excludeExchangeOption.AddRange(result.Split(',').Select(int.Parse));

            return excludeExchangeOption.ToArray();

        }

        /// <summary>
        /// Same as QueryAvailableExchangeOption, but with the "Active" spec. The same configured
        /// exclusions are applied.
        /// </summary>
        public SaleProviderExchangeOptionListResponse QueryActiveExchangeOption(string timeZone, Guid branchOfficeId)
        {
            var exchangeOptionService = new ExchangeOptionService(SmartLoyaltyCtx);
            var arrayExchangeOptionIds = GetExcludeExchangeOption();
            var exchangeOptions = exchangeOptionService.QueryExchangeOption(1, Int32.MaxValue, new List<SortInfo>
                                                                                 {
                                                                                     new SortInfo
                                                                                     {
                                                                                         Direction = OrderDirection.Ascending,
                                                                                         Field = "Id"
                                                                                     }
                                                                                 }, new FilterInfo
                                                                                        {
                                                                                            Spec = "Active",
                                                                                            Value = timeZone
                                                                                        }).Where(eo => !arrayExchangeOptionIds.Contains(eo.Id));

            

            return new SaleProviderExchangeOptionListResponse

                {
                    ExchangeOptions = (from r in exchangeOptions
                              select AdapterHelper.ToDto(r)).ToList()
                };
        }

        /// <summary>
        /// Retorna la lista de promociones disponibles de acuerdo a la nueva regla de vigencia
        /// </summary>
        /// <param name="timeZone">Zona horaria local</param>
        /// <param name="branchOfficeId">Id de Sucursal</param>
        /// <returns>SaleProviderPromotionDetailedListResponse listado de promociones disponibles</returns>
        public SaleProviderPromotionDetailedListResponse QueryAvailablePromotion(string timeZone, Guid branchOfficeId)
        {
            var promotionService = new PromotionService(SmartLoyaltyCtx);
            // Same query shape as QueryActivePromotion with the "Available" spec. The results use
            // the detailed DTO, and no next-query time is computed.
            var promotions = promotionService.QueryPromotion(1, Int32.MaxValue, new List<SortInfo>
                                                                                    {
                                                                                        new SortInfo
                                                                                            {
                                                                                                Direction = OrderDirection.Ascending,
                                                                                                Field = "Id"
                                                                                            }
                                                                                    }, new FilterInfo
                                                                                            {
                                                                                                Spec = "Available",
                                                                                                Value = timeZone
                                                                                            }, branchOfficeId);

            return new SaleProviderPromotionDetailedListResponse
                       {
                           Promotions = (from r in promotions
                                         select AdapterHelper.ToDetailedDto(r)).ToList()
                       };
        }

        /// <summary>
        /// Retorna la lista de promociones activas, exclusivas y/o compartidas de un cliente
        /// </summary>
        /// <param name="customerId">Id del cliente</param>
        /// <param name="zoneInfo">string con la diferencia horaria con el UTC</param>
        /// <param name="branchOfficeId">Id de sucursal</param>
        /// <returns>lista de SaleProviderPromotionDto</returns>
        public SaleProviderPromotionListResponse QueryActiveCustomerPromotion(Guid customerId, string zoneInfo, Guid branchOfficeId)
        {
            // Resolves the uid from the customer's Person record and then follows the same path as
            // the uid overload. An unknown id throws CustomerNotExists.
            var customerService = new CustomerService(SmartLoyaltyCtx);
            var customer = customerService.GetCustomer(customerId);
            if (customer == null)
            {
                throw BusinessRulesCode.CustomerNotExists.NewBusinessException();
            }
            return PromosByCustomer(customer.Person.UidCode, customer.Person.UidSerie, zoneInfo, branchOfficeId);
        }

        /// <summary>
        /// Retorna la lista de promociones activas, exclusivas y/o compartidas de un cliente
        /// </summary>
        /// <param name="uidCode">UidCode</param>
        /// <param name="uidSerie">UidSerie</param>
        /// <param name="zoneInfo">string con la diferencia horaria con el UTC</param>
        /// <param name="branchOfficeId">Id de sucursal</param>
        /// <returns>lista de SaleProviderPromotionDto</returns>
        public SaleProviderPromotionListResponse QueryActiveCustomerPromotion(string uidCode, string uidSerie, string zoneInfo, Guid branchOfficeId)
        {
            // Unlike the Guid overload, it does not check first that a customer exists for the
            // uid.
            return PromosByCustomer(uidCode, uidSerie, zoneInfo, branchOfficeId);
        }
        #endregion


        #region CustomerQueryService
        /// <summary>
        /// Generación de un código de recupero de cuenta 
        /// </summary>
        /// <param name="cardNumber">Número de tarjeta</param>
        /// <param name="uidCode">UidCode</param>
        /// <param name="uidSerie">UidSerie</param>
        /// <param name="branchOfficeId">Id de la sucursal</param>
        /// <param name="userCode">Código de usuario</param>
        /// <param name="userName">Nombre de usuario</param>
        public SaleProviderRecoveryCodeOfAccountResponse NewRecoveryCodeOfAccount(string cardNumber, string uidCode,
            string uidSerie, Guid branchOfficeId, string userCode, string userName)
        {
            var customerService = new CustomerService(SmartLoyaltyCtx);
            // CustomerService creates the recovery code. The code is stored encoded and is
            // returned decoded, while the uid and card number are echoed from the arguments.
            var customerRecoveryCode = customerService.NewRecoveryCode(cardNumber, uidCode, uidSerie, branchOfficeId, userCode, userName);

            return new SaleProviderRecoveryCodeOfAccountResponse
                       {
                           UidCode = uidCode,
                           UidSerie = uidSerie,
                           CardNumber = cardNumber,
                           RecoveryCode = Crypto.Decode(customerRecoveryCode.RecoveryCode,0),
                           RecoveryCodeDate = customerRecoveryCode.GeneratedDate
                       };
        }


        #endregion

        /// <summary>
        /// The template path is built from the AppDomain's DataDirectory setting. If that setting
        /// is unset, the file is looked up in the working folder.
        /// </summary>
        private static string GetCommunicationDataPath()
        {

            return System.IO.Path.Combine(Convert.ToString(AppDomain.CurrentDomain.GetData("DataDirectory")), "CommunicationData.xml");
        }

        #region AuxMethods
        /// <summary>
        /// Turns a minute count into an hour of 0 to 23, where values above 1440 count into the
        /// next day. For example 600 gives 10, 1439 gives 23, 1440 gives 0, 1500 gives 1 (25 - 24)
        /// and 2880 gives 0. Integer division drops the minutes, so 1499 gives 0.
        /// </summary>
        private static int ConstructHour(int hourInMinute)
        {
            int hour;
            if (hourInMinute > 1440)
            {
                hour = ((hourInMinute / 60) == 48) ? 0 : ((hourInMinute / 60) - 24);
            }
            else
            {
                hour = ((hourInMinute / 60) == 24) ? 0 : (hourInMinute / 60);
            }

            return hour;
        }

        /// <summary>
        /// Works out when the point of sale should query promotions again. The result is the
        /// earliest of the default next-query time and any moment still ahead today at which a
        /// promotion starts or ends. Candidates come from the promotion service, reduced to one
        /// time-based and one date-based pick.
        /// </summary>
        private DateTimeOffset PrepareNextQueryPos(string timeZone, PromotionService promotionSvc)
        {
            Result032 resultFinalDateS = null, resultFinalTime = null;
            DateTimeOffset? finalDateS = null, finalDateE = null;
            // Only BaseUtcOffset is applied, so the local time ignores daylight saving. Every
            // DateTimeOffset built later in this method uses the same base offset.
            DateTimeOffset nowLocal = DateTimeOffset.UtcNow.ToOffset(TimeZoneInfo.FromSerializedString(timeZone).BaseUtcOffset);
            DateTimeOffset nextDate = NextDateConsult(timeZone, nowLocal);

            // Passes the local date and minute of day, so 14:35 becomes 875, together with four
            // state codes. Each candidate's PromotionState tells which of the four cases it was
            // returned for.
            var candidates = promotionSvc.GetPromotionValidSinceDateForPos(nowLocal.Date,
                                                                                nowLocal.Hour * 60 + nowLocal.Minute,
                                                                                CodeConst.PromotionQuery.StartingDate.Code,
                                                                                CodeConst.PromotionQuery.ExpiringDate.Code,
                                                                                CodeConst.PromotionQuery.StartingMinute.Code,
                                                                                CodeConst.PromotionQuery.ExpiringMinute.Code)
                                                                    .ToList();

            // With no candidates, the default next-query time from NextDateConsult is the answer.
            if (candidates.Count == 0)
            {
                return nextDate;
            }

            // Date-based picks: the starting candidate with the earliest ValidSinceDate, and the
            // expiring candidate with the earliest ValidToDate.
            var finalResultS = (from  p in candidates
                                where (p.PromotionState.Equals(CodeConst.PromotionQuery.StartingDate.Code))
                                orderby p.ValidSinceDate
                                select p).FirstOrDefault();
                                                      
            var finalResultE = (from p in candidates
                                where (p.PromotionState.Equals(CodeConst.PromotionQuery.ExpiringDate.Code))
                                orderby p.ValidToDate
                                select p).FirstOrDefault();


            // Starting-minute candidates are split at 1440 because ConstructHour treats values
            // past a day differently. Each half keeps the first candidate whose hour is later than
            // the current hour. Only hours are compared, so at 14:10 a start at 14:50 (890) is
            // skipped and one at 15:00 (900) is kept.
            var resultSerie = (from p in candidates
                       where p.PromotionState.Equals(CodeConst.PromotionQuery.StartingMinute.Code)
                       orderby p.ValidSinceMinute
                       select p);

           
            var resultFinalHour = (from p in resultSerie.ToList().Where(p => p.ValidSinceMinute <= 1440)
                                   where ConstructHour(p.ValidSinceMinute) > nowLocal.Hour
                                   orderby p.ValidSinceMinute
                                   select p).FirstOrDefault();

            var resultFinalMinute = (from p in resultSerie.ToList().Where(p => p.ValidSinceMinute > 1440)
                                     where ConstructHour(p.ValidSinceMinute) > nowLocal.Hour
                                     orderby p.ValidSinceMinute
                                     select p).FirstOrDefault();

            // Takes the starting pick with the earlier hour. When the hours are equal, the one
            // above 1440 is chosen, because the test is strictly less-than.
            Result032 resultsS = null;
            if (resultFinalHour != null && resultFinalMinute != null)
            {
                resultsS = (ConstructHour(resultFinalHour.ValidSinceMinute) <
                             ConstructHour(resultFinalMinute.ValidSinceMinute))
                               ? resultFinalHour
                               : resultFinalMinute;
            }
            else if (resultFinalHour != null) { resultsS = resultFinalHour; }
            else if (resultFinalMinute != null) { resultsS = resultFinalMinute; }


            // Same selection as for starts, applied to expiring-minute candidates and their
            // ValidToMinute.
            var resultSerieE = (from p in candidates
                                where p.PromotionState.Equals(CodeConst.PromotionQuery.ExpiringMinute.Code)
                                orderby p.ValidToMinute
                                select p);

            var resultFinalHourE = (from p in resultSerieE.ToList().Where(p => p.ValidToMinute <= 1440)
                                    where ConstructHour(p.ValidToMinute) > nowLocal.Hour
                                    orderby p.ValidToMinute
                                    select p).FirstOrDefault();

            var resultFinalMinuteE = (from p in resultSerieE.ToList().Where(p => p.ValidToMinute > 1440)
                                      where ConstructHour(p.ValidToMinute) > nowLocal.Hour
                                      orderby p.ValidToMinute
                                      select p).FirstOrDefault();

            Result032 resultsEs = null;
            if (resultFinalHourE != null && resultFinalMinuteE != null)
            {
                resultsEs = (ConstructHour(resultFinalHourE.ValidToMinute) <
                             ConstructHour(resultFinalMinuteE.ValidToMinute))
                               ? resultFinalHourE
                               : resultFinalMinuteE;
            }
            else if (resultFinalHourE != null) { resultsEs = resultFinalHourE; }
            else if (resultFinalMinuteE != null) { resultsEs = resultFinalMinuteE; }


            // With both a start and an end pick, the one with the earlier hour wins, and the start
            // wins a tie. At 14:10, a start at 900 (hour 15) beats an end at 1080 (hour 18).
            if (resultsS != null && resultsEs != null)
            {
                if (ConstructHour(resultsS.ValidSinceMinute) > nowLocal.Hour &&
                    ConstructHour(resultsEs.ValidToMinute) > nowLocal.Hour)
                {
                    resultFinalTime = ConstructHour(resultsS.ValidSinceMinute) <= ConstructHour(resultsEs.ValidToMinute)
                                ? resultsS
                                : resultsEs;
                }
                else if (ConstructHour(resultsS.ValidSinceMinute) > nowLocal.Hour)
                {
                    resultFinalTime = resultsS;
                }
                else if (ConstructHour(resultsEs.ValidToMinute) > nowLocal.Hour)
                {
                    resultFinalTime = resultsEs;
                }
            }
            // Otherwise whichever pick exists is used. The end pick is assigned last, so it takes
            // precedence whenever both are present.
            if (resultFinalTime == null)
            {
                if (resultsS != null) 
                { resultFinalTime = resultsS; }
                if (resultsEs != null) 
                { resultFinalTime = resultsEs; }
            }

            // Compares the start's ValidSinceDate with the end's ValidToDate and keeps the
            // earlier, with the start winning a tie. If only one exists, that one is kept.
            if (finalResultS != null && finalResultE != null)
            {
                resultFinalDateS = (finalResultS.ValidSinceDate <= finalResultE.ValidToDate) ? finalResultS : finalResultE;
            }
            if (resultFinalDateS == null)
            {
                if (finalResultS != null) 
                { resultFinalDateS = finalResultS; }
                if (finalResultE != null) 
                { resultFinalDateS = finalResultE; }
            }

            // Both picks become moments today through ConstructFinalDate, which returns null for a
            // moment already past. For the date-based pick it also reads only the minute fields;
            // its dates are not used to build the moment.
            if (resultFinalTime != null) {finalDateS = ConstructFinalDate(resultFinalTime, nowLocal, timeZone); }
            if (resultFinalDateS != null) { finalDateE = ConstructFinalDate(resultFinalDateS, nowLocal, timeZone); }

            // Returns the earliest of nextDate and whichever built moments exist. For example, a
            // nextDate of 20:00 and a moment at 15:30 give 15:30; if neither moment exists,
            // nextDate is returned.
            if (finalDateS.HasValue && !finalDateE.HasValue)
            {
                return nextDate <= finalDateS ? nextDate : finalDateS.Value;
            }
            if (!finalDateS.HasValue && finalDateE.HasValue)
            {
                return nextDate <= finalDateE ? nextDate : finalDateE.Value;
            }
            if (finalDateS.HasValue && finalDateE.HasValue)
            {
                if (finalDateS.GetValueOrDefault() <= finalDateE.GetValueOrDefault())
                    return nextDate <= finalDateS ? nextDate : finalDateS.Value;
                if (finalDateS.GetValueOrDefault() > finalDateE.GetValueOrDefault())
                    return nextDate <= finalDateE ? nextDate : finalDateE.Value;
            }

            return nextDate;


        }

        /// <summary>
        /// Picks the hour from whichever of ValidSinceMinute and ValidToMinute maps to a later hour
        /// than now, taking the earlier one when both do. It pairs that hour with the field's
        /// minutes, places the result on today's local date, and returns null if that moment is not
        /// after now.
        /// </summary>
        private DateTimeOffset? ConstructFinalDate(Result032 resultDate, DateTimeOffset nowLocal, string timeZone)
        {
            int modHour;
            int modMinute;
            if (ConstructHour(resultDate.ValidSinceMinute) > nowLocal.Hour && ConstructHour(resultDate.ValidToMinute) > nowLocal.Hour)
            {
                // At 14:10 with a start of 930 (15:30) and an end of 1200 (20:00), this gives hour
                // 15. The minute then comes from 930 % 60 = 30, so the result is 15:30 today.
                modHour = (ConstructHour(resultDate.ValidSinceMinute) <= ConstructHour(resultDate.ValidToMinute))
                              ? ConstructHour(resultDate.ValidSinceMinute)
                              : ConstructHour(resultDate.ValidToMinute);
                // The minute follows the same field as the hour. The assignment also writes the
                // reduced value back into the candidate, so after this call ValidSinceMinute or
                // ValidToMinute holds only 0 to 59.
                modMinute = (ConstructHour(resultDate.ValidSinceMinute) > ConstructHour(resultDate.ValidToMinute))
                            ? (resultDate.ValidToMinute = resultDate.ValidToMinute % 60)
                            : (resultDate.ValidSinceMinute = resultDate.ValidSinceMinute % 60);
            }
            else if (ConstructHour(resultDate.ValidSinceMinute) > nowLocal.Hour)
            {
                modHour = ConstructHour(resultDate.ValidSinceMinute);
                modMinute = (resultDate.ValidSinceMinute = resultDate.ValidSinceMinute % 60);
            }
            else if (ConstructHour(resultDate.ValidToMinute) > nowLocal.Hour)
            {
                modHour = ConstructHour(resultDate.ValidToMinute);
                modMinute = (resultDate.ValidToMinute = resultDate.ValidToMinute % 60);
            }
            else
            {
                // When neither field is ahead of the current hour, midnight today is built. That
                // is earlier than now, so the null check below discards it.
                modHour = 0;
                modMinute = 0;
            }



            // Uses nowLocal's year, month and day with the zone's base offset. A chosen hour past
            // midnight therefore still lands on today's date, and the null check below then drops
            // it as already past.
            DateTimeOffset? finalDate = new DateTimeOffset(nowLocal.Year, nowLocal.Month, nowLocal.Day, modHour, modMinute, 0, TimeZoneInfo.FromSerializedString(timeZone).BaseUtcOffset);
            // Comparison is by instant, so a moment equal to now is kept and only strictly earlier
            // ones become null.
            finalDate = (finalDate < nowLocal) ? null : finalDate;
            return finalDate;
        }

        /// <summary>
        /// Adds the NextPosQueryInHours setting (default 6) to now. If that lands in the next year,
        /// month or day, it returns the midnight that opens it instead. 10:00 gives 16:00 the same
        /// day, 21:00 gives midnight of the next day, and the last evening of December gives the
        /// first of January.
        /// </summary>
        private DateTimeOffset NextDateConsult(string timeZone, DateTimeOffset nowLocal)
        {
            // The year test comes first, so crossing into January is caught here and never reaches
            // the month test, which compares month numbers.
            if (nowLocal.AddHours(GetNextPosQuery()).Year > nowLocal.Year)
            {
                var nextYear = nowLocal.AddYears(1);
                return new DateTimeOffset(nextYear.Year, 1,
                                 1, 0, 0, 0, TimeZoneInfo.FromSerializedString(timeZone).BaseUtcOffset);
            }
            if (nowLocal.AddHours(GetNextPosQuery()).Month > nowLocal.Month)
            {
                var nextMonth = nowLocal.AddMonths(1);
                return new DateTimeOffset(nextMonth.Year, nowLocal.AddMonths(1).Month,
                                 1, 0, 0, 0, TimeZoneInfo.FromSerializedString(timeZone).BaseUtcOffset);

            }
            if (nowLocal.AddHours(GetNextPosQuery()).Day > nowLocal.Day)
            {
                var nextDay = nowLocal.AddDays(1);
                return new DateTimeOffset(nextDay.Year, nowLocal.AddDays(1).Month,
                                 nowLocal.AddDays(1).Day, 0, 0, 0, TimeZoneInfo.FromSerializedString(timeZone).BaseUtcOffset);

            }
            // The setting is read again on each comparison. A non-integer value throws
            // FormatException here through int.Parse.
            return nowLocal.AddHours(GetNextPosQuery());
        }

        /// <summary>
        /// Retorna la cantidad de promociones de venta registradas para la promoción
        /// </summary>
        /// <param name="promotionId">Id de la promoción</param>
        public int GetCountSalePromotion(int promotionId)
        {
            // Counts through SaleService on the shared context; nothing else is done here.
            var saleService = new SaleService(SmartLoyaltyCtx);
            return saleService.GetCountSalePromotion(promotionId);
        }

        /// <summary>
        /// Gets the customer's availability entries from PromotionService. When there are any, it
        /// queries promotions under the "ListPromotion" spec, passing the entry keys joined with
        /// commas, so keys 4 and 9 are sent as "4,9". Each result is adapted together with the
        /// entries. With no entries, an empty list is returned without a query.
        /// </summary>
        private SaleProviderPromotionListResponse PromosByCustomer(string uidCode, string uidSerie, string zoneInfo, Guid branchOfficeId)
        {
            var promotionService = new PromotionService(SmartLoyaltyCtx);
            var promotionCustomer = promotionService.PromotionCustomerByAvailibility(uidCode, uidSerie, branchOfficeId, zoneInfo);
            if (promotionCustomer.Any())
            {
                var promotions = promotionService.QueryPromotion(1, Int32.MaxValue, new List<SortInfo>
                                                                                        {
                                                                                            new SortInfo
                                                                                                {
                                                                                                    Direction = OrderDirection.Ascending,
                                                                                                    Field = "Id"
                                                                                                }
                                                                                        }, new FilterInfo
                                                                                               {
                                                                                                   Spec = "ListPromotion",
                                                                                                   Value = string.Join(",", promotionCustomer.Select(r => r.Key))
                                                                                               }, branchOfficeId);

                return new SaleProviderPromotionListResponse()
                    {Promotions = (from r in promotions select AdapterHelper.ToDto(r, promotionCustomer)).ToList()};
            }

            return new SaleProviderPromotionListResponse()
                                   {
                                Promotions = new List<SaleProviderPromotionDto>()
                    };
        }

        /// <summary>
        /// Retorna los mensajes.
        /// </summary>
        private SaleProviderComunicationDataDto GetComunicationData(SaleGiftDto gift, int saleId)
        {
            // Builds the screen content shown after a sale from the gift result and the
            // CommunicationData.xml file. The gift's Result code is the lookup name for both the
            // Html template and the Action elements. Text placeholders are filled from the
            // customer promotion or chance, plus the voucher number and time.
            var htmlText = string.Empty;
            var autoStart = string.Empty;
            var giftResult = string.Empty;
            var giftResultVigency = string.Empty;

            // No gift record means the sale response carries no communication data.
            if (gift == null)
            {
                return null;
            }

            if ((gift.GiftDto == null) && (gift.SecondaryGiftDto == null) && (gift.Result == null))
            {
                return null;
            }

            // Only the pending-customer result produces content without a primary or secondary
            // gift.
            if (!gift.Result.Equals(CodeConst.GiftResultTypeTable.IsPendingCustomer.Code)
                && ((gift.GiftDto == null) && (gift.SecondaryGiftDto == null)))
            {
                return null;
            }

            string htmlName = gift.Result;
            string actionName = gift.Result;
            int promotionId = 0;
            // For a won promotion, the customer promotion supplies the validity text,
            // day/month/two-digit year followed by a space, and the promotion supplies the name
            // and the id that selects its image.
            if ((gift.Result.Equals(CodeConst.GiftResultTypeTable.WonPromotionGift.Code)))
            {
                var customerService = new CustomerService(SmartLoyaltyCtx);
                // CustomerPromotionId (an int?) goes through ToString and int.Parse, so a null value
                // makes int.Parse throw.
                var customerPromotionDto = customerService.GetCustomerPromotionsById(int.Parse(gift.GiftDto.CustomerPromotionId.ToString()));

                // In a custom format string, "/" is the current culture's date separator, so the
                // separator shown depends on the server culture.
                giftResultVigency = Convert.ToDateTime(customerPromotionDto.ValidToDate).Date.ToString("dd/MM/yy") + " ";

                var promotionSvc = new PromotionService(SmartLoyaltyCtx);
                var promotionDto = promotionSvc.GetPromotion(customerPromotionDto.PromotionId);
                promotionId = promotionDto.Id;

                giftResult = promotionDto.Name;
            }
            else
                if ((gift.Result.Equals(CodeConst.GiftResultTypeTable.WonChanceGift.Code)))
                {
                    // For a won chance, the chance's article name, upper-cased and trimmed,
                    // becomes the gift text; the validity text stays empty.
                    var campaignSvc = new CampaignService(SmartLoyaltyCtx);
                    var campaignDto = campaignSvc.GetChanceById(gift.GiftDto.ChanceId);
                    giftResult = campaignDto.Article.Name.ToUpper().Trim();
                }


            // The XML file is read from disk on every call. If the file is missing, XDocument.Load
            // throws and the sale response is never built.
            var xmlDoc = XDocument.Load(GetCommunicationDataPath());
            IEnumerable<XElement> html = from c in xmlDoc.Elements("CommunicationData").Elements("Htmls").Elements("Html")
                                         select c;



            // Every Html element whose trimmed name matches overwrites htmlText and autoStart, so
            // the last match wins. A matching element must carry an autoStartAction attribute.
            // Other result codes use the template text without replacements.
            foreach (var item in html.Where(item => item.Attribute("name") != null && item.Attribute("name").Value.Trim().Equals(htmlName.Trim()))
                )
            {
                htmlText = item.Value.Trim();
                autoStart = item.Attribute("autoStartAction").Value;
                if (htmlName.Equals(CodeConst.GiftResultTypeTable.WonPromotionGift.Code))
                {
                    htmlText = htmlText.Replace("[@GiftResult]", giftResult).Replace("[@GiftResultVigency]", giftResultVigency);
                }
                else
                    if (htmlName.Equals(CodeConst.GiftResultTypeTable.WonChanceGift.Code))
                    {
                        htmlText = htmlText.Replace("[@GiftResult]", giftResult);
                    }
            }

            var imgs = from c in xmlDoc.Elements("CommunicationData").Elements("Images").Elements("image")
                       select c;
            // Each image element must have a code attribute. For a won promotion, only the image
            // whose numeric id equals the promotion id is used. For any other result, the first
            // image with a matching code is used. The loop stops after the first replacement.
            foreach (var item in imgs.Where(item => item.Attribute("code").Value.Trim().Equals(htmlName.Trim())))
            {

                var urlImg = item.Value;
                if (htmlName.Equals(CodeConst.GiftResultTypeTable.WonPromotionGift.Code))
                {
                    if (promotionId.Equals(int.Parse(item.Attribute("id").Value.Trim())))
                    {
                        htmlText = htmlText.Replace("[@ImgPromotionResult]", urlImg);
                        break;
                    }
                }
                else
                {
                    htmlText = htmlText.Replace("[@ImgPromotionResult]", urlImg);
                    break;
                }
            }

            IList<SaleProviderComunicationDataActionsDto> actionsList = new List<SaleProviderComunicationDataActionsDto>();



            var actions = from c in xmlDoc.Elements("CommunicationData").Elements("Actions").Elements("Action")
                          select c;
            // Every Action element named after the result becomes one DTO, in document order.
            // Unlike the Html lookup, all matches are kept.
            foreach (var item in actions.Where(item => item.Attribute("name") != null
                                                            && item.Attribute("name").Value.Trim().Equals(actionName.Trim())))
            {
                // Stays empty when the action has no Data element.
                var data = string.Empty;

                var xElement = item.Element("Data");
                if (xElement != null)
                {

                    #region Magia negra

                    // Rewrites an amount written with '$' into words. The text before the '$' is
                    // kept. The first word after it is followed by " pesos ", and any further
                    // words follow it separated by spaces. For example, "Descuento $50 off"
                    // becomes "Descuento 50 pesos off", and "A $50 off hoy" becomes "A 50 pesos
                    // off hoy". Text without '$', or with nothing after it, stays as it is.
                    var dataGift = giftResult;

                    var dolar = dataGift.Split('$');

                    // For results other than the two won cases giftResult is empty, so the rewrite
                    // is skipped and the placeholder becomes empty.
                    if (giftResult.Contains('$') && dolar.Any() && dolar.Count() > 1 && !string.IsNullOrEmpty(dolar[1]))
                    {
                        dataGift = dolar[0];
                        var arrayBacket = dolar[1].Split(' ');
                        for (int i = 0; i < arrayBacket.Length; i++)
                        {
                            if (i == 0)
                            {
                                dataGift = dataGift + arrayBacket[i] + " pesos "; ;
                            }
                            else
                            {
                                dataGift += (i > 1 ? " " : "") + arrayBacket[i];
                            }
                        }

                    }
                    #endregion

                    // Adding the base offset to UtcNow shifts the clock value while the offset
                    // stays zero, so the formatted text shows local clock time. 15:00 UTC with a
                    // -3 hour base offset prints 12:00.
                    var timeZoneInfo = TimeZoneInfo.FindSystemTimeZoneById(ArgentinaTimeZoneId);
                    var localDateTime = DateTimeOffset.UtcNow.Add(timeZoneInfo.BaseUtcOffset).ToString("dd/MM/yy HH:mm:ss");

                    // Placeholders are filled first and the character swaps run afterwards, so
                    // they also touch the inserted gift text. A promotion named "20% off" becomes
                    // "20xciento off", every '$' becomes a space, and 'ñ' or 'Ñ' becomes '#'. The
                    // sale id is written with invariant culture.
                    data = string.IsNullOrEmpty(xElement.Value) ? string.Empty : xElement.Value.Trim().Replace("[@GiftResult]", dataGift).Replace("[@GiftResultVigency]", giftResultVigency).Replace("[@VoucherNumber]", saleId.ToString(CultureInfo.InvariantCulture)).Replace("[@VoucherDateTime]", localDateTime).Replace("%", "xciento").Replace('$', ' ').Replace('ñ', '#').Replace('Ñ', '#');
                }
                #region fillData

                var code = string.Empty;
                var caption = string.Empty;
                var type = string.Empty;
                var nextAction = string.Empty;
                var order = string.Empty;
                var visible = false;
                var hint = string.Empty;

                // Copies known child elements, trimmed. Unknown elements are ignored, and a
                // repeated element keeps its last value. Visible goes through Convert.ToBoolean,
                // which accepts "true" or "false" in any case and throws FormatException for other
                // text.
                foreach (var child in item.Elements())
                {

                    switch (child.Name.ToString())
                    {
                        case "Code":
                            code = string.IsNullOrEmpty(child.Value) ? string.Empty : child.Value.Trim();
                            break;
                        case "Caption":
                            caption = string.IsNullOrEmpty(child.Value) ? string.Empty : child.Value.Trim();
                            break;
                        case "Type":
                            type = string.IsNullOrEmpty(child.Value) ? string.Empty : child.Value.Trim();
                            break;
                        case "Order":
                            order = string.IsNullOrEmpty(child.Value) ? string.Empty : child.Value.Trim();
                            break;
                        case "NextAction":
                            nextAction = string.IsNullOrEmpty(child.Value) ? string.Empty : child.Value.Trim();
                            break;
                        case "Visible":
                            visible = string.IsNullOrEmpty(child.Value) ? false : Convert.ToBoolean(child.Value.Trim());
                            break;
                        case "Hint":
                            hint = string.IsNullOrEmpty(child.Value) ? string.Empty : child.Value.Trim();
                            break;
                        default:
                            break;
                    }
                }
                SaleProviderComunicationDataActionsDto actionsDto = new SaleProviderComunicationDataActionsDto()
                                                 {
                                                     Code = code,
                                                     Caption = caption,
                                                     Type = type,
                                                     Data = data,
                                                     NextAction = nextAction,
                                                     Order = order,
                                                     Visible = visible,
                                                     Hint = hint,
                                                 };
                #endregion
                actionsList.Add(actionsDto);

            }

            // ViewType is a fixed label. AutoStart is empty when no Html element matched, and
            // DataActions may be an empty array.
            var comunicationDataDto = new SaleProviderComunicationDataDto()
                                          {
                                              ViewData = htmlText.Trim(),
                                              ViewType = "Html string",
                                              AutoStart = autoStart,
                                              DataActions = actionsList.ToArray()
                                          };
            return comunicationDataDto;
        }

        /// <summary>
        /// Number of days a pending customer's data blocks a new subscription, defaulting to 1. A
        /// non-integer setting throws through int.Parse.
        /// </summary>
        private int GetPendingCustomerDataVigency()
        {
            var result = System.Configuration.ConfigurationManager.AppSettings["PendingCustomerDataVigency"];
            if (result != null) return int.Parse(result);
            return 1;
        }

        /// <summary>
        /// Benefit points passed when a pending customer is affiliated. The default is 0, and a
        /// non-integer setting throws.
        /// </summary>
        private int GetCampaignBenefitsPoints()
        {
            var result = System.Configuration.ConfigurationManager.AppSettings["CampaignBenefitsPoints"];
            if (result != null) return int.Parse(result);
            return 0;
        }

        /// <summary>
        /// A missing setting yields an empty description rather than null.
        /// </summary>
        private string GetCampaignBenefitsDescription()
        {
            var result = System.Configuration.ConfigurationManager.AppSettings["CampaignBenefitsDescription"];
            return result ?? string.Empty;
        }
        /// <summary>
        /// Hours added to now for the default next-query time, 6 when the setting is missing.
        /// </summary>
        private int GetNextPosQuery()
        {
            var result = System.Configuration.ConfigurationManager.AppSettings["NextPosQueryInHours"];
            if (result != null) return int.Parse(result);
            return 6;
        }
        #endregion
        #region Nested type: EqualityExchangeExchangeOption

        /// <summary>
        /// Lets Distinct in AddExchange collapse detail rows that share an
        /// ExchangeExchangeOptionId. Equality and hash use only that field, so they stay
        /// consistent.
        /// </summary>
        private class EqualityExchangeExchangeOption : IEqualityComparer<SaleProviderExchangeDetailDto>
        {
            #region IEqualityComparer<SaleProviderExchangeDetailDto> Members

            public bool Equals(SaleProviderExchangeDetailDto x, SaleProviderExchangeDetailDto y)
            {
                return x.ExchangeExchangeOptionId.Equals(y.ExchangeExchangeOptionId);
            }

            public int GetHashCode(SaleProviderExchangeDetailDto obj)
            {
                return obj.ExchangeExchangeOptionId.GetHashCode();
            }

            #endregion
        }
        #endregion

        #region Nested type: EqualitySalePromotion
        /// <summary>
        /// Lets Distinct in AddSale collapse detail rows that share a SalePromotionId. Rows are
        /// compared only by that field, and AddSale has already filtered out rows where it is null.
        /// </summary>
        private class EqualitySalePromotion : IEqualityComparer<SaleProviderSaleDetailDto>
        {
            #region IEqualityComparer<SaleProviderSaleDetailDto> Members

            public bool Equals(SaleProviderSaleDetailDto x, SaleProviderSaleDetailDto y)
            {
                return x.SalePromotionId.Equals(y.SalePromotionId);
            }

            public int GetHashCode(SaleProviderSaleDetailDto obj)
            {
                return obj.SalePromotionId.GetHashCode();
            }

            #endregion
        }
        #endregion
    }
}
