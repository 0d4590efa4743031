/*
 * Adds, changes and reads products and the tree of product groups. Each type has one Apply that
 * resolves the referenced group or parent first, so an unknown reference throws before the entity
 * changes; each public change then saves once. GetProductGroup throws ProductGroupNotExists for an
 * unknown id, which is what enforces existence when groups are modified or removed and when
 * products name a group. Product queries accept the Available spec, which skips filtering.
 */
using System.Collections.Generic;
using System.Linq;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Solution.LoyaltyApplication.Code;
using VallaLio.Solution.LoyaltyApplication.Service.ProductContext;

namespace VallaLio.Solution.LoyaltyApplication.Domain.ProductContext
{
    /// <summary>Products and the tree of product groups they belong to.</summary>
    public class ProductService
    {
        /// <summary>
        /// Holds values for FilterInfo.Spec that FilterProduct handles itself instead of passing
        /// them to FilterBy.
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

        /// <summary>A product belongs to an existing product group, and retails an existing parent product when it names one.</summary>
        public Product AddProduct(ProductDto productInfo)
        {
            // No uniqueness rule applies to products, and the Id is not set here.
            var product = new Product();
            Apply(product, productInfo);
            _context.Add(product);
            _context.SaveChanges();
            return product;
        }

        public Product ModifyProduct(ProductDto productInfo)
        {
            var product = GetProduct(productInfo.Id);
            if (product == null)
                throw BusinessRulesCode.ProductNotExists.NewBusinessException();

            Apply(product, productInfo);
            _context.SaveChanges();
            return product;
        }

        private void Apply(Product product, ProductDto productInfo)
        {
            // GetProductGroup throws ProductGroupNotExists for an unknown group, so both
            // references are checked before any field changes.
            var productGroup = GetProductGroup(productInfo.ProductGroupId);
            Product parent = null;
            if (productInfo.ParentProductId.HasValue)
            {
                parent = GetProduct(productInfo.ParentProductId.Value);
                if (parent == null)
                    throw BusinessRulesCode.ProductNotExists.NewBusinessException();
            }
            product.Name = productInfo.Name;
            product.Points = productInfo.Points;
            product.ProductGroup = productGroup;
            product.ParentProduct = parent;
            // Setting both the navigation and the id keeps them in agreement; a null
            // ParentProductId clears an existing parent.
            product.ParentProductId = productInfo.ParentProductId;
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
            // Needs no null check, because GetProductGroup throws for an unknown id.
            var productGroup = GetProductGroup(productGroupInfo.Id);
            Apply(productGroup, productGroupInfo);
            _context.SaveChanges();
            return productGroup;
        }

        private void Apply(ProductGroup productGroup, ProductGroupDto productGroupInfo)
        {
            // An unknown parent id throws from GetProductGroup, while a null one makes the group a
            // root or turns it into one.
            ProductGroup parent = productGroupInfo.ParentProductGroupId.HasValue
                ? GetProductGroup(productGroupInfo.ParentProductGroupId.Value)
                : null;
            productGroup.Name = productGroupInfo.Name;
            productGroup.ParentProductGroup = parent;
            productGroup.ParentProductGroupId = productGroupInfo.ParentProductGroupId;
        }

        /// <summary>Removes a group that holds no products and no subgroups; false when it still holds some.</summary>
        public bool RemoveProductGroup(ProductGroupDto productGroupInfo)
        {
            var productGroup = GetProductGroup(productGroupInfo.Id);
            // For example, a group holding one product or one subgroup returns false and stays. An
            // unknown id has already thrown ProductGroupNotExists before this check.
            if (_context.Query<Product>().Any(p => p.ProductGroupId == productGroup.Id)
                || _context.Query<ProductGroup>().Any(g => g.ParentProductGroupId == productGroup.Id))
                return false;

            _context.Remove(productGroup);
            _context.SaveChanges();
            return true;
        }

        public Product GetProduct(int productId)
        {
            // Returns null for an unknown id, unlike GetProductGroup.
            return _context.Query<Product>().FirstOrDefault(p => p.Id == productId);
        }

        /// <summary>The group with its subgroups; an unknown id is refused (ProductGroupNotExists).</summary>
        public ProductGroup GetProductGroup(int productGroupId)
        {
            var productGroup = _context.Query<ProductGroup>().FirstOrDefault(g => g.Id == productGroupId);
            if (productGroup == null)
                throw BusinessRulesCode.ProductGroupNotExists.NewBusinessException();
            return productGroup;
        }

        public IEnumerable<Product> QueryProduct(int pageIndex, int pageSize, ICollection<SortInfo> sortInfo, FilterInfo filterInfo)
        {
            var query = FilterProduct(filterInfo);
            // No default sort is added, so sortInfo is passed as given.
            query = query.SortBy(sortInfo);
            return query.Page(pageIndex, pageSize).ToList();
        }

        public IEnumerable<ProductGroup> QueryProductGroup(int pageIndex, int pageSize, ICollection<SortInfo> sortInfo, FilterInfo filterInfo)
        {
            var query = _context.Query<ProductGroup>().FilterBy(filterInfo);
            query = query.SortBy(sortInfo);
            return query.Page(pageIndex, pageSize).ToList();
        }

        public int CountProduct(FilterInfo filterInfo)
        {
            // Counts through FilterProduct, so the Available spec is treated as in QueryProduct.
            return FilterProduct(filterInfo).Count();
        }

        public int CountProductGroup(FilterInfo filterInfo)
        {
            return _context.Query<ProductGroup>().FilterBy(filterInfo).Count();
        }

        private IQueryable<Product> FilterProduct(FilterInfo filterInfo)
        {
            var query = _context.Query<Product>();
            // For example, Spec "Available" returns every product unfiltered, while a null
            // filterInfo or any other Spec goes to FilterBy.
            if (filterInfo != null && filterInfo.Spec == SpecificationKeys.Available)
                return query;
            return query.FilterBy(filterInfo);
        }
    }
}
