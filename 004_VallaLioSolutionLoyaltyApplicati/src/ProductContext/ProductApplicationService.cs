/*
 * Exposes product and product-group operations to callers as DTOs. Each public method builds a new
 * ProductService over the shared LoyaltyApplicationCtx, forwards its arguments, and passes the
 * returned domain objects through the private Adapt helpers. Single items come back as null when
 * the service returns null. The two paged queries translate a ProviderIncompatibleException into a
 * DistributedServiceException carrying the FailedConnectDatabase message and code, while the other
 * methods let exceptions pass through unchanged. Product-group lists are reshaped so that a group
 * whose parent is also in the page is nested under that parent instead of being listed at the top
 * level.
 */
using System;
using System.Transactions;
using System.Collections.Generic;
using System.Linq;
using VallaLio.Solution.LoyaltyApplication.Domain.ProductContext;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Seed.Adapter;
using VallaLio.Seed.NLayer.ExceptionHandling;
using VallaLio.Solution.LoyaltyApplication.Code;
using System.Data;
using System.Data.Entity.Core;

namespace VallaLio.Solution.LoyaltyApplication.Service.ProductContext
{
    internal class ProductApplicationService : IProductApplicationService
    {
        /// <summary>
        /// This is the only state the class holds, and every method passes it as it stands to a
        /// fresh ProductService, so it must be assigned before any call.
        /// </summary>
        public IDataContext LoyaltyApplicationCtx { get; set; }

        #region Add/Modify

        public ProductDto AddProduct(Service.ProductContext.ProductDto productInfo)
        {
            var productService = new ProductService(LoyaltyApplicationCtx);
            return AdaptProductToDto(productService.AddProduct(productInfo));
        }

        public ProductGroupDto AddProductGroup(Service.ProductContext.ProductGroupDto productGroupInfo)
        {
            var productService = new ProductService(LoyaltyApplicationCtx);
            return AdaptProductGroupToDto(productService.AddProductGroup(productGroupInfo));
        }

        public ProductDto ModifyProduct(Service.ProductContext.ProductDto productInfo)
        {
            var productService = new ProductService(LoyaltyApplicationCtx);
            return AdaptProductToDto(productService.ModifyProduct(productInfo));
        }

        public ProductGroupDto ModifyProductGroup(Service.ProductContext.ProductGroupDto productGroupInfo)
        {
            var productService = new ProductService(LoyaltyApplicationCtx);
            return AdaptProductGroupToDto(productService.ModifyProductGroup(productGroupInfo));
        }

        /// <summary>
        /// Returns the service's boolean directly, since there is no domain object to adapt.
        /// </summary>
        public bool RemoveProductGroup(Service.ProductContext.ProductGroupDto productGroupInfo)
        {
            var productService = new ProductService(LoyaltyApplicationCtx);
            return productService.RemoveProductGroup(productGroupInfo);
        }            

        #endregion

        #region Get Info
        
        public Service.ProductContext.ProductDto GetProduct(int productId)
        {
            var productService = new ProductService(LoyaltyApplicationCtx);
            return AdaptProductToDto(productService.GetProduct(productId));
        }


        public Service.ProductContext.ProductGroupDto GetProductGroup(int productGroupId)
        {
            var productService = new ProductService(LoyaltyApplicationCtx);
            return AdaptProductGroupToDto(productService.GetProductGroup(productGroupId));
        }

        /// <summary>
        /// Only ProviderIncompatibleException is translated; any other exception from the query or
        /// from the adaptation propagates as thrown.
        /// </summary>
        public ICollection<Service.ProductContext.ProductDto> QueryProduct(int pageIndex, int pageSize, ICollection<SortInfo> sortInfo, FilterInfo filterInfo = null)
        {
            try
            {
                var productService = new ProductService(LoyaltyApplicationCtx);
                return AdaptListProductToDto(productService.QueryProduct(pageIndex, pageSize, sortInfo, filterInfo));
            }
            catch (ProviderIncompatibleException)
            {
                throw new DistributedServiceException(BusinessRulesCode.FailedConnectDatabase.Message
                                                        , BusinessRulesCode.FailedConnectDatabase.Code);
            }
            
        }

        public ICollection<Service.ProductContext.ProductGroupDto> QueryProductGroup(int pageIndex, int pageSize, ICollection<SortInfo> sortInfo, FilterInfo filterInfo = null)
        {
            try
            {
                var productService = new ProductService(LoyaltyApplicationCtx);
                return AdaptListProductGroupToDto(productService.QueryProductGroup(pageIndex, pageSize, sortInfo, filterInfo));
            }
            catch (ProviderIncompatibleException)
            {
                throw new DistributedServiceException(BusinessRulesCode.FailedConnectDatabase.Message
                                                        , BusinessRulesCode.FailedConnectDatabase.Code);
            }
        }

        /// <summary>
        /// Unlike the paged queries, the two count methods do no connection-failure translation and
        /// return the service's integer unchanged.
        /// </summary>
        public int CountProduct(FilterInfo filterInfo = null)
        {
            var productService = new ProductService(LoyaltyApplicationCtx);
            return productService.CountProduct(filterInfo);
        }

        public int CountProductGroup(FilterInfo filterInfo = null)
        {
            var productService = new ProductService(LoyaltyApplicationCtx);
            return productService.CountProductGroup(filterInfo);
        }

        #endregion

        #region Adapt

        private static ProductDto AdaptProductToDto(Product product)
        {
            var typeAdapter = TypeAdapterFactory.CreateTypeAdapter();
            // A null product short-circuits to null, so the adapter is never handed null.
            return product != null ? typeAdapter.Adapt<ProductDto>(product) : null;
        }

        private static ProductGroupDto AdaptProductGroupToDto(ProductGroup productGroup)
        {
            // Like AdaptProductToDto, a missing group yields null.
            if (productGroup == null)
            {
                return null;
            }

            var typeAdapter = TypeAdapterFactory.CreateTypeAdapter();

            var productGroupDto = typeAdapter.Adapt<ProductGroupDto>(productGroup);

            // Only the direct SubGroups are appended, and this loop does not descend into each
            // subgroup's own SubGroups. When SubGroups is null, ChildProductGroup is left as the
            // adapter produced it.
            if (productGroup.SubGroups != null)
            {
                foreach (var subGroup in productGroup.SubGroups)
                {
                    productGroupDto.ChildProductGroup.Add(typeAdapter.Adapt<ProductGroupDto>(subGroup));
                }
            }
            return productGroupDto;
        }

        private static ICollection<ProductDto> AdaptListProductToDto(IEnumerable<Product> products)
        {
            var typeAdapter = TypeAdapterFactory.CreateTypeAdapter();
            // The whole sequence is mapped in one adapter call into a List, which is returned as
            // the ICollection.
            return typeAdapter.Adapt<List<ProductDto>>(products);
        }

        private static ICollection<ProductGroupDto> AdaptListProductGroupToDto(IEnumerable<ProductGroup> productGroups)
        {
            var typeAdapter = TypeAdapterFactory.CreateTypeAdapter();

            var productGroupDtoList = typeAdapter.Adapt<List<ProductGroupDto>>(productGroups);

            var productGroupToBeRemoved = new List<ProductGroupDto>();

            // PrepareChild returns the same collection it was given, so listProductGroupDto and
            // productGroupDtoList are one list, and the removals below change what is returned.
            var listProductGroupDto = PrepareChild(productGroupDtoList, productGroupToBeRemoved);

            // Removal waits until PrepareChild has finished, because removing from a List while it
            // is being enumerated by foreach makes that enumeration throw. Each nested group is
            // found by Id and taken off the top level.
            foreach (var productGroupDto in productGroupToBeRemoved)
            {
                productGroupDtoList.Remove(productGroupDtoList.FirstOrDefault(g => g.Id.Equals(productGroupDto.Id)));
            }

            return listProductGroupDto;
        }

        /// <summary>
        /// Nests each group under the group in the same collection whose Id equals its
        /// ParentProductGroupId, records the nested group in listToRemove, and repeats the pass
        /// over that parent's children. For example, with groups 1 (no parent), 2 (parent 1) and 3
        /// (parent 2), group 2 goes into 1's children and group 3 into 2's children. Both 2 and 3
        /// land in listToRemove, so the caller is left with [1] holding 2, which holds 3. A group
        /// whose parent is not in the page stays at the top level.
        /// </summary>
        private static ICollection<ProductGroupDto> PrepareChild(ICollection<ProductGroupDto> listProductGroup, ICollection<ProductGroupDto> listToRemove)
        {
            foreach (var productGroupDto in listProductGroup)
            {
                // Groups with a null parent are roots and are left where they are.
                if (productGroupDto.ParentProductGroupId != null)
                {
                    
                    foreach (var parentCandidateDto in listProductGroup)
                    {
                        if (parentCandidateDto.Id == productGroupDto.ParentProductGroupId &&
                            productGroupDto.ParentProductGroupId != null)
                        {
                            
                            parentCandidateDto.ChildProductGroup.Add(productGroupDto);
                            
                            listToRemove.Add(productGroupDto);
                            
                            listProductGroup.Concat(PrepareChild(parentCandidateDto.ChildProductGroup, listToRemove));
                        }
                    }
                }
            }

            return listProductGroup;
        }

        #endregion
    }
}
