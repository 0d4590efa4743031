/*
 * Serves a point-of-sale provider. It looks up customers by card number or UID, records and
 * cancels sales and point exchanges, looks up articles, validates branch offices and lists
 * articles, promotions and exchange options. Each public method builds a new domain service over
 * the shared LoyaltyApplicationCtx, calls it once and maps the returned entity into a provider
 * response through a private Adapt method. The context property must be set before any call, since
 * every service is built from it. The adapters throw a BusinessException built from
 * BusinessRulesCode when the entity they need is missing. The sale and exchange adapters reload
 * the customer to report an up-to-date point balance.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Solution.LoyaltyApplication.Domain.CardContext;
using VallaLio.Solution.LoyaltyApplication.Domain.CustomerContext;
using VallaLio.Solution.LoyaltyApplication.Domain.ExchangeContext;
using VallaLio.Solution.LoyaltyApplication.Domain.ExchangeOptionContext;
using VallaLio.Solution.LoyaltyApplication.Domain.FranchiseContext;
using VallaLio.Solution.LoyaltyApplication.Domain.LocationContext;
using VallaLio.Solution.LoyaltyApplication.Domain.ProductContext;
using VallaLio.Solution.LoyaltyApplication.Domain.PromotionContext;
using VallaLio.Solution.LoyaltyApplication.Domain.SaleContext;
using VallaLio.Solution.LoyaltyApplication.Service.ExchangeContext;
using VallaLio.Solution.LoyaltyApplication.Service.SaleContext;
using VallaLio.Solution.LoyaltyApplication.Code;

namespace VallaLio.Solution.LoyaltyApplication.Service.SaleProviderContext
{
    /// <summary>
    /// The class holds no state apart from the context property. Services are created per call, so
    /// nothing is cached between requests.
    /// </summary>
    internal class SaleProviderApplicationService : ISaleProviderApplicationService
    {
        /// <summary>
        /// El contexto de datos sobre el que estará activo el servicio de aplicacion.
        /// </summary>
        public IDataContext LoyaltyApplicationCtx { get; set; }

        /// <summary>
        /// Busca a un cliente por su número de tarjeta
        /// </summary>
        /// <param name="cardNumber">Número de tarjeta</param>
        /// <param name="branchOfficeId">Id de la sucursal</param>
        /// <exception cref="BusinessException">Si es que el cliente con esa tarjeta no existe o el numero de tarjeta es incorrecto</exception>
        public SaleProviderCustomerResponse GetCustomer(string cardNumber, Guid branchOfficeId)
        {
            // The card result goes to the Card overload of the adapter. That overload throws
            // CustomerNotExists when the card is null or has no CustomerCard, so an unknown card
            // is reported as a missing customer.
            var service = new CardService(this.LoyaltyApplicationCtx);
            // The card's own CustomerCard is passed on, so the response describes the card that
            // was scanned instead of the customer's latest-activated card.
            return AdaptCustomerToResponse(service.GetCard(cardNumber), branchOfficeId);
        }

        /// <summary>
        /// Busca a un cliente por su nro UID
        /// </summary>
        /// <param name="uidCode">nro UID</param>
        /// <param name="uidSerie">serie del UID</param>
        /// <param name="branchOfficeId">Id de la sucursal</param>
        /// <exception cref="BusinessException">Si es que el cliente con ese UID no existe</exception>
        public SaleProviderCustomerResponse GetCustomer(string uidCode, string uidSerie, Guid branchOfficeId)
        {
            // No card is passed here, so the adapter falls back to the customer's card with the
            // most recent ActivatedDate.
            var service = new CustomerService(this.LoyaltyApplicationCtx);
            return AdaptCustomerToResponse(service.GetCustomer(uidCode, uidSerie), branchOfficeId);
        }

        public SaleProviderSaleResponse AddSale(SaleProviderSaleDto saleProvider, Guid branchOfficeId)
        {
            // SaleDate is left null. The date sent back comes from the Sale entity that
            // SaleService returns.
            var saleDto = new SaleAddDto
            {
                BranchOfficeId = branchOfficeId,
                CustomerCardId = saleProvider.CustomerCardId,
                CustomerId = saleProvider.CustomerId,
                Delivery = saleProvider.Delivery,
                PaymentTypeCode = saleProvider.PaymentTypeCode,
                SaleDate = null,
                SalePromotions = saleProvider.Detail.Where(r => r.SalePromotionId.HasValue).Distinct(new EqualitySalePromotion()).Select(r => new SalePromotionDto { Id = r.SalePromotionId ?? default(Guid), PromotionId = r.PromotionId ?? default(int) }).ToList(),
                Detail = saleProvider.Detail.Select(r => new SaleDetailDto 
                    {
                        Amount = r.Amount,
                        PosArticleRef = r.PosArticleRef,
                        ArticleId = r.ArticleId,
                        SalePromotionId = r.SalePromotionId,
                    }).ToList(),
                CardNumber = saleProvider.CardNumber,
                CustomerUidCode = saleProvider.CustomerUidCode,
                CustomerUidSerie = saleProvider.CustomerUidSerie,
            };
            // The Sale returned by the service is adapted by AdaptSaleToResponse, which also
            // reloads the customer to fill CustomerPoints.
            var service = new SaleService(this.LoyaltyApplicationCtx);
            return AdaptSaleToResponse(service.AddSale(saleDto));
        }

        public SaleProviderSaleResponse InvalidateSale(int saleId, Guid branchOfficeId)
        {
            // The branch office id is handed to SaleService together with the sale id. The
            // cancelled sale is mapped the same way as a new one.
            var service = new SaleService(this.LoyaltyApplicationCtx);
            return AdaptSaleToResponse(service.InvalidateSale(saleId, branchOfficeId));
        }

        public SaleProviderExchangeResponse InvalidateExchange(int exchangeId, Guid branchOfficeId)
        {
            // The cancelled exchange is mapped by AdaptExchangeToResponse, which reports the
            // exchanged points as a positive number and reloads the customer balance.
            var service = new ExchangeService(this.LoyaltyApplicationCtx);
            return AdaptExchangeToResponse(service.InvalidateExchange(exchangeId, branchOfficeId));
        }

        public SaleProviderExchangeResponse AddExchange(SaleProviderExchangeDto exchangeProvider, Guid branchOfficeId)
        {
            var exchangeDto = new ExchangeDto
            {
                BranchOfficeId = branchOfficeId,
                CustomerCardId = exchangeProvider.CustomerCardId,
                CustomerId = exchangeProvider.CustomerId,
                ExchangeDate = null,
                ExchangeExchangeOptions = exchangeProvider.Detail.Distinct(new EqualityExchangeExchangeOption()).Select(r =>
                    new ExchangeExchangeOptionDto
                    {
                        Id = r.ExchangeExchangeOptionId,
                        ExchangeOptionId = r.ExchangeOptionId,
                    }).ToList(),
                Detail = exchangeProvider.Detail.Select(r =>
                    new ExchangeDetailDto
                    {
                        Amount = r.Amount,
                        ArticleId = r.ArticleId,
                        ExchangeExchangeOptionId = r.ExchangeExchangeOptionId,
                    }).ToList()
            };
            var service = new ExchangeService(this.LoyaltyApplicationCtx);
            return AdaptExchangeToResponse(service.AddExchange(exchangeDto));
        }
        /// <summary>
        /// Busca a un articulo por su Id
        /// </summary>
        /// <param name="articleId">Id del articulo</param>
        /// <param name="branchOfficeId">Id de la sucursal</param>
        /// <exception cref="BusinessException">Si es que el articulo con ese Id no existe o el Id es incorrecto</exception>
        public SaleProviderArticleResponse GetArticle(int articleId, Guid branchOfficeId)
        {
            // The product is fetched only by its id. A null result makes AdaptArticleToResponse
            // throw ProductNotExists.
            var service = new ProductService(this.LoyaltyApplicationCtx);
            var product = service.GetProduct(articleId);
            return AdaptArticleToResponse(product);
        }
        /// <summary>
        /// Valida una sucursal por su Id y el código de grupo de sucursales
        /// </summary>
        /// <param name="branchOfficeId">Id de la sucursal</param>
        /// <param name="groupCode">Código del grupo de sucursales</param>
        /// <exception cref="BusinessException">Si es que la sucursal con ese Id no existe o el Id es incorrecto</exception>
        /// <exception cref="BusinessException">Si el Id de la sucursal no pertenece al grupo</exception>
        public SaleProviderBranchOfficeResponse ValidateBranchOffice(Guid branchOfficeId, string groupCode)
        {
            // The branch office is fetched by id. The adapter then throws BranchOfficeNotExists
            // when it is missing, or BranchOfficeNotForCode when its Code differs from groupCode.
            var service = new FranchiseService(this.LoyaltyApplicationCtx);
            var branchOffice = service.GetBranchOffice(branchOfficeId);
            return AdaptBranchOfficeToResponse(branchOffice, groupCode);
        }

        public SaleProviderArticleListResponse QueryAvailableArticle(Guid branchOfficeId)
        {
            var serviceArticle = new ProductService(this.LoyaltyApplicationCtx);
            // Asks for page 1 with a page size of Int32.MaxValue, so all products matching the
            // "Available" spec come back in one page, sorted by Id ascending. Each one is marked
            // IsProduct.
            var result = serviceArticle.QueryProduct(1, Int32.MaxValue, new List<SortInfo> { new SortInfo { Direction = OrderDirection.Ascending, Field = "Id" } }, new FilterInfo { Spec = "Available" });
            return new SaleProviderArticleListResponse
            {
                Articles = result.Select(r => new SaleProviderArticleDto { Id = r.Id, Name = r.Name, Points = r.Points, IsProduct = true }).ToList()
            };
        }

        public SaleProviderPromotionListResponse QueryActivePromotion(string timeZone, Guid branchOfficeId)
        {
            var servicePromotion = new PromotionService(this.LoyaltyApplicationCtx);
            // The time zone is passed as the filter value of the "Active" spec, with the same
            // single page sorted by Id. Only the short promotion fields are copied.
            var result = servicePromotion.QueryPromotion(1, Int32.MaxValue, new List<SortInfo> { new SortInfo { Direction = OrderDirection.Ascending, Field = "Id" } }, new FilterInfo { Spec = "Active", Value = timeZone });
            return new SaleProviderPromotionListResponse
            {
                Promotions = result.Select(r => new SaleProviderPromotionDto { Id = r.Id, Name = r.Name, Points = r.Points, Price = r.Price, OnlyLoyal = r.OnlyLoyal }).ToList()
            };
        }

        public SaleProviderExchangeOptionListResponse QueryAvailableExchangeOption(string timeZone, Guid branchOfficeId)
        {
            var serviceExchangeOption = new ExchangeOptionService(this.LoyaltyApplicationCtx);
            // Uses the "Available" spec with the time zone as its value, returning every match in
            // one page sorted by Id.
            var result = serviceExchangeOption.QueryExchangeOption(1, Int32.MaxValue, new List<SortInfo> { new SortInfo { Direction = OrderDirection.Ascending, Field = "Id" } }, new FilterInfo { Spec = "Available", Value = timeZone });
            return new SaleProviderExchangeOptionListResponse
            {
                ExchangeOptions = result.Select(r => new SaleProviderExchangeOptionDto
                {
                    Id = r.Id,
                    Name = r.Name,
                    Points = r.Points,
                    Price = r.Price,
                    ActivatedDate = r.ActivatedDate,
                    Description = r.Description,
                    Quantity = r.Quantity,
                    ValidSinceDate = r.ValidSinceDate.Date,
                    ValidToDate = r.ValidToDate.Date,
                }).ToList()
            };
        }

        public SaleProviderPromotionDetailedListResponse QueryAvailablePromotion(string timeZone, Guid branchOfficeId)
        {
            var servicePromotion = new PromotionService(this.LoyaltyApplicationCtx);
            // Uses the "Available" spec, whereas QueryActivePromotion uses "Active". This response
            // also carries the weekday and holiday flags and the minute window, and it keeps the
            // full ValidSinceDate and ValidToDate values.
            var result = servicePromotion.QueryPromotion(1, Int32.MaxValue, new List<SortInfo> { new SortInfo { Direction = OrderDirection.Ascending, Field = "Id" } }, new FilterInfo { Spec = "Available", Value = timeZone });
            return new SaleProviderPromotionDetailedListResponse
            {
                Promotions = result.Select(r => new SaleProviderPromotionDetailedDto
                {
                    Id = r.Id,
                    Name = r.Name,
                    Points = r.Points,
                    Price = r.Price,
                    OnlyLoyal = r.OnlyLoyal,
                    ValidToDate = r.ValidToDate,
                    ValidSinceDate = r.ValidSinceDate,
                    ActivatedDate = r.ActivatedDate,
                    Description = r.Description,
                    Quantity = r.Quantity,
                    Friday = r.Friday,
                    Holiday = r.Holiday,
                    Monday = r.Monday,
                    Saturday = r.Saturday,
                    Sunday = r.Sunday,
                    Thursday = r.Thursday,
                    Tuesday = r.Tuesday,
                    ValidSinceMinute = r.ValidSinceMinute,
                    ValidToMinute = r.ValidToMinute,
                    Wednesday = r.Wednesday
                }).ToList()
            };
        }

        public SaleProviderPromotionListResponse QueryActiveCustomerPromotion(Guid customerId, string timeZone, Guid branchOfficeId)
        {
            var serviceCustomer = new CustomerService(this.LoyaltyApplicationCtx);
            // The customer is loaded only to check that it exists. A missing customer throws
            // CustomerNotExists.
            var customer = serviceCustomer.GetCustomer(customerId);
            if (customer == null)
                throw BusinessRulesCode.CustomerNotExists.NewBusinessException();
            // An existing customer always receives an empty promotion list, whatever the time zone
            // or branch office.
            return new SaleProviderPromotionListResponse
            {
                Promotions = new List<SaleProviderPromotionDto>()
            };
        }

        #region  Adapt Saleprovider Dot to Response

        /// <summary>
        /// Adapta de la entidad de tarjeta a la respuesta service provider
        /// </summary>
        /// <param name="card">tarjeta</param>
        /// <param name="branchOfficeId">id de la sucursal</param>
        private static SaleProviderCustomerResponse AdaptCustomerToResponse(Card card, Guid branchOfficeId)
        {
            // Both a missing card and a card without a CustomerCard give the same
            // CustomerNotExists error.
            if (card == null || card.CustomerCard == null)
                throw BusinessRulesCode.CustomerNotExists.NewBusinessException();
            // Delegates to the Customer overload with the card fixed, so no fallback card is
            // chosen there.
            return AdaptCustomerToResponse(card.CustomerCard.Customer, branchOfficeId, card.CustomerCard);
        }

        /// <summary>
        /// Adapta de la entidad de articulo a la respuesta service provider
        /// </summary>
        /// <param name="product">articulo</param>
        private static SaleProviderArticleResponse AdaptArticleToResponse(Product product)
        {
            // A null product throws ProductNotExists. Otherwise the article is always reported
            // with IsProduct set to true.
            if (product == null)
                throw BusinessRulesCode.ProductNotExists.NewBusinessException();
            return new SaleProviderArticleResponse
            {
                Article = new SaleProviderArticleDto
                {
                    Id = product.Id,
                    Name = product.Name,
                    Points = product.Points,
                    IsProduct = true,
                }
            };
        }

        /// <summary>
        /// Adapta de la entidad a la respuesta service provider
        /// </summary>
        /// <param name="customer">cliente</param>
        /// <param name="branchOfficeId">Id de la sucursal</param>
        private static SaleProviderCustomerResponse AdaptCustomerToResponse(Customer customer, Guid branchOfficeId, CustomerCard card = null)
        {
            // Shared by both customer lookups. The card branch reaches it with
            // card.CustomerCard.Customer, and the UID branch with the customer returned by
            // CustomerService.
            if (customer == null)
                throw BusinessRulesCode.CustomerNotExists.NewBusinessException();

            // Picks the card with the latest Card.ActivatedDate. For example, cards activated on
            // days 3 and 9 give the day-9 card.
            if (card == null)
                card = customer.Cards.OrderByDescending(r => r.Card.ActivatedDate).FirstOrDefault();
            // A customer who has no cards at all is also reported as CustomerNotExists.
            if (card == null)
                throw BusinessRulesCode.CustomerNotExists.NewBusinessException();

            string country = null, state = null, city = null;
            if (customer.Person.Address != null)
            {
                Location location = customer.Person.Address.Location;
                // Walks from the address location up through ParentLocation, filling state,
                // country and city by LocationTypeCode. A location whose type matches none of the
                // three is skipped, but the walk goes on. If two levels share a type, the one
                // nearer the root wins, because it is assigned last. For example, city, then
                // state, then country fills all three.
                while (location != null)
                {
                    if (location.LocationTypeCode.Equals(CodeConst.LocationType.State.Code))
                        state = location.Name;
                    else if (location.LocationTypeCode.Equals(CodeConst.LocationType.Country.Code))
                        country = location.Name;
                    else if (location.LocationTypeCode.Equals(CodeConst.LocationType.City.Code))
                        city = location.Name;

                    location = location.ParentLocation;
                }
            }

            // The latest sale overall by SaleDate gives LastBuyDate. A null or empty Sales
            // collection leaves sale null, and then saleInBranchOffice stays null too.
            Sale sale = customer.Sales == null ? null : customer.Sales.OrderByDescending(r => r.SaleDate).FirstOrDefault();
            Sale saleInBranchOffice = null;
            if(sale != null)
            {
                // When the latest sale belongs to another branch, the latest sale in this branch
                // is searched for separately. For example, sales on day 5 at branch B and day 3 at
                // branch A, requested from A, give LastBuyDate day 5 and LastBuyHereDate day 3.
                if (!sale.BranchOfficeId.Equals(branchOfficeId))
                {
                    saleInBranchOffice = customer.Sales.OrderByDescending(r => r.SaleDate).FirstOrDefault(r => r.BranchOfficeId.Equals(branchOfficeId));
                }
                else
                    saleInBranchOffice = sale;
            }
            

            // A deactivated card does not stop the lookup. It adds a DeactivatedCard rule to
            // BusinessRules, and the customer data is still returned.
            var businessRulesMessage = new List<SaleProviderBusinessRuleDto>();
            if (card.Card.DeactivatedDate != null)
            {
                businessRulesMessage.Add(new SaleProviderBusinessRuleDto
                {
                    Code = BusinessRulesCode.DeactivatedCard.Code,
                    Message = BusinessRulesCode.DeactivatedCard.Message,
                });
            }

            // Points is the sum of all PointsLog entries for the customer. IsLoyalHere is true
            // only when RegisterById equals the requesting branch office. Each address field is
            // null when the person has no address.
            return new SaleProviderCustomerResponse
            {
                BusinessRules = businessRulesMessage,
                Customer = new SaleProviderCustomerDto
                {
                    Id = customer.Id,
                    Apartment = customer.Person.Address != null ? customer.Person.Address.Apartment : null,
                    BirthDate = customer.Person.BirthDate,
                    CityName = city,
                    CountryName = country,
                    CreatedDate = customer.CreatedDate,
                    Email = customer.Person.Email,
                    FirstName = customer.Person.FirstName,
                    Floor = customer.Person.Address != null ? customer.Person.Address.Floor : null,
                    FormDate = customer.FormDate,
                    GenderCode = customer.Person.GenderCode,
                    IsLoyalHere = customer.RegisterById.Equals(branchOfficeId),
                    LastName = customer.Person.LastName,
                    Neighborhood = customer.Person.Address != null ? customer.Person.Address.Neighborhood : null,
                    OtherCity = customer.Person.Address != null ? customer.Person.Address.OtherCity : null,
                    Points = customer.PointsLog.Sum(r => r.Points),
                    StateName = state,
                    Street = customer.Person.Address != null ? customer.Person.Address.Street : null,
                    StreetNumber = customer.Person.Address != null ? customer.Person.Address.StreetNumber : null,
                    UidCode = customer.Person.UidCode,
                    UidSerie = customer.Person.UidSerie,
                    ZipCode = customer.Person.Address != null ? customer.Person.Address.ZipCode : null,

                    CardNumber = card.Card.Number,
                    CustomerCardId = card.Id,
                    LastBuyDate = sale == null ? null : (DateTimeOffset?)sale.SaleDate,
                    LastBuyHereDate = saleInBranchOffice == null ? null : (DateTimeOffset?)saleInBranchOffice.SaleDate,
                }
            };
        }
        /// <summary>
        /// Adapta de la entidad de sucursal a la respuesta service provider
        /// </summary>
        /// <param name="branchOffice">sucursal</param>
        private static SaleProviderBranchOfficeResponse AdaptBranchOfficeToResponse(BranchOffice branchOffice, string groupCode)
        {
            // A missing branch office throws BranchOfficeNotExists before any code check.
            if (branchOffice == null)
                throw BusinessRulesCode.BranchOfficeNotExists.NewBusinessException();

            // The code check ignores case under the invariant culture, so "abc" matches "ABC". A
            // mismatch throws BranchOfficeNotForCode.
            if (!branchOffice.Code.Equals(groupCode, StringComparison.InvariantCultureIgnoreCase))
                throw BusinessRulesCode.BranchOfficeNotForCode.NewBusinessException();

            return new SaleProviderBranchOfficeResponse
            {
                BranchOffice = new SaleProviderBranchOfficeDto
                {
                    FranchiseGroupId = branchOffice.FranchiseGroupId,
                    FranchiseGroupName = branchOffice.FranchiseGroup.Name,
                    Name = branchOffice.Name,
                    Code = branchOffice.Code,
                    Id = branchOffice.Id,
                }
            };
        }
        /// <summary>
        /// Adapta de la entidad de canje a la respuesta service provider
        /// </summary>
        /// <param name="exchange">canje</param>
        private SaleProviderExchangeResponse AdaptExchangeToResponse(Exchange exchange)
        {
            // The exchange's PointsLog entry is negated, so an entry of -150 is reported as 150
            // points.
            var points = exchange.PointsLog.Points * -1;

            var customerServ = new CustomerService(this.LoyaltyApplicationCtx);
            // The customer is reloaded through CustomerService and assigned to the exchange
            // entity. If it is not found, CustomerPoints stays 0.
            exchange.Customer = customerServ.GetCustomer(exchange.CustomerId);
            int customerPoints = 0;
            if (exchange.Customer != null)
            {
                customerPoints = exchange.Customer.PointsLog.Sum(r => r.Points);
            }

            // Id, Points and ExchangeDate appear both at the top level and inside Exchange, with
            // the same values.
            return new SaleProviderExchangeResponse
            {
                Id = exchange.Id,
                Points = points,
                CustomerPoints = customerPoints,
                ExchangeDate = exchange.ExchangeDate,
                Exchange = new SaleProviderExchangeDto
                {
                    CustomerCardId = exchange.CustomerCardId,
                    CustomerId = exchange.CustomerId,
                    Id = exchange.Id,
                    Points = points,
                    ExchangeDate = exchange.ExchangeDate,
                    Detail = exchange.Detail.Select(r => new SaleProviderExchangeDetailDto
                    {
                        Id = r.Id,
                        Amount = r.Amount,
                        ArticleId = r.ArticleId,
                        ExchangeExchangeOptionId = r.ExchangeExchangeOptionId,
                        ExchangeOptionId = r.ExchangeExchangeOption.ExchangeOptionId,
                    }).ToList()
                }
            };
        }
        #endregion

        #region Adapt Response To SaleProvider Dto

        /// <summary>
        /// Builds a SaleDto from a provider sale, copying its detail lines, including their Id,
        /// into a new Collection. A null Points becomes 0.
        /// </summary>
        private SaleDto AdaptResponseToSale(SaleProviderSaleDto saleProvider)
        {
            var details = new Collection<SaleDetailDto>();
            foreach (var detail in saleProvider.Detail.Select(detailDto => new SaleDetailDto
            {
                Id = detailDto.Id,
                Amount = detailDto.Amount,
                ArticleId = detailDto.ArticleId,
                PosArticleRef = detailDto.PosArticleRef,
                SalePromotionId = detailDto.SalePromotionId,
            }))
            {
                details.Add(detail);
            }
            return new SaleDto
            {
                CustomerCardId = saleProvider.CustomerCardId,
                Delivery = saleProvider.Delivery,
                CustomerId = saleProvider.CustomerId,
                Id = saleProvider.Id,
                PaymentTypeCode = saleProvider.PaymentTypeCode,
                Points = saleProvider.Points ?? 0,
                Detail = details,
            };
        }

        /// <summary>
        /// Builds an ExchangeDto from a provider exchange. Unlike the sale mapping, it copies
        /// ExchangeDate and passes Points through unchanged.
        /// </summary>
        private ExchangeDto AdaptResponseToExchange(SaleProviderExchangeDto exchangeProvider)
        {
            var details = new Collection<ExchangeDetailDto>();
            foreach (ExchangeDetailDto detail in exchangeProvider.Detail.Select(detailDto => new ExchangeDetailDto
            {
                Id = detailDto.Id,
                Amount = detailDto.Amount,
                ArticleId = detailDto.ArticleId,
                ExchangeExchangeOptionId = detailDto.ExchangeExchangeOptionId,
            }))
            {
                details.Add(detail);
            }
            return new ExchangeDto
            {
                CustomerCardId = exchangeProvider.CustomerCardId,
                CustomerId = exchangeProvider.CustomerId,
                ExchangeDate = exchangeProvider.ExchangeDate,
                Id = exchangeProvider.Id,
                Points = exchangeProvider.Points,
                Detail = details,
            };
        }

        #endregion

        #region Adapt Sale Domain to Response
        /// <summary>
        /// Adapta de la entidad a la respuesta service provider
        /// </summary>
        /// <param name="sale">venta</param>
        private SaleProviderSaleResponse AdaptSaleToResponse(Sale sale)
        {
            // Points come from the sale's PointsLog when PointsLogId is set. Otherwise they come
            // from SalePendingAffiliate when that exists, and otherwise they are 0. For example, a
            // sale with no log but a pending affiliate record of 40 reports 40.
            var points = sale.PointsLogId != null ? sale.PointsLog.Points : (sale.SalePendingAffiliate != null ? sale.SalePendingAffiliate.Points : 0);

            int customerPoints = 0;
            // A sale without a CustomerId keeps CustomerPoints at 0. Otherwise the customer is
            // reloaded, assigned to sale.Customer, and its PointsLog entries are summed.
            if (sale.CustomerId != null)
            {
                var customerServ = new CustomerService(this.LoyaltyApplicationCtx);
                sale.Customer = customerServ.GetCustomer(sale.CustomerId.Value);
                if (sale.Customer != null)
                    customerPoints = sale.Customer.PointsLog.Sum(r => r.Points);
            }

            return new SaleProviderSaleResponse
            {
                Id = sale.Id,
                Points = points,
                CustomerPoints = customerPoints,
                SaleDate = sale.SaleDate,
                Sale = new SaleProviderSaleDto
                {
                    CardNumber = sale.CustomerCardId != null ? sale.CustomerCard.Card.Number : null,
                    CustomerCardId = sale.CustomerCardId,
                    CustomerId = sale.CustomerId,
                    CustomerUidCode = sale.CustomerId != null ? sale.Customer.Person.UidCode : null,
                    CustomerUidSerie = sale.CustomerId != null ? sale.Customer.Person.UidSerie : null,
                    Delivery = sale.Delivery,
                    Id = sale.Id,
                    Points = points,
                    PaymentTypeCode = sale.PaymentTypeCode,
                    SaleDate = sale.SaleDate,
                    Detail = sale.Detail.Select(r => new SaleProviderSaleDetailDto
                    {
                        Id = r.Id,
                        Amount = r.Amount,
                        PosArticleRef = r.PosArticleRef,
                        ArticleId = r.ArticleId,
                        PromotionId = r.SalePromotionId != null ? (int?)r.SalePromotion.PromotionId : null,
                        SalePromotionId = r.SalePromotionId,
                    }).ToList()
                }
            };
        }
        #endregion

        /// <summary>
        /// Treats two sale detail lines as equal when their SalePromotionId values are equal. Its
        /// hash comes from the same field, so Distinct in AddSale groups lines by promotion.
        /// </summary>
        private class EqualitySalePromotion : IEqualityComparer<SaleProviderSaleDetailDto>
        {
            public bool Equals(SaleProviderSaleDetailDto x, SaleProviderSaleDetailDto y)
            {
                return x.SalePromotionId.Equals(y.SalePromotionId);
            }

            public int GetHashCode(SaleProviderSaleDetailDto obj)
            {
                return obj.SalePromotionId.GetHashCode();
            }
        }

        /// <summary>
        /// Treats two exchange detail lines as equal when their ExchangeExchangeOptionId values are
        /// equal. Its hash comes from the same field, so Distinct in AddExchange groups lines by
        /// option.
        /// </summary>
        private class EqualityExchangeExchangeOption : IEqualityComparer<SaleProviderExchangeDetailDto>
        {
            public bool Equals(SaleProviderExchangeDetailDto x, SaleProviderExchangeDetailDto y)
            {
                return x.ExchangeExchangeOptionId.Equals(y.ExchangeExchangeOptionId);
            }

            public int GetHashCode(SaleProviderExchangeDetailDto obj)
            {
                return obj.ExchangeExchangeOptionId.GetHashCode();
            }
        }
    }
}
