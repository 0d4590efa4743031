/*
 * Turns loyalty entities (exchange options, promotions, cards, customers, products, sales and
 * exchanges) into the SaleProvider DTOs and response objects a sale terminal receives. Small ToDto
 * extension methods each map one entity and return null for a null input. The Adapt...ToResponse
 * methods build on them: a sale response calls the sale ToDto, which maps each detail line, and a
 * customer response calls the customer ToDto, which asks the user management service for the last
 * login. No state is kept between calls. Most methods read navigation properties such as the
 * active card, person, points log, groups and details, so those related entities must be loaded
 * when a method runs.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;

using VallaLio.Business.Membership.Service.UserManagement;
using VallaLio.Seed.Cryptography;
using VallaLio.Solution.SmartLoyalty.Code;
using VallaLio.Solution.SmartLoyalty.Domain.CardContext;
using VallaLio.Solution.SmartLoyalty.Domain.CustomerContext;
using VallaLio.Solution.SmartLoyalty.Domain.ExchangeContext;
using VallaLio.Solution.SmartLoyalty.Domain.ExchangeOptionContext;
using VallaLio.Solution.SmartLoyalty.Domain.ProductContext;
using VallaLio.Solution.SmartLoyalty.Domain.PromotionContext;
using VallaLio.Solution.SmartLoyalty.Domain.SaleContext;

#endregion



namespace VallaLio.Solution.SmartLoyalty.Service.SaleProviderContext
{
    /// <summary>
    /// Holds only static extension and adapter methods, and being internal it is reachable only
    /// from its own assembly.
    /// </summary>
    internal static class AdapterHelper
    {

        #region ExchangeOption

        /// <summary>
        /// Convert ExchangeOption Entity to ExchangeOption Service Dto
        /// </summary>
        /// <param name="entity">Source entity</param>
        /// <returns>SaleProvider Exchange Dto</returns>
        public static SaleProviderExchangeOptionDto ToDto(this ExchangeOption entity)
        {
            // A null entity maps to null instead of throwing; every ToDto here opens with this
            // guard, while the Adapt methods have none.
            if (entity == null)
            {
                return null;
            }
            // Both validity bounds are cut to their Date part, so any time of day on them is
            // dropped. Each group is mapped through the group overload, which in turn maps its
            // details.
            var result = new SaleProviderExchangeOptionDto()
            {
                Id = entity.Id, Name = entity.Name, Points = entity.Points, Price = entity.Price, ActivatedDate = entity.ActivatedDate, 
                Description = entity.Description, Quantity = entity.Quantity, ValidSinceDate = entity.ValidSinceDate.Date, ValidToDate =  entity.ValidToDate.Date,
                Groups = entity.Groups.Select(t => t.ToDto()).ToList()
                

            };
            return result;
        }

        /// <summary>
        /// Convert Group Entity to Group Service Dto
        /// </summary>
        /// <param name="entity">Source entity</param>
        /// <returns>SaleProvider Group Dto</returns>
        public static SaleProviderComboGroupDto ToDto(this ExchangeOptionGroup entity)
        {
            if (entity == null)
            {
                return null;
            }
            var result = new SaleProviderComboGroupDto()
            {
                Amount = entity.Amount,
                Details = entity.Details.Select(s => s.ToDto()).ToList(),
                Id = entity.Id
            };
            return result;
        }

        /// <summary>
        /// Convert Detail Entity to Detail Service Dto
        /// </summary>
        /// <param name="entity">Source entity</param>
        /// <returns>SaleProvider Detail Dto</returns>
        public static SaleProviderComboDetailDto ToDto(this ExchangeOptionDetail entity)
        {
            if (entity == null)
            {
                return null;
            }
            // Amount is taken from the parent group, not from the detail, so every detail of a
            // group reports the same amount. The ExchangeOptionGroup navigation must therefore be
            // loaded.
            var result = new SaleProviderComboDetailDto()
            {
                ArticleId = entity.ArticleId,
                Id = entity.Id,
                Amount = entity.ExchangeOptionGroup.Amount
            };
            return result;
        }

        #endregion ExchangeOption

        #region Promotion

        /// <summary>
        /// Convert Promotion Entity to Promotion Service Dto
        /// </summary>
        /// <param name="entity">Source entity</param>
        /// <returns> SaleProvider Promotion Detailed Dto </returns>
        public static SaleProviderPromotionDetailedDto ToDetailedDto(this Promotion entity)
        {
            if (entity == null)
            {
                return null;
            }
            // Unlike the exchange option mapping, neither bound is cut to its date, and the end is
            // moved one day later, so a stored day N is sent as day N+1. AmountForSale is filled
            // from EnabledForCustomer, while the weekday, holiday and minute-window values are
            // copied unchanged.
            var result = new SaleProviderPromotionDetailedDto()
            {
                Id = entity.Id,
                Name = entity.Name,
                Points = entity.Points,
                Price = entity.Price,
                OnlyLoyal=entity.OnlyLoyal,
                ValidSinceDate = entity.ValidSinceDate,
                ValidToDate = entity.ValidToDate.AddDays(1),
                ActivatedDate = entity.ActivatedDate,
                Description = entity.Description,
                Quantity = entity.Quantity,
                Friday = entity.Friday,
                Holiday = entity.Holiday,
                Monday = entity.Monday,
                Saturday = entity.Saturday,
                Sunday = entity.Sunday,
                Thursday = entity.Thursday,
                Tuesday = entity.Tuesday,
                ValidSinceMinute = entity.ValidSinceMinute,
                ValidToMinute = entity.ValidToMinute,
                Wednesday = entity.Wednesday,
                Groups = entity.Groups.Select(t => t.ToDto()).ToList(),
                AmountForSale = entity.EnabledForCustomer
            };
            return result;
        }

        /// <summary>
        /// Convert Group Entity to Group Service Dto
        /// </summary>
        /// <param name="entity">Source entity</param>
        /// <returns>SaleProvider Group Dto</returns>
        public static SaleProviderPromotionGroupDto ToDto(this PromotionGroup entity)
        {
            if (entity == null)
            {
                return null;
            }
            var result = new SaleProviderPromotionGroupDto()
            {
                Amount = entity.Amount,
                UnitPrice = entity.UnitPrice,
                Details = entity.Details.Select(s => s.ToDto()).ToList(),
                Id = entity.Id
            };
            return result;
        }

        /// <summary>
        /// Convert Detail Entity to Detail Service Dto
        /// </summary>
        /// <param name="entity">Source entity</param>
        /// <returns>SaleProvider Detail Dto</returns>
        public static SaleProviderComboDetailDto ToDto(this PromotionDetail entity)
        {
            if (entity == null)
            {
                return null;
            }
            // As with exchange option details, Amount comes from the owning PromotionGroup, which
            // must be loaded.
            var result = new SaleProviderComboDetailDto()
            {
                ArticleId = entity.ArticleId,
                Id = entity.Id,
                Amount = entity.PromotionGroup.Amount
            };
            return result;
        }


        /// <summary>
        /// Short promotion shape whose AmountForSale is looked up by the promotion's Id in
        /// promoCustomer. A stored 0 becomes null and any other count is passed on, so {7: 3} gives
        /// 3 for promotion 7. An Id missing from the dictionary makes the indexer throw
        /// KeyNotFoundException.
        /// </summary>
        public static SaleProviderPromotionDto ToDto(this Promotion entity, Dictionary<int, int> promoCustomer)
        {
            if (entity == null)
            {
                return null;
            }
            var result = new SaleProviderPromotionDto()
            {
                Id = entity.Id,
                Name = entity.Name,
                Points = entity.Points,
                Price = entity.Price,
                OnlyLoyal = entity.OnlyLoyal,
                Groups = entity.Groups.Select(t => t.ToDto()).ToList(),
                AmountForSale = promoCustomer[entity.Id]==0?null:(int?)promoCustomer[entity.Id]
            };
            return result;
        }
        /// <summary>
        /// Same short shape as the overload above, for callers with no per-customer amounts, so
        /// AmountForSale is always null.
        /// </summary>
        public static SaleProviderPromotionDto ToDto(this Promotion entity)
        {
            if (entity == null)
            {
                return null;
            }
            var result = new SaleProviderPromotionDto()
            {
                Id = entity.Id,
                Name = entity.Name,
                Points = entity.Points,
                Price = entity.Price,
                OnlyLoyal = entity.OnlyLoyal,
                Groups = entity.Groups.Select(t => t.ToDto()).ToList(),
                AmountForSale = null
            };
            return result;
        }

        #endregion Promotion

        #region Card

        public static SaleProviderCardDto ToDto(this Card entity)
        {
            if (entity == null)
            {
                return null;
            }
            // Copies the card fields one to one, including VerifyCode and the deactivation date
            // and note; no navigation property is read.
            var result = new SaleProviderCardDto()
            {
                Id = entity.Id,
                Number = entity.Number,
                ActivatedDate = entity.ActivatedDate,
                DeactivateNote = entity.DeactivateNote,
                DeactivatedDate = entity.DeactivatedDate,
                Holder = entity.Holder,
                ValidSince = entity.ValidSince,
                VerifyCode = entity.VerifyCode,
                ValidTo = entity.ValidTo,
                
                ExchangeActivated = entity.ExchangeActivated
            };
            return result;
        }

        #endregion

        #region Customer

        /// <summary>
        /// Customer mapping that adds LastLogin. It calls userManagementSvc.GetUser for the
        /// customer's UserId on every call and reads the active card, the person and the full
        /// points log.
        /// </summary>
        public static SaleProviderCustomerDto ToDto(this Customer entity,Guid branchOfficeId, IUserManagementApplicationService userManagementSvc)
        { 
            if (entity == null)
            {
                return null;
            }
            // GetUser must return a user for this UserId, since its LastLoginDate is read below.
            var user = userManagementSvc.GetUser(entity.UserId);
            // The customer must have an active card; its Card supplies both CardNumber and
            // CustomerCardId.
            var card = entity.ActiveCard.Card;

            // IsLoyalHere is true only when the branch that registered the customer is the
            // requesting branch. Points sums every points log entry, so an empty log gives 0 and
            // entries of 100 and -30 give 70.
            var result = new SaleProviderCustomerDto()
            {
                Id = entity.Id,
                CreatedDate = entity.CreatedDate,
                FormDate = entity.FormDate,
                GenderCode = entity.Person.GenderCode,
                BirthDate = entity.Person.BirthDate,
                UidCode = entity.Person.UidCode,
                UidSerie = entity.Person.UidSerie,
                CardNumber = card.Number,
                FirstName = entity.Person.FirstName,
                LastName = entity.Person.LastName,
                IsLoyalHere = entity.RegisterById.Equals(branchOfficeId),
                Points = entity.PointsLog.Sum(r => r.Points),
                CustomerCardId = card.Id,
                LastLogin = user.LastLoginDate
            };
            return result;
        }
        /// <summary>
        /// Same mapping as the overload above but without the user management call, so LastLogin
        /// keeps the DTO's default.
        /// </summary>
        public static SaleProviderCustomerDto ToDto(this Customer entity, Guid branchOfficeId)
        {
            if (entity == null)
            {
                return null;
            }
            var card = entity.ActiveCard.Card;

            var result = new SaleProviderCustomerDto()
            {
                Id = entity.Id,
                CreatedDate = entity.CreatedDate,
                FormDate = entity.FormDate,
                GenderCode = entity.Person.GenderCode,
                BirthDate = entity.Person.BirthDate,
                UidCode = entity.Person.UidCode,
                UidSerie = entity.Person.UidSerie,
                CardNumber = card.Number,
                FirstName = entity.Person.FirstName,
                LastName = entity.Person.LastName,
                IsLoyalHere = entity.RegisterById.Equals(branchOfficeId),
                Points = entity.PointsLog.Sum(r => r.Points),
                CustomerCardId = card.Id
            };
            return result;
        }
        #endregion Customer

        #region Article

        public static SaleProviderArticleDto ToDto(this Product entity)
        {
            if (entity == null)
            {
                return null;
            }
            // Products always map with IsProduct set to true.
            var result = new SaleProviderArticleDto()
            {
                Id = entity.Id,
                Name = entity.Name,
                Points = entity.Points,
                WeightGrams = entity.WeightGrams,
                IsProduct = true
            };
            return result;
        }

        #endregion

        #region Customer

        #region Activate Card

        /// <summary>
        /// Builds the activation response for a card still waiting on an affiliate. No customer
        /// exists yet, so Customer is null, the identity codes come from the caller, and the token
        /// date comes from the pending record.
        /// </summary>
        public static SaleProviderActivateCardResponse AdaptActivateCardPendingToResponse(CardPendingAffiliate card,
                                                                                          Card previousCard,
                                                                                          string uidCode,
                                                                                          string uidSerie)
        {
            // TokenIdentity is the pending record's stored CryptoTokenIdentity passed through
            // Crypto.Decode. PreviousCard stays null when no previous card is given.
            var result = new SaleProviderActivateCardResponse()
            {
                Card = card.Card.ToDto(),
                PreviousCard = previousCard == null ? null : previousCard.ToDto(),
                Customer = null,
                CardId = card.Id,
                CardNumber = card.Card.Number,
                UidCode = uidCode,
                UidSerie = uidSerie,
                TokenDate = card.TokenDate,
                TokenIdentity = Crypto.Decode(card.CryptoTokenIdentity, 0)
            };
            return result;
        }

        public static SaleProviderActivateCardResponse AdaptActivateCardToResponse(Card card,
                                                                                   Card previousCard,
                                                                                   Customer customer, 
                                                                                   Guid branchOfficeId, IUserManagementApplicationService userManagementSvc)
        {
            // For an affiliated customer the identity codes come from the customer's person and
            // both token fields are null. The customer mapping here includes the user management
            // lookup.
            var result = new SaleProviderActivateCardResponse()
            {
                Card = card.ToDto(),
                PreviousCard = previousCard == null ? null : previousCard.ToDto(),
                Customer = customer.ToDto(branchOfficeId, userManagementSvc),
                CardId = card.Id,
                CardNumber = card.Number,
                UidCode = customer.Person.UidCode,
                UidSerie = customer.Person.UidSerie,
                TokenDate = null,
                TokenIdentity = null
            };
            return result;
        }
        
        #endregion Activate Card

        #region Sales

        public static SaleProviderSaleResponse AdaptSaleToResponse(Sale sale,
                                                                   string cardNumber,
                                                                   string uidCode,
                                                                   string uidSerie,
                                                                   SaleProviderComunicationDataDto comunicationData)
        {
            // Points come from the first source present: the linked points log when PointsLogId is
            // set, else the pending-affiliate record, else 0. A sale with a log of 120 reports 120
            // even when a pending record also exists.
            var points = sale.PointsLogId.HasValue
                             ? sale.PointsLog.Points
                             : sale.SalePendingAffiliate != null
                                   ? sale.SalePendingAffiliate.Points
                                   : 0;

            // With a customer card, the sale DTO reads the card number and identity codes from the
            // sale's own entities, and the passed cardNumber, uidCode and uidSerie go unused.
            // Without a card, the passed values are used and CustomerPoints is 0.
            var result = new SaleProviderSaleResponse
                             {
                                 Id = sale.Id,
                                 Points = points,
                                 CustomerPoints = sale.CustomerCardId.HasValue ? sale.Customer.Points : 0,
                                 SaleDate = sale.SaleDate,
                                 Sale = sale.CustomerCardId.HasValue
                                            ? sale.ToDto(points)
                                            : sale.ToDto(points, cardNumber, uidCode, uidSerie),

                                 ComunicationData = comunicationData
                             };
            return result;
        }

        /// <summary>
        /// Base sale mapping. CustomerCardId is always set to null here, the card number and
        /// identity codes are taken as given, and points come from the caller. Each detail line is
        /// mapped by the SaleDetail overload.
        /// </summary>
        public static SaleProviderSaleDto ToDto(this Sale entity, int points, string cardNumber, string uidCode, string uidSerie)
        {
            if (entity == null)
            {
                return null;
            }
            var result = new SaleProviderSaleDto()
            {
                CardNumber = cardNumber,
                CustomerCardId = null,
                CustomerId = entity.CustomerId,
                CustomerUidCode = uidCode,
                CustomerUidSerie = uidSerie,
                Delivery = entity.Delivery,
                Id = entity.Id,
                Points = points,
                PaymentTypeCode = entity.PaymentTypeCode,
                SaleDate = entity.SaleDate,
                Detail = entity.Detail.Select(r => r.ToDto()).ToList()
            };
            return result;
        }

        public static SaleProviderSaleDto ToDto(this Sale entity, int points)
        {
            if (entity == null)
            {
                return null;
            }
            // Takes the card number from the sale's customer card and the identity codes from its
            // customer, so both navigations must be loaded, then defers to the overload above.
            return entity.ToDto(points, entity.CustomerCard.Card.Number, entity.Customer.Person.UidCode, entity.Customer.Person.UidSerie);
        }

        public static SaleProviderSaleDetailDto ToDto(this SaleDetail entity)
        {
            if (entity == null)
            {
                return null;
            }
            // PromotionId is read through SalePromotion only when SalePromotionId has a value;
            // otherwise it is null.
            var result = new SaleProviderSaleDetailDto()
                             {
                                 Id = entity.Id,
                                 Amount = entity.Amount,
                                 PosArticleRef = entity.PosArticleRef,
                                 ArticleId = entity.ArticleId,
                                 PromotionId = entity.SalePromotionId.HasValue ? entity.SalePromotion.PromotionId : (int?)null,
                                 SalePromotionId = entity.SalePromotionId
                             };
            return result;
        }
        #endregion Sales

        #region Invalidate Sale

        public static SaleProviderInvalidateExchangeResponse AdaptInvalidateExchangeToResponse(Exchange exchange,
                                                                             Guid branchOfficeId,
                                                                             IUserManagementApplicationService userManagementSvc)
        {
            // Exchange logs hold spent points as a negative amount, so the sign is flipped: a log
            // of -200 reports 200, and the exchange DTO gets the same positive value.
            // InvalidateDate is read from the invalidating log, which must be present.
            var points = (exchange.PointsLog.Points * -1);   
            var result = new SaleProviderInvalidateExchangeResponse()
            {
                Id = exchange.Id,
                Points = points,
                CustomerPoints = exchange.Customer.Points,
                ExchangeDate = exchange.ExchangeDate,
                Customer = exchange.Customer.ToDto(branchOfficeId, userManagementSvc),
                InvalidateDate = exchange.InvalidatedPointsLog.LogDate,
                Exchange = exchange.ToDto(points)
            };
            return result;
        }

        public static SaleProviderInvalidateSaleResponse AdaptInvalidateSaleToResponse(Sale sale,
                                                                                       Guid branchOfficeId,
                                                                                       IUserManagementApplicationService userManagementSvc)
        {
                    
            // Same points precedence as in AdaptSaleToResponse: the points log, then the pending
            // record, then 0.
            var points = sale.PointsLogId.HasValue ? sale.PointsLog.Points
                          : sale.SalePendingAffiliate != null ? sale.SalePendingAffiliate.Points
                          : 0;

            // Customer is mapped only when the sale has a CustomerId. InvalidateDate takes the
            // invalidating log's date, else the pending record's invalidation date, else the
            // current time. Card-less sales get null for the card number and identity codes.
            var result = new SaleProviderInvalidateSaleResponse
            {
                Id = sale.Id,
                Points = points,
                CustomerPoints = sale.CustomerCardId.HasValue ? sale.Customer.Points : 0,
                SaleDate = sale.SaleDate,
                Customer = sale.CustomerId.HasValue ? sale.Customer.ToDto(branchOfficeId, userManagementSvc) : null,
                InvalidateDate = sale.InvalidatedPointsLogId.HasValue ? sale.InvalidatedPointsLog.LogDate
                    : sale.SalePendingAffiliate != null && sale.SalePendingAffiliate.InvalidatedDate.HasValue ? sale.SalePendingAffiliate.InvalidatedDate.Value
                    : DateTimeOffset.Now,
                Sale = sale.CustomerCardId.HasValue
                       ? sale.ToDto(points)
                       : sale.ToDto(points, null, null, null)
            };
            return result;
        }

        #endregion Invalidate Sale

        #region Exchange

        public static SaleProviderExchangeResponse AdaptExchangeToResponse(Exchange exchange)
        {
            // Same sign flip as for invalidated exchanges: a log of -50 gives 50 points in both
            // the response and its exchange DTO.
            var points = (exchange.PointsLog.Points) * -1;         
            var result = new SaleProviderExchangeResponse()
            {
                Id = exchange.Id,
                Points = points,
                CustomerPoints = exchange.Customer.Points,
                ExchangeDate = exchange.ExchangeDate,
                Exchange = exchange.ToDto(points),
            };
            return result;
        }

        public static SaleProviderExchangeDto ToDto(this Exchange entity, int points)
        {
            if (entity == null)
            {
                return null;
            }

            // Points is whatever the caller passes, not read from the entity. Details are mapped
            // line by line through the ExchangeDetail overload.
            var result = new SaleProviderExchangeDto()
            {
                CustomerCardId = entity.CustomerCardId,
                CustomerId = entity.CustomerId,
                Id = entity.Id,
                Points = points,
                ExchangeDate = entity.ExchangeDate,
                Detail = entity.Detail.Select(r => r.ToDto()).ToList()
            };
            return result;
        }

        public static SaleProviderExchangeDetailDto ToDto(this ExchangeDetail entity)
        {
            if (entity == null)
            {
                return null;
            }

            // ExchangeOptionId is read through the ExchangeExchangeOption navigation, which must
            // be loaded.
            var result = new SaleProviderExchangeDetailDto()
            {
                Id = entity.Id,
                Amount = entity.Amount,
                ArticleId = entity.ArticleId,
                ExchangeExchangeOptionId = entity.ExchangeExchangeOptionId,
                ExchangeOptionId = entity.ExchangeExchangeOption.ExchangeOptionId
            };
            return result;
        }
        #endregion Exchange

        #region Customer info

        /// <summary>
        /// Builds the terminal's customer lookup response. The card shown defaults to the
        /// customer's active card when none is passed; if neither exists the lookup fails with
        /// CustomerNotExists. CurrentCard always comes from the active card (null when there is none), so
        /// a passed card that differs from it is reported as CardNumber while CurrentCard still names
        /// the active one.
        /// </summary>
        public static SaleProviderCustomerResponse AdaptCustomerToResponse(Customer customer, Guid branchOfficeId, IUserManagementApplicationService userManagementSvc, CustomerCard card = null)
        {
            // The active card is kept apart because CurrentCard is built from it below, even when
            // a different card is passed.
            var aux = customer.ActiveCard;
            card = card??aux;
            if(card == null)
            {
                throw BusinessRulesCode.CustomerNotExists.NewBusinessException();
            }
            ICollection<SaleProviderBusinessRuleDto> rules = new List<SaleProviderBusinessRuleDto>();
            
            // A deactivated card is not rejected. It only adds a DeactivatedCard rule to the
            // response, so an active card leaves the rules list empty.
            if (card.Card.DeactivatedDate.HasValue)
                rules.Add(new SaleProviderBusinessRuleDto()
                {
                    Code = BusinessRulesCode.DeactivatedCard.Code,
                    Message = BusinessRulesCode.DeactivatedCard.Message
                });



            #region Notifications

            ICollection<SaleProviderNotificationDto> notifications = new List<SaleProviderNotificationDto>();

            // A VerifyEmail notification is proposed only for a customer with a blank email. It is
            // also skipped when one of that type, compared ignoring case, is dated within the last
            // 30 days: one from 10 days ago suppresses it, but one from 40 days ago does not.
            if (string.IsNullOrWhiteSpace(customer.Person.Email))
            {
                if (!customer.Notifications.Any(r => r.NotificationTypeCode.Equals("VerifyEmail", StringComparison.InvariantCultureIgnoreCase) && r.NotificationDate > DateTime.UtcNow.Add(new TimeSpan(-30, 0, 0, 0))))
                {
                    // Each proposal gets a fresh Guid, so repeated lookups for the same customer
                    // yield different Ids.
                    notifications.Add(new SaleProviderNotificationDto
                    {
                        Id = Guid.NewGuid(),
                        EntityTypeCode = "Customer",
                        NotificationTypeCode = "VerifyEmail",
                        EntityId = customer.Id.ToString()
                    });
                }
            }
            #endregion

            // Pending is always false here, and the customer DTO includes the user management
            // lookup for the last login.
            var result = new SaleProviderCustomerResponse()
            {
                BusinessRules = rules,
                Customer = customer.ToDto(branchOfficeId, userManagementSvc),
                Pending = false,
                CardNumber = card.Card.Number,
                UidCode = customer.Person.UidCode,
                UidSerie = customer.Person.UidSerie,
                Notifications = notifications,
                CurrentCard = aux == null ? null : aux.Card.ToDto()
            };
            return result;
        }

        #endregion Customer info

        #endregion Customer
    }
}
