/*
 * Declares the product catalogue contract: products and product groups keyed by int id, each with
 * add, modify, get, a paged query and a count sharing an optional FilterInfo; only product groups
 * can be removed.
 */
using System.Collections.Generic;
using VallaLio.Seed.NLayer.Data;

namespace VallaLio.Solution.LoyaltyApplication.Service.ProductContext
{
    public interface IProductApplicationService
    {
        ProductDto AddProduct(ProductDto productInfo);
        ProductGroupDto AddProductGroup(ProductGroupDto productGroupInfo);
        ProductDto ModifyProduct(ProductDto productInfo);
        ProductGroupDto ModifyProductGroup(ProductGroupDto productGroupInfo);
        /// <summary>
        /// Takes the whole ProductGroupDto rather than an id, and reports the outcome as a bool.
        /// </summary>
        bool RemoveProductGroup(ProductGroupDto productGroupInfo);
        ProductDto GetProduct(int productId);
        ProductGroupDto GetProductGroup(int productGroupId);
        ICollection<ProductDto> QueryProduct(int pageIndex, int pageSize, ICollection<SortInfo> sortInfo, FilterInfo filterInfo = null);
        ICollection<ProductGroupDto> QueryProductGroup(int pageIndex, int pageSize, ICollection<SortInfo> sortInfo, FilterInfo filterInfo = null);
        int CountProduct(FilterInfo filterInfo = null);
        int CountProductGroup(FilterInfo filterInfo = null);
    }
}
