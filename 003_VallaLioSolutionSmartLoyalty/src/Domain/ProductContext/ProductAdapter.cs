/*
 * Static mappers from product entities to DTOs, field by field. Each one returns null for a null
 * input, so a lookup result can be passed straight in.
 */
using VallaLio.Solution.SmartLoyalty.Service.ProductContext;

namespace VallaLio.Solution.SmartLoyalty.Domain.ProductContext
{
    public static class ProductAdapter
    {
        public static ProductDto AdaptToProductDto(Product product)
        {
            // ParentProductId and RetailingProducts are not copied; only the product's own fields
            // and its group id are.
            if (product == null) return null;
            return new ProductDto
            {
                Id = product.Id,
                Name = product.Name,
                ProductGroupId = product.ProductGroupId,
                Points = product.Points,
                WeightGrams = product.WeightGrams
            };
        }

        public static ArticleDto AdaptToArticleDto(Article article)
        {
            if (article == null) return null;
            // Only Id and Name are copied, the two fields every article has.
            return new ArticleDto { Id = article.Id, Name = article.Name };
        }

        /// <summary>The subgroups are left out: QueryProductGroup hangs them in ChildProductGroup itself.</summary>
        public static ProductGroupDto AdaptToProductGroupDto(ProductGroup productGroup)
        {
            if (productGroup == null) return null;
            return new ProductGroupDto
            {
                Id = productGroup.Id,
                Name = productGroup.Name,
                ParentProductGroupId = productGroup.ParentProductGroupId
            };
        }
    }
}
