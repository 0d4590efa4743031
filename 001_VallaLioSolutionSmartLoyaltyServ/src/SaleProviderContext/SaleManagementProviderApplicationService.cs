/*
 * Serves sale-provider lookups of articles, branch offices, exchange options and promotions,
 * turning domain results into response DTOs. Each method builds a new domain service over
 * SmartLoyaltyCtx, runs one query and projects the result. List queries ask for page 1 with a page
 * size of int.MaxValue, so every match comes back in one page, sorted ascending by a service sort
 * key. SmartLoyaltyCtx must be assigned before any method runs, since every service is built from
 * it.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using VallaLio.Solution.SmartLoyalty.Domain.ExchangeOptionContext;
using VallaLio.Solution.SmartLoyalty.Domain.PromotionContext;
using System.Linq;
using VallaLio.Solution.SmartLoyalty.Domain.FranchiseContext;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Solution.SmartLoyalty.Domain.ProductContext;

namespace VallaLio.Solution.SmartLoyalty.Service.SaleProviderContext {
    internal class SaleManagementProviderApplicationService : ISaleManagementProviderApplicationService {

        #region Properties

        /// <summary>
        /// Shared by every service built in this class; it is assigned from outside and is not
        /// checked here.
        /// </summary>
        public VallaLio.Seed.NLayer.Data.IDataContext SmartLoyaltyCtx { get; set; }

        #endregion

        #region Exchange

        /// <summary>
        /// Looks up the product by id and maps it with ToDto; franchiseGroupId is not used in the
        /// body.
        /// </summary>
        public SaleProviderArticleResponse GetArticle(int articleId, System.Guid franchiseGroupId) {
            var service = new ProductService(this.SmartLoyaltyCtx);
            var article = service.GetProduct(articleId); // Assumed that is A Product

            return new SaleProviderArticleResponse { Article = article.ToDto() };
        }

        /// <summary>
        /// Uses the Available specification with a null value, and franchiseGroupId is not used.
        /// Every returned entry is flagged IsProduct = true.
        /// </summary>
        public SaleProviderArticleListResponse QueryAvailableArticle(System.Guid franchiseGroupId) {
            var service = new ProductService(this.SmartLoyaltyCtx);

            var products = service.QueryProduct(1, int.MaxValue, sorts: (new List<SortInfo>() {
                    new SortInfo{Field = ProductService.SortKeys.Id, Direction = OrderDirection.Ascending}
                }), filter: (new FilterInfo {
                    Spec = ProductService.SpecificationKeys.Available,
                    Value = null
                }));

            return new SaleProviderArticleListResponse {
                Articles = products.Select(r => new SaleProviderArticleDto {
                    Id = r.Id,
                    Name = r.Name,
                    Points = r.Points,
                    WeightGrams = r.WeightGrams,
                    IsProduct = true
                }).ToList()
            };
        }

        /// <summary>
        /// FranchiseService checks the id and code pairs. The result's FranchiseGroup is
        /// dereferenced for its name and code, so that navigation must be loaded on the returned
        /// branch office.
        /// </summary>
        public SaleProviderBranchOfficeResponse ValidateBranchOffice(System.Guid branchOfficeId, string branchOfficeCode, System.Guid franchiseGroupId, string franchiseGroupCode) {
            var service = new FranchiseService(this.SmartLoyaltyCtx);
            var branchOffice = service.ValidateBranchOffice(branchOfficeId, branchOfficeCode, franchiseGroupId, franchiseGroupCode);

            return new SaleProviderBranchOfficeResponse {
                BranchOffice = new SaleProviderBranchOfficeDto {
                    FranchiseGroupId = branchOffice.FranchiseGroupId,
                    FranchiseGroupName = branchOffice.FranchiseGroup.Name,
                    FranchiseGroupCode = branchOffice.FranchiseGroup.Code,
                    Name = branchOffice.Name,
                    Code = branchOffice.Code,
                    Id = branchOffice.Id,
                    ActivatedDate=branchOffice.ActivatedDate,
                    DeactivatedDate=branchOffice.DeactivatedDate
                }
            };
        }

        public SaleProviderBranchOfficeListResponse QueryBranchOfficeByFranchiseGroup(System.Guid franchiseGroupId) {
            var service = new FranchiseService(this.SmartLoyaltyCtx);

            // The franchise group filter takes the GUID's string form, and results are ordered by
            // branch office code ascending.
            var branchOffices = service.QueryBranchOffice(1, int.MaxValue, sorts: (new Collection<SortInfo>() { 
                new SortInfo {Field = FranchiseService.SortKeys.Code, Direction = OrderDirection.Ascending}
            }), filters: new Collection<FilterInfo> { 
                new FilterInfo {
                    Spec = FranchiseService.SpecificationKeys.FranchiseGroup,
                    Value = franchiseGroupId.ToString()
                }
            });

            return new SaleProviderBranchOfficeListResponse {
                BranchOffices = branchOffices.Select(r => new SaleProviderBranchOfficeDto {
                    Id = r.Id,
                    Name = r.Name,
                    Code = r.Code,
                    FranchiseGroupId = r.FranchiseGroupId,
                    FranchiseGroupName = r.FranchiseGroup.Name,
                    FranchiseGroupCode = r.FranchiseGroup.Code,
                    ActivatedDate=r.ActivatedDate,
                    DeactivatedDate=r.DeactivatedDate
                }).ToList()
            };
        }

        /// <summary>
        /// Reads the ExcludeExchangeOptionIds app setting as comma-separated integers, so "3,7"
        /// yields [3, 7]. A missing setting yields an empty array. Any entry that is not an integer
        /// makes int.Parse throw FormatException.
        /// </summary>
        static IEnumerable<int> GetExcludeExchangeOption() {
            var arrayExchangeOptionIds = new List<int>();
            var strExchangeOptionIds = ConfigurationManager.AppSettings["ExcludeExchangeOptionIds"];

            if (strExchangeOptionIds != null)
                arrayExchangeOptionIds.AddRange(strExchangeOptionIds.Split(',').Select(int.Parse));

            return arrayExchangeOptionIds.ToArray();
        }


        /// <summary>
        /// branchOfficeId is not used in the body.
        /// </summary>
        public SaleProviderExchangeOptionListResponse QueryAvailableExchangeOption(string timeZone, System.Guid branchOfficeId) {
            var arrayExchangeOptionIds = GetExcludeExchangeOption();

            var service = new ExchangeOptionService(this.SmartLoyaltyCtx);
            // The time zone is passed as the Available filter's value. Ids from the exclusion list
            // are removed from the query's result, so with [3, 7], options 3 and 7 never reach the
            // response. The filter runs lazily and is evaluated when ToList runs below.
            var options = service.QueryExchangeOption(1, int.MaxValue, sorts: (new List<SortInfo>() {
                    new SortInfo{Field = ExchangeOptionService.SortKeys.Id, Direction = OrderDirection.Ascending}
                }), filter: new FilterInfo {
                    Spec = ExchangeOptionService.SpecificationKeys.Available,
                    Value = timeZone,
                }).Where(eo=>!arrayExchangeOptionIds.Contains(eo.Id)); 

            return new SaleProviderExchangeOptionListResponse {
                ExchangeOptions = options.Select(r => r.ToDto()).ToList()
            };
        }

        /// <summary>
        /// Follows the same query shape as exchange options but has no exclusion list, maps each
        /// promotion with ToDetailedDto, and does not use branchOfficeId.
        /// </summary>
        public SaleProviderPromotionDetailedListResponse QueryAvailablePromotion(string timeZone, System.Guid branchOfficeId) {
            var service = new PromotionService(this.SmartLoyaltyCtx);
            var promotions = service.QueryPromotion(1, int.MaxValue, sorts: (new List<SortInfo>() {
                    new SortInfo{Field = PromotionService.SortKeys.Id, Direction = OrderDirection.Ascending}
                }), filter: new FilterInfo {
                    Spec = PromotionService.SpecificationKeys.Available,
                    Value = timeZone,
                });

            return new SaleProviderPromotionDetailedListResponse {
                Promotions = promotions.Select(r => r.ToDetailedDto()).ToList()
            };
        }

        #endregion
    }
}
