using System;
using System.Collections.Generic;
using System.Linq;
using VallaLio.Solution.SmartLoyalty.Domain.ProductContext;
using VallaLio.Solution.SmartLoyalty.Code;
using VallaLio.Seed.NLayer.Data;
using System.Data;
using VallaLio.Seed.NLayer.ExceptionHandling;

namespace VallaLio.Solution.SmartLoyalty.Service.ProductContext
{
    /// <summary>
    /// Every method builds a new ProductService over SmartLoyaltyCtx, so the property must be
    /// assigned before any call. This class keeps no state between calls beyond that context.
    /// </summary>
    internal class ProductApplicationService : IProductApplicationService
    {
        #region PROPERTIES
        /// <summary>
        /// Instancia de tipo <see cref="IDataContext"/>.
        /// </summary>
        public IDataContext SmartLoyaltyCtx { get; set; }
        #endregion

        #region PUBLIC METHODS
        /// <summary>
        /// Metodo que permite registrar un nuevo producto.
        /// </summary>
        /// <param name="productInfo">Contiene los datos del producto a
        /// registrar</param>
        /// <returns>Devuelve el producto registrado.</returns>
        public ProductDto AddProduct(ProductDto productInfo)
        {
            var service = new ProductService(SmartLoyaltyCtx);
            // The domain entity returned by the service goes through ProductAdapter, so callers
            // only ever receive DTOs.
            return ProductAdapter.AdaptToProductDto(service.AddProduct(productInfo));
        }

        /// <summary>
        /// Metodo que permite registrar un grupo de producto.
        /// </summary>
        /// <param name="productGroupInfo">Contiene los datos del producto a
        /// registrar</param>
        /// <returns>Devuelve el grupo de producto registrado.</returns>
        public ProductGroupDto AddProductGroup(ProductGroupDto productGroupInfo)
        {
            var service = new ProductService(SmartLoyaltyCtx);
            return ProductAdapter.AdaptToProductGroupDto(service.AddProductGroup(productGroupInfo));
        }

        /// <summary>
        /// Metodo que permite modificar la informacion de un producto.
        /// </summary>
        /// <param name="productInfo">Contiene la informacion del producto.</param>
        /// <returns>Devuelve el producto modificado.</returns>
        public ProductDto ModifyProduct(ProductDto productInfo)
        {
            var service = new ProductService(SmartLoyaltyCtx);
            return ProductAdapter.AdaptToProductDto(service.ModifyProduct(productInfo));
        }

        /// <summary>
        /// Metodo que permite modificar un grupo de producto.
        /// </summary>
        /// <param name="productGroupInfo">Contiene la informacion de grupo 
        /// producto.</param>
        /// <returns>Devuelve el grupo de producto modificado.</returns>
        public ProductGroupDto ModifyProductGroup(ProductGroupDto productGroupInfo)
        {
            var service = new ProductService(SmartLoyaltyCtx);
            return ProductAdapter.AdaptToProductGroupDto(service.ModifyProductGroup(productGroupInfo));
        }

        /// <summary>
        /// Metodo que permite eliminar un grupo de producto.
        /// </summary>
        /// <param name="productGroupInfo">Contiene la informacion de grupo 
        /// producto.</param>
        /// <returns>Devuelve true cuando se elimina correctamente.</returns>
        public bool RemoveProductGroup(ProductGroupDto productGroupInfo)
        {
            var service = new ProductService(SmartLoyaltyCtx);
            // The boolean comes straight from ProductService; this layer adds no check or
            // translation.
            return service.RemoveProductGroup(productGroupInfo);
        }
        
        /// <summary>
        /// Metodo que permite recuperar la informacion de un producto.
        /// </summary>
        /// <param name="productId">Identificador unico del producto.</param>
        /// <returns>Devuelve informacion de un producto.</returns>
        public ProductDto GetProduct(int productId)
        {
            var service = new ProductService(SmartLoyaltyCtx);
            return ProductAdapter.AdaptToProductDto(service.GetProduct(productId));
        }

        /// <summary>
        /// Metodo que permite recuperar la informacion de un grupo de producto.
        /// </summary>
        /// <param name="productGroupId">Identificador unico del grupo de 
        /// producto.</param>
        /// <returns>Devuelve informacion de grupo de producto.</returns>
        public ProductGroupDto GetProductGroup(int productGroupId)
        {
            var service = new ProductService(SmartLoyaltyCtx);
            return ProductAdapter.AdaptToProductGroupDto(service.GetProductGroup(productGroupId));
        }

        /// <summary>
        /// Metodo que permite recuperar la informacion paginada de productos.
        /// </summary>
        /// <param name="pageIndex">Entero que indica la pagina.</param>
        /// <param name="pageSize">Entero que indica la cantidad de registro de la pagina.</param>
        /// <param name="sortInfo">Condicion de ordenamiento de datos.</param>
        /// <param name="filterInfo">Criterio de busqueda.</param>
        /// <returns>Informacion paginada de productos.</returns>
        public ICollection<ProductDto> QueryProduct(int pageIndex, int pageSize,
           ICollection<SortInfo> sortInfo, FilterInfo filterInfo = null)
        {
            try
            {
                var service = new ProductService(SmartLoyaltyCtx);
                // ToList runs inside the try, so the query executes here. A DataException raised
                // while enumerating is caught below instead of surfacing later in the caller.
                return service.QueryProduct(pageIndex, pageSize, sortInfo, filterInfo)
                    .Select(r =>
                    {
                        return ProductAdapter.AdaptToProductDto(r);
                    }).ToList();
            }
            catch (DataException dataEx)
            {
                // Only DataException is translated. It becomes a DistributedServiceException
                // carrying the FailedConnectDatabase message and code, with null as the third
                // argument. Any other exception propagates unchanged.
                throw new DistributedServiceException(
                            BusinessRulesCode.FailedConnectDatabase.Message,
                            BusinessRulesCode.FailedConnectDatabase.Code, null);
            }
        }
        /// <summary>
        /// Metodo que permite recuperar la informacion paginada de grupo de 
        /// productos.
        /// </summary>
        /// <param name="pageIndex">Entero que indica la pagina.</param>
        /// <param name="pageSize">Entero que indica la cantidad de registro de la pagina.</param>
        /// <param name="sortInfo">Condicion de ordenamiento de datos.</param>
        /// <param name="filterInfo">Criterio de busqueda.</param>
        /// <returns>Informacion paginada de grupo de productos.</returns>
        public ICollection<ProductGroupDto> QueryProductGroup(int pageIndex, 
            int pageSize, ICollection<SortInfo> sortInfo, FilterInfo filterInfo = null)
        {
            try
            {
                var service = new ProductService(SmartLoyaltyCtx);
                var productGroup = service.QueryProductGroup(pageIndex, pageSize, sortInfo, filterInfo);
                // The tree is built only among the groups on this page. A group whose parent is
                // not on the page stays at the top level.
                return AdaptListProductGroupToDto(productGroup);
            }
            catch (DataException dataEx)
            {
                throw new DistributedServiceException(
                            BusinessRulesCode.FailedConnectDatabase.Message,
                            BusinessRulesCode.FailedConnectDatabase.Code, null);
            }
        }
        /// <summary>
        /// Metodo que permite recuperar la cantidad de productos que coincida 
        /// con el parametro de busqueda.
        /// </summary>
        /// <param name="filterInfo">Criterio de busqueda.</param>
        /// <returns>Cantidad uqe coincida con el criterio de busqueda.</returns>
        public int CountProduct(FilterInfo filterInfo = null)
        {
            var service = new ProductService(SmartLoyaltyCtx);
            // There is no try here, so a DataException from counting reaches the caller
            // untranslated. A null filter is passed through as is.
            return service.CountProduct(filterInfo);
        }
        /// <summary>
        /// Metodo que permite recuperar la cantidad de grupo de productos que 
        /// coincida con el parametro de busqueda.
        /// </summary>
        /// <param name="filterInfo">Criterio de busqueda.</param>
        /// <returns>Cantidad uqe coincida con el criterio de busqueda.</returns>
        public int CountProductGroup(FilterInfo filterInfo = null)
        {
            var service = new ProductService(SmartLoyaltyCtx);
            return service.CountProductGroup(filterInfo);
        }
        #endregion
        #region PRIVATE METHODS
        /// <summary>
        /// Metodo que permite estructurar el listado de grupo de productos de
        /// forma jerarquica.
        /// </summary>
        /// <param name="productGroup">Colleccion de productos.</param>
        /// <returns>Listado estructurado.</returns>
        private static ICollection<ProductGroupDto> 
            AdaptListProductGroupToDto(IEnumerable<ProductGroup> productGroup)
        {
            // productGroupDto is the same List instance that PrepareChild returns, so the removals
            // below also shape the returned collection.
            var productGroupDto = productGroup
                .Select(r => ProductAdapter.AdaptToProductGroupDto(r)).ToList();
            // Children are only collected during PrepareChild and removed afterwards, because
            // removing from a List while a foreach walks it throws InvalidOperationException.
            var listToRemove = new List<ProductGroupDto>();
            var result = PrepareChild(productGroupDto, listToRemove);
            // Removal matches by Id. A group listed more than once is removed once per entry. When
            // FirstOrDefault yields null, Remove returns false instead of throwing. Example: for
            // groups 1, 2 (parent 1) and 3 (parent 2), 2 hangs under 1, 3 hangs under 2, and only
            // 1 remains at the top level.
            foreach (var item in listToRemove)
                productGroupDto.Remove(productGroupDto.FirstOrDefault(g =>
                    g.Id.Equals(item.Id)));
            return result;
        }
        /// <summary>
        /// Metodo que permite recursivamente recorrer los grupos de productos 
        /// con dependencia jerarquica
        /// </summary>
        /// <param name="listProductGroup">Listado de grupos de 
        /// productos</param>
        /// <param name="listToRemove">Listado que se retorna para 
        /// eliminar el nodo del arbol</param>
        /// <returns>Colleccion recursiva de grupo de produtos.</returns>
        private static ICollection<ProductGroupDto> 
            PrepareChild(ICollection<ProductGroupDto> listProductGroup, 
                         ICollection<ProductGroupDto> listToRemove)
        {
            // Each group that has a parent is compared against every group in the same list, so
            // the work grows with the square of the list size.
            foreach (var item in listProductGroup)
            {
                // Groups without a parent id are roots. They are never attached to another group
                // or scheduled for removal.
                if (!item.ParentProductGroupId.HasValue)
                    continue;
                foreach (var itemFather in listProductGroup)
                {
                    if ((itemFather.Id == item.ParentProductGroupId.Value) &&
                        item.ParentProductGroupId.HasValue)
                    {
                        // A child is attached to every group whose Id equals its parent id, so
                        // duplicate Ids on the page attach it to each of them.
                        itemFather.ChildProductGroup.Add(item);
                        // The child stays in the list being iterated; it is taken off the top
                        // level only by the caller, after iteration ends.
                        listToRemove.Add(item);
                        listProductGroup.Concat(PrepareChild(
                            itemFather.ChildProductGroup, listToRemove));
                    }
                }
            }
            // This is the same collection that was passed in, not a copy. Its top level still
            // contains the attached children until the caller removes them.
            return listProductGroup;
        }
        #endregion
    }
}
