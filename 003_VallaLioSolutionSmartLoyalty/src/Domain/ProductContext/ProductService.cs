/*
 * Creates, changes, lists and removes products and product groups through the shared IDataContext.
 * Every add or modify copies DTO fields through a private Apply overload. Apply first checks that
 * the referenced group exists and throws before any field changes, and SaveChanges runs only after
 * Apply succeeds. Removing a group is refused while the group is still in use, with no cascading.
 * Product listing and counting share one Filter step, so a page and its total come from the same
 * query.
 */
using System.Collections.Generic;
using System.Linq;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Solution.SmartLoyalty.Code;
using VallaLio.Solution.SmartLoyalty.Service.ProductContext;

namespace VallaLio.Solution.SmartLoyalty.Domain.ProductContext
{
    /// <summary>Products and the tree of product groups they belong to.</summary>
    public class ProductService
    {
        /// <summary>
        /// Key names as constants, for callers that build sort info.
        /// </summary>
        public static class SortKeys
        {
            public const string Id = "Id";
        }

        /// <summary>
        /// Names of special filters, which Filter compares with FilterInfo.Spec.
        /// </summary>
        public static class SpecificationKeys
        {
            /// <summary>The products the point of sale may sell: every product (a product has no validity of its own).</summary>
            public const string Available = "Available";
        }

        private readonly IDataContext _context;

        public ProductService(IDataContext context)
        {
            _context = context;
        }

        /// <summary>A product belongs to an existing product group.</summary>
        public Product AddProduct(ProductDto productInfo)
        {
            var product = new Product();
            Apply(product, productInfo);
            _context.Add(product);
            _context.SaveChanges();
            return product;
        }

        public Product ModifyProduct(ProductDto productInfo)
        {
            // An unknown Id throws before Apply runs, so nothing is written.
            var product = GetProduct(productInfo.Id);
            if (product == null)
                throw BusinessRulesCode.ProductNotExists.NewBusinessException();

            Apply(product, productInfo);
            _context.SaveChanges();
            return product;
        }

        private void Apply(Product product, ProductDto productInfo)
        {
            // The check comes before any field is written. Example: ProductGroupId 7 with no group
            // 7 throws ProductGroupNotExists, and in AddProduct the new product is then never
            // added to the context.
            if (GetProductGroup(productInfo.ProductGroupId) == null)
                throw BusinessRulesCode.ProductGroupNotExists.NewBusinessException();

            product.Name = productInfo.Name;
            product.Points = productInfo.Points;
            product.WeightGrams = productInfo.WeightGrams;
            // Only the group id is set here; ParentProductId is not written.
            product.ProductGroupId = productInfo.ProductGroupId;
        }

        /// <summary>A subgroup hangs under an existing group; no parent makes a root group.</summary>
        public ProductGroup AddProductGroup(ProductGroupDto productGroupInfo)
        {
            var productGroup = new ProductGroup();
            Apply(productGroup, productGroupInfo);
            _context.Add(productGroup);
            _context.SaveChanges();
            return productGroup;
        }

        public ProductGroup ModifyProductGroup(ProductGroupDto productGroupInfo)
        {
            // An unknown Id throws before Apply, leaving the group unchanged.
            var productGroup = GetProductGroup(productGroupInfo.Id);
            if (productGroup == null)
                throw BusinessRulesCode.ProductGroupNotExists.NewBusinessException();

            Apply(productGroup, productGroupInfo);
            _context.SaveChanges();
            return productGroup;
        }

        private void Apply(ProductGroup productGroup, ProductGroupDto productGroupInfo)
        {
            // A null parent skips the check and makes a root group. A parent Id that does not
            // exist throws before the name or parent is written.
            if (productGroupInfo.ParentProductGroupId.HasValue && GetProductGroup(productGroupInfo.ParentProductGroupId.Value) == null)
                throw BusinessRulesCode.ProductGroupNotExists.NewBusinessException();
            productGroup.Name = productGroupInfo.Name;
            productGroup.ParentProductGroupId = productGroupInfo.ParentProductGroupId;
        }

        /// <summary>Removes a group that holds no products and no subgroups; false when it still holds some.</summary>
        public bool RemoveProductGroup(ProductGroupDto productGroupInfo)
        {
            var productGroup = GetProductGroup(productGroupInfo.Id);
            if (productGroup == null)
                throw BusinessRulesCode.ProductGroupNotExists.NewBusinessException();
            // Both uses are tested with Any, so nothing is loaded. A group holding even one
            // product or one subgroup returns false and stays.
            if (_context.Query<Product>().Any(p => p.ProductGroupId == productGroup.Id)
                || _context.Query<ProductGroup>().Any(g => g.ParentProductGroupId == productGroup.Id))
                return false;

            // Reached only when the group holds neither products nor subgroups.
            _context.Remove(productGroup);
            _context.SaveChanges();
            return true;
        }

        public Product GetProduct(int productId)
        {
            // Returns null when no product has this Id; ModifyProduct turns that into
            // ProductNotExists.
            return _context.Query<Product>().FirstOrDefault(p => p.Id == productId);
        }

        public ProductGroup GetProductGroup(int productGroupId)
        {
            // Returns null when missing. The Apply overloads, ModifyProductGroup and
            // RemoveProductGroup each turn that into ProductGroupNotExists.
            return _context.Query<ProductGroup>().FirstOrDefault(g => g.Id == productGroupId);
        }

        public IEnumerable<Product> QueryProduct(int pageIndex, int pageSize, ICollection<SortInfo> sorts, FilterInfo filter = null)
        {
            // Filter is shared with CountProduct, so the page and the total agree.
            var query = Filter(filter);
            query = query.SortBy(sorts);
            return query.Page(pageIndex, pageSize);
        }

        public IEnumerable<ProductGroup> QueryProductGroup(int pageIndex, int pageSize, ICollection<SortInfo> sorts, FilterInfo filter)
        {
            // Group listing has no special specs, so the filter goes straight to FilterBy.
            var query = _context.Query<ProductGroup>().FilterBy(filter);
            query = query.SortBy(sorts);
            return query.Page(pageIndex, pageSize);
        }

        public int CountProduct(FilterInfo filter)
        {
            // Counts through the same Filter as QueryProduct, including the Available shortcut.
            return Filter(filter).Count();
        }

        public int CountProductGroup(FilterInfo filter)
        {
            return _context.Query<ProductGroup>().FilterBy(filter).Count();
        }

        private IQueryable<Product> Filter(FilterInfo filter)
        {
            var query = _context.Query<Product>();
            // The Available spec returns every product with no filtering at all.
            if (filter != null && filter.Spec == SpecificationKeys.Available)
                return query;
            // Any other spec goes to FilterBy, and so does a null filter.
            return query.FilterBy(filter);
        }
    }
}
