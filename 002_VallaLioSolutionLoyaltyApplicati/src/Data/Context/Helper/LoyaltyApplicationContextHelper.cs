/*
 * Builds the database indexes for the loyalty model in one pass, normally after dropping every
 * existing index. Its single method calls DropAllIndexesEx and CreateIndexEx on the
 * IEfDataInitializations context it receives, one call per index. Single columns are given as
 * lambdas and composite indexes as arrays of member names. FranchiseGroup receives two separate
 * indexes: a composite one and one on UserId.
 */
using VallaLio.Seed.Helper;
using VallaLio.Seed.NLayer.Data.EntityFramework;
using VallaLio.Solution.LoyaltyApplication.Domain.CardContext;
using VallaLio.Solution.LoyaltyApplication.Domain.CustomerContext;
using VallaLio.Solution.LoyaltyApplication.Domain.FranchiseContext;
using VallaLio.Solution.LoyaltyApplication.Domain.GroupContext;
using VallaLio.Solution.LoyaltyApplication.Domain.PersonContext;
/// <summary>
/// Clase: LoyaltyApplicationContextHelper
/// Esta clase permite ejecutar metodos auxiliares que facilitan realizar  
/// operaciones sobre el LoyaltyApplicationContext. 
/// </summary>

namespace VallaLio.Solution.LoyaltyApplication.Data.Context.Helper
{

    public static class LoyaltyApplicationContextHelper
    {
        /// <summary>
        /// When noDrop is true, nothing is removed first, so the create calls run against whatever
        /// indexes already exist.
        /// </summary>
        public static void CreateIndexes(IEfDataInitializations context, bool noDrop = false)
        {
            if (!noDrop)
            {
                // Dropping first means a rerun starts from no indexes.
                context.DropAllIndexesEx();
            }

            #region Card

            context.CreateIndexEx<Card>(x => x.Number, true);

            #endregion

            #region Person

            // Column names come from property lambdas, so renaming UidCode or UidSerie on Person
            // breaks compilation here rather than silently producing a wrong index.
            context.CreateIndexEx<Person>(new string[] {                
                MemberHelper.Name<Person>(c => c.UidCode),                
                MemberHelper.Name<Person>(c => c.UidSerie),
            }, true);

            #endregion


            #region Franchise

            context.CreateIndexEx<FranchiseGroup>(new string[] {                
                MemberHelper.Name<FranchiseGroup>(c => c.UidCode),                
                MemberHelper.Name<FranchiseGroup>(c => c.UidSerie),
            }, true);

            #endregion

            #region Group

            context.CreateIndexEx<GroupMarketingDivision>(x => x.Name, true);

            #endregion


            #region Customer

            context.CreateIndexEx<Customer>(x => x.UserId, true);

            #endregion

            #region Staff

            // The Staff region indexes the FranchiseStaff type, not Staff.
            context.CreateIndexEx<FranchiseStaff>(x => x.UserId, true);

            #endregion


            #region GroupStaff

            context.CreateIndexEx<GroupStaff>(x => x.UserId, true);

            #endregion


            #region Franchise

            // This second Franchise index is separate from the composite one above and makes
            // UserId unique, so a user owns at most one franchise.
            context.CreateIndexEx<FranchiseGroup>(x => x.UserId, true);

            #endregion
        }

    }
}
