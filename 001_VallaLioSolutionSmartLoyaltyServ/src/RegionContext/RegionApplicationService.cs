/*
 * Exposes region operations by building a new RegionService over SmartLoyaltyCtx in each method
 * and turning the Region entities it returns into DTOs through RegionAdapter. Add, modify and the
 * single lookups pass results straight back. The two QueryRegion overloads turn a
 * System.Data.DataException into a DistributedServiceException carrying the FailedConnectDatabase
 * message and code.
 */
using System.Collections.Generic;
using System.Linq;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Seed.NLayer.ExceptionHandling;
using VallaLio.Solution.SmartLoyalty.Code;
using VallaLio.Solution.SmartLoyalty.Domain.RegionContext;

namespace VallaLio.Solution.SmartLoyalty.Service.RegionContext
{
    internal class RegionApplicationService : IRegionApplicationService
    {
        /// <summary>
        /// Each method reads this when it builds its RegionService, so every call uses whatever
        /// context is assigned at that moment.
        /// </summary>
        public IDataContext SmartLoyaltyCtx { get; set; }

        public RegionDto AddRegion(RegionDto regionInfo)
        {
            var regionService = new RegionService(SmartLoyaltyCtx);
            Region entity = regionService.AddRegion(regionInfo);

            return RegionAdapter.AdaptToRegionDto(entity);
        }

        public RegionDto ModifyRegion(RegionDto regionInfo)
        {
            var regionService = new RegionService(SmartLoyaltyCtx);
            Region entity = regionService.ModifyRegion(regionInfo);

            return RegionAdapter.AdaptToRegionDto(entity);
        }

        public ICollection<RegionDto> QueryRegion(int pageIndex, int pageSize, ICollection<SortInfo> sortInfo,
            FilterInfo filterInfo = null)
        {
            try
            {
                var regionService = new RegionService(SmartLoyaltyCtx);
                // ToList runs the adapter projection inside the try, so a DataException raised
                // while the results are enumerated is also translated.
                var regions = regionService.QueryRegion(pageIndex, pageSize, sortInfo, filterInfo)
                                         .Select(r =>
                                         {
                                             return RegionAdapter.AdaptToRegionDto(r);
                                         }).ToList();
                return regions;
            }
            catch (System.Data.DataException)
            {
                // Only DataException is mapped, and the original exception is not attached; any
                // other exception propagates unchanged.
                throw new DistributedServiceException(BusinessRulesCode.FailedConnectDatabase.Message, BusinessRulesCode.FailedConnectDatabase.Code);
            }
            
        }

        public ICollection<RegionBaseDto> QueryRegion()
        {
            try
            {
                var regionService = new RegionService(SmartLoyaltyCtx);
                // The unpaged overload copies four fields straight into the lighter RegionBaseDto
                // instead of going through RegionAdapter, and ToArray forces the query inside the
                // try.
                var regions = regionService.QueryRegion().Select(r => new RegionBaseDto() 
                {
                    Id = r.Id,
                    Name = r.Name,
                    Code = r.Code,
                    Description = r.Description,

                }).ToArray();

                return regions;
            }
            catch (System.Data.DataException)
            {
                throw new DistributedServiceException(BusinessRulesCode.FailedConnectDatabase.Message, BusinessRulesCode.FailedConnectDatabase.Code);
            } 
        }

        public RegionDto GetRegion(int regionId)
        {
            // This method and the ones below have no catch, so a DataException from them reaches
            // the caller untranslated.
            var regionService = new RegionService(SmartLoyaltyCtx);
            var region = regionService.GetRegion(regionId);

            return RegionAdapter.AdaptToRegionDto(region);          
        }

        public ICollection<RegionDto> GetRegionByLocationId(List<int> listlocationId)
        {
            var regionService = new RegionService(SmartLoyaltyCtx);

            var entities = regionService.GetRegionByLocationId(listlocationId);
            var dtos = entities.Select(r => { return RegionAdapter.AdaptToRegionDto(r); }).ToList();

            return dtos;
        }

        public int CountRegion(FilterInfo filterInfo = null)
        {
            var regionService = new RegionService(SmartLoyaltyCtx);
            // A null filter is passed on to RegionService as is.
            return regionService.CountRegion(filterInfo);
        }

        public RegionLocationDto GetRegionLocationByLocationId(int locationId)
        {
            var regionService = new RegionService(SmartLoyaltyCtx);
            var region = regionService.GetRegionLocationByLocationId(locationId);

            // Uses the region-location adapter rather than AdaptToRegionDto, matching the
            // RegionLocationDto return type.
            return RegionAdapter.AdaptToRegionLocationDto(region);
        }
    }
}
