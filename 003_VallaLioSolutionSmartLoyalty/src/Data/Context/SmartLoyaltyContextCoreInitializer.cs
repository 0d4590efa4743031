/*
 * Seeds reference data and rebuilds database indexes for SmartLoyaltyContext. Seed first rebuilds
 * the indexes, then upserts every Telco code from CodeConst.Telco and saves once. CreateIndexes
 * can also run on its own against any IEfDataInitializations.
 */
using System.Data.Entity.Migrations;
using VallaLio.Seed.Helper;
using VallaLio.Seed.NLayer.Data.EntityFramework;
using VallaLio.Solution.SmartLoyalty.Code;
using VallaLio.Solution.SmartLoyalty.Domain.CardContext;
using VallaLio.Solution.SmartLoyalty.Domain.CustomerContext;
using VallaLio.Solution.SmartLoyalty.Domain.FranchiseContext;
using VallaLio.Solution.SmartLoyalty.Domain.GroupContext;
using VallaLio.Solution.SmartLoyalty.Domain.PersonContext;
using VallaLio.Solution.SmartLoyalty.Domain.PhoneContext;

namespace VallaLio.Solution.SmartLoyalty.Data.Context
{
    static class SmartLoyaltyContextCoreInitializer
    {
        public static void Seed(SmartLoyaltyContext context)
        {
            // Called with the default noDrop, so every seed run drops all indexes and recreates
            // the list below.
            CreateIndexes(context);

            foreach (var codeItem in CodeConst.Telco.Values())
            {
                // AddOrUpdate matches on Code, so rerunning the seed updates the Name and
                // Description of an existing Telco instead of inserting a duplicate.
                context.Telco.AddOrUpdate(t => t.Code, new Telco()
                {
                    Code = codeItem.Code,
                    Description = codeItem.Description,
                    Name = codeItem.Name
                });
            }

            // All Telco upserts from the loop are written together in this single call.
            context.SaveChanges();
        }

        #region Indexes
        /// <summary>
        /// Para não ficar reindexando, insira aqui somente índices que ainda não estão criados pelas anotações ou fluent API
        /// </summary>
        public static void CreateIndexes(this IEfDataInitializations context, bool noDrop = false)
        {
            // Passing noDrop as true keeps the existing indexes and only runs the creations below.
            if (!noDrop)
            {
                context.DropAllIndexesEx();
            }
            context.CreateIndexEx<Card>(x => x.Number, true);
            // Builds a composite index over the two Person columns, with the column names read
            // from property expressions so they follow property renames.
            context.CreateIndexEx<Person>(new[] { MemberHelper.Name<Person>(c => c.UidCode), MemberHelper.Name<Person>(c => c.UidSerie) }, true);
            context.CreateIndexEx<FranchiseGroup>(x => x.Code, true);
            context.CreateIndexEx<GroupMarketingDivision>(x => x.Name, true);
            context.CreateIndexEx<BranchOffice>(x => x.Code, true);

            context.CreateIndexEx<Customer>(x => x.UserId, true);
            context.CreateIndexEx<FranchiseStaff>(x => x.UserId, true);
            context.CreateIndexEx<GroupStaff>(x => x.UserId, true);
            context.CreateIndexEx<FranchiseGroup>(x => x.UserId, true);

            // This is the only call here with false as its last argument, and it covers the pair
            // of customer uid columns on CardPendingAffiliate.
            context.CreateIndexEx<CardPendingAffiliate>(new[] { MemberHelper.Name<CardPendingAffiliate>(c => c.CustomerUidCode), MemberHelper.Name<CardPendingAffiliate>(c => c.CustomerUidSerie) }, false);
        }
        #endregion
    }
}
