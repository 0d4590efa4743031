/*
 * Turns franchise groups into FranchiseDto objects for the service layer. Each entity is first
 * projected by GetFranchiseInfo into an anonymous object, then mapped by a type adapter made by
 * the factory on each call. The collection method projects every element before mapping the whole
 * list in one call.
 */
using VallaLio.Seed.Adapter;
using VallaLio.Solution.LoyaltyApplication.Domain.FranchiseContext;
using System.Collections.Generic;
using System.Linq;

namespace VallaLio.Solution.LoyaltyApplication.Service.FranchiseContext
{
    internal static class FranchiseSvcHelper
    {
        public static FranchiseDto FranchiseToDto(FranchiseGroup franchise)
        {
            ITypeAdapter typeAdapter = TypeAdapterFactory.CreateTypeAdapter();

            return typeAdapter.Adapt<FranchiseDto>(GetFranchiseInfo(franchise));
        }

        public static FranchiseDto[] FranchisesToDto(IEnumerable<FranchiseGroup> franchises)
        {
            ITypeAdapter typeAdapter = TypeAdapterFactory.CreateTypeAdapter();

            // ToList runs the projection now, so the adapter gets a concrete list of anonymous
            // objects instead of a deferred query.
            var franchisesInfo = franchises.Select(x => GetFranchiseInfo(x)).ToList();
            // Adapt yields a List, which is copied to an array to match the return type.
            return typeAdapter.Adapt<List<FranchiseDto>>(franchisesInfo).ToArray();
        }

        #region private methods
        /// <summary>
        /// Projects only these eight members into an anonymous object, so the adapter maps just
        /// them; a field added to FranchiseGroup reaches FranchiseDto only once listed here.
        /// </summary>
        private static object GetFranchiseInfo(FranchiseGroup franchise)
        {
            return new
            {
                franchise.Id,
                franchise.Name,
                franchise.Address,
                franchise.UidCode,
                franchise.UidSerie,
                franchise.UserId,
                franchise.CreateDate,
                franchise.Phones
            };
        }
        #endregion
    }
}
