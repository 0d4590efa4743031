using System;
using System.Collections.Generic;
using System.Linq;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Solution.SmartLoyalty.Code;
using VallaLio.Solution.SmartLoyalty.Domain.PromotionContext;
using System.Data;
using VallaLio.Seed.NLayer.ExceptionHandling;

namespace VallaLio.Solution.SmartLoyalty.Service.PromotionContext
{
    /// <summary>
    /// Each method creates a new PromotionService over SmartLoyaltyCtx, so the property must be set
    /// before use. This class holds no other state.
    /// </summary>
    internal class PromotionApplicationService : IPromotionApplicationService
    {
        #region PROPERTIES
        /// <summary>
        /// Instancia de tipo <see cref="IDataContext"/>.
        /// </summary>
        public IDataContext SmartLoyaltyCtx { get; set; }
        #endregion

        #region PUBLIC METHODS

        /// <summary>
        /// Metodo que permite registrar una nueva promocion.
        /// </summary>
        /// <param name="promotionInfo">Contiene los datos de la promocion a
        /// registrar</param>
        /// <returns>Devuelve la promocion creada.</returns>
        public PromotionDto AddPromotion(PromotionDto promotionInfo)
        {
            var service = new PromotionService(SmartLoyaltyCtx);
            // The entity returned by the service is converted through PromotionAdapter, so callers
            // receive only DTOs.
            return PromotionAdapter.AdaptToPromotionDto(service.AddPromotion(promotionInfo));
        }

        /// <summary>
        /// Metodo que permite modificar la informacion de la promocion 
        /// (Promocion / Grupo / Detalle).
        /// </summary>
        /// <param name="promotionInfo">Contiene la informacion de la 
        /// promocion.</param>
        /// <returns>Devuelve la promocion modificada.</returns>
        public PromotionDto ModifyPromotion(PromotionDto promotionInfo)
        {
            var service = new PromotionService(SmartLoyaltyCtx);
            return PromotionAdapter.AdaptToPromotionDto(service.ModifyPromotion(promotionInfo));
        }

        /// <summary>
        /// Metodo que permite modificar la informacion del aplica donde 
        /// de la promocion.
        /// </summary>
        /// <param name="promotionInfo">Contiene la informacion de la 
        /// promocion.</param>
        /// <returns>Devuelve La promocion con detalle de donde aplica 
        /// modificada.</returns>
        public PromotionDto ModifyPromotionApplies(PromotionDto promotionInfo)
        {
            var service = new PromotionService(SmartLoyaltyCtx);
            // This calls the service's ModifyPromotionApplies, not ModifyPromotion, so changes to
            // where a promotion applies go through a separate service path.
            return PromotionAdapter.AdaptToPromotionDto(service.ModifyPromotionApplies(promotionInfo));
        }

        /// <summary>
        /// Metodo que permite Desactivar una promocion.
        /// </summary>
        /// <param name="promotionInfo">Identificador unico de promocion 
        /// .</param>
        /// <returns>Devuelve true si es exitosa la desactivacion.</returns>
        public bool DeactivatePromotion(PromotionDto promotionInfo)
        {
            var service = new PromotionService(SmartLoyaltyCtx);
            // The result comes directly from PromotionService. Activation and deactivation take
            // the whole DTO rather than a bare id.
            return service.DeactivatePromotion(promotionInfo);
        }

        /// <summary>
        /// Metodo que permite activar una promocion.
        /// </summary>
        /// <param name="promotionInfo">Identificador unico de promocion 
        /// .</param>
        /// <returns>Devuelve true si es exitosa la activacion.</returns>
        public bool ActivatePromotion(PromotionDto promotionInfo)
        {
            var service = new PromotionService(SmartLoyaltyCtx);
            return service.ActivatePromotion(promotionInfo);
        }

        /// <summary>
        /// Metodo que permite recuperar la promocion con la condicion.
        /// </summary>
        /// <param name="promotionId">Identificador unico del promocion.
        /// </param>
        /// <returns>Devuelve informacion de la promocion con reglas de 
        /// la promocion.</returns>
        public PromotionDto GetPromotion(int promotionId)
        {
            var service = new PromotionService(SmartLoyaltyCtx);
            return PromotionAdapter.AdaptToPromotionDto(service.GetPromotion(promotionId));
        }

        /// <summary>
        /// Metodo que permite recuperar la informacion paginada de promociones.
        /// </summary>
        /// <param name="pageIndex">Entero que indica la pagina.</param>
        /// <param name="pageSize">Entero que indica la cantidad de registro de la pagina.</param>
        /// <param name="sortInfo">Condicion de ordenamiento de datos.</param>
        /// <param name="filterInfo">Criterio de busqueda.</param>
        /// <returns>Informacion paginada de promociones.</returns>
        public ICollection<PromotionDto> QueryPromotion(int pageIndex, int pageSize,
            ICollection<SortInfo> sortInfo, FilterInfo filterInfo = null)
        {
            try
            {
                var service = new PromotionService(SmartLoyaltyCtx);
                // ToList inside the try forces the query to run here, so a DataException raised
                // during enumeration is caught below.
                return service.QueryPromotion(pageIndex, pageSize, sortInfo, filterInfo)
                    .Select(r =>
                    {
                        return PromotionAdapter.AdaptToPromotionDto(r);
                    }).ToList();
            }
            catch (DataException dataEx)
            {
                // Only DataException is translated. It becomes a DistributedServiceException with
                // the FailedConnectDatabase message and code, and null as the third argument.
                // Other exceptions pass through unchanged.
                throw new DistributedServiceException(
                            BusinessRulesCode.FailedConnectDatabase.Message,
                            BusinessRulesCode.FailedConnectDatabase.Code, null);
            }
        }

        /// <summary>
        /// Metodo que permite recuperar la informacion paginada de promociones.
        /// </summary>
        /// <param name="pageIndex">Entero que indica la pagina.</param>
        /// <param name="pageSize">Entero que indica la cantidad de registro de la pagina.</param>
        /// <param name="sortInfo">Condicion de ordenamiento de datos.</param>
        /// <param name="filterInfo">Criterio de busqueda.</param>
        /// <param name="branchOffice">Id Sucursal</param>
        /// <returns>Informacion paginada de promociones.</returns>
        public ICollection<PromotionDto> QueryPromotion(int pageIndex,
            int pageSize, ICollection<SortInfo> sortInfo,
            FilterInfo filterInfo, Guid branchOffice)
        {
            try
            {
                var service = new PromotionService(SmartLoyaltyCtx);
                // Unlike the other overload, this one has no default for filterInfo, so callers
                // pass it explicitly even when it is null. branchOffice is forwarded to the
                // service together with the paging, sorting and filter arguments.
                return service.QueryPromotion(pageIndex, pageSize, sortInfo,
                        filterInfo, branchOffice)
                    .Select(r =>
                    {
                        return PromotionAdapter.AdaptToPromotionDto(r);
                    }).ToList();
            }
            catch (DataException dataEx)
            {
                // Translated the same way as the overload without a branch office.
                throw new DistributedServiceException(
                            BusinessRulesCode.FailedConnectDatabase.Message,
                            BusinessRulesCode.FailedConnectDatabase.Code, null);
            }
        }
        /// <summary>
        /// Metodo que permite recuperar la cantidad de promociones que coincida 
        /// con el parametro de busqueda.
        /// </summary>
        /// <param name="filterInfo">Criterio de busqueda. </param>
        /// <returns>Cantidad uqe coincida con el criterio de busqueda.
        /// </returns>
        public int CountPromotion(FilterInfo filterInfo = null)
        {
            var service = new PromotionService(SmartLoyaltyCtx);
            // The count methods have no try block, so a DataException from them reaches the caller
            // untranslated.
            return service.CountPromotion(filterInfo);
        }

        /// <summary>
        /// Metodo que permite recuperar la cantidad de grupo de promocion que 
        /// este asociado con la promocion.
        /// </summary>
        /// <param name="promotionId">Identificador unico de la promocion. 
        /// </param>
        /// <returns>Cantidad de grupos que coincida con la promocion.
        /// </returns>
        public int CountPromotionGroup(int promotionId)
        {
            var service = new PromotionService(SmartLoyaltyCtx);
            // promotionId is forwarded unchanged; this layer does not check that the promotion
            // exists.
            return service.CountPromotionGroup(promotionId);
        }

        /// <summary>
        /// Metodo que permite recuperar la cantidad de detalle de promocion que 
        /// este asociado con el grupo de promocion.
        /// </summary>
        /// <param name="promotionGroupId">Identificador unico del grupo de 
        /// promocion..</param>
        /// <returns>Cantidad de detalle de promocion que coincida con el 
        /// grupo.</returns>
        public int CountPromotionDetail(int promotionGroupId)
        {
            {
                var service = new PromotionService(SmartLoyaltyCtx);
                return service.CountPromotionDetail(promotionGroupId);
            }
        }

        /// <summary>
        /// Metodo que permite recuperar la id maxima de promocion
        /// </summary>
        /// <returns>Id maxima de promocion
        /// </returns>
        public int GetMaxPromotionId()
        {
            var service = new PromotionService(SmartLoyaltyCtx);
            // The value is returned exactly as PromotionService produces it, with no exception
            // translation here.
            return service.GetMaxPromotionId();
        }

        #endregion
    }
}
