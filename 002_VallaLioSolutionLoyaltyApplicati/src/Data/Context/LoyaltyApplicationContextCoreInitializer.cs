/*
 * Seeds the loyalty database with reference data and rebuilds its indexes. Seed first calls
 * CreateIndexes, then inserts countries, a state and a city as a Location chain linked by parent,
 * and then telcos and marketing division groups. Each insert goes through AddOrUpdate on a natural
 * key, so running Seed again updates existing rows instead of adding copies. SaveChanges is called
 * between location levels because each child needs its parent's generated Id, which is read back
 * by code. CreateIndexes is an extension on IEfDataInitializations and can be called on its own,
 * optionally without dropping existing indexes first.
 */
using System;
using System.Collections.ObjectModel;
using System.Data.Entity;
using System.Data.Entity.Migrations;
using System.Linq;
using VallaLio.Seed.Helper;
using VallaLio.Seed.NLayer.Data.EntityFramework;
using VallaLio.Solution.LoyaltyApplication.Code;
using VallaLio.Solution.LoyaltyApplication.Domain.AttributeValueContext;
using VallaLio.Solution.LoyaltyApplication.Domain.CardContext;
using VallaLio.Solution.LoyaltyApplication.Domain.CustomerContext;
using VallaLio.Solution.LoyaltyApplication.Domain.FranchiseContext;
using VallaLio.Solution.LoyaltyApplication.Domain.GroupContext;
using VallaLio.Solution.LoyaltyApplication.Domain.LocationContext;
using VallaLio.Solution.LoyaltyApplication.Domain.PersonContext;
using VallaLio.Solution.LoyaltyApplication.Domain.PhoneContext;

namespace VallaLio.Solution.LoyaltyApplication.Data.Context
{
    public static class LoyaltyApplicationContextCoreInitializer
    {
        /// <summary>
        /// Every write goes through this one context, and the city, telco and division rows stay
        /// pending until the final SaveChanges.
        /// </summary>
        public static void Seed(LoyaltyApplicationContext context)
        {
            // Called with noDrop left false, so every Seed run drops all indexes and creates them
            // again before any data is written.
            context.CreateIndexes();

            // Argentina
            context.Locations.AddOrUpdate(l => l.Code,
                // Country
                new Location
                {
                    Code = CodeConst.LocationType.Country.Values.Argentina.Code,
                    Description = CodeConst.LocationType.Country.Values.Argentina.Description,
                    Name = CodeConst.LocationType.Country.Values.Argentina.Name,
                    LocationTypeCode = CodeConst.LocationType.Country.Code,
                    Attributes = new Collection<LocationAttributeValue>
                    {
                        new LocationAttributeValue
                        {
                            // Attribute values are stored as strings, and the phone area code is
                            // written as a literal, so no formatting is involved.
                            AttributeCode = CodeConst.Attribute.PhoneCodeArea.Code,
                            Value = "54",
                        } 
                    }
                },
                // Country
                new Location
                {
                    Code = CodeConst.LocationType.Country.Values.Uruguay.Code,
                    Description = CodeConst.LocationType.Country.Values.Uruguay.Description,
                    Name = CodeConst.LocationType.Country.Values.Uruguay.Name,
                    LocationTypeCode = CodeConst.LocationType.Country.Code,
                    Attributes = new Collection<LocationAttributeValue>
                    {
                        new LocationAttributeValue
                        {
                            AttributeCode = CodeConst.Attribute.PhoneCodeArea.Code,
                            Value = "598",
                        } 
                    }
                });
            // Commits the countries so they have database Ids before the state below looks up its
            // parent.
            context.SaveChanges();
            // The lookup uses a different constant path from the one used to insert the country
            // above; if no row matches, pais is null and the state gets ParentLocationId 0.
            var pais = context.Locations.FirstOrDefault(loc => loc.Code.Equals(CodeConst.Country.Argentina.Code));
            context.Locations.AddOrUpdate(l => l.Code,
                // State
                new Location
                {
                    Code = CodeConst.LocationType.State.Values.Cordoba.Code,
                    Description = CodeConst.LocationType.State.Values.Cordoba.Description,
                    Name = CodeConst.LocationType.State.Values.Cordoba.Name,
                    LocationTypeCode = CodeConst.LocationType.State.Code,
                    ParentLocationId = pais == null ? 0 : pais.Id,
                    Attributes = new Collection<LocationAttributeValue>
                    {
                        new LocationAttributeValue
                        {
                            // Numbers and dates are formatted with InvariantCulture so the stored
                            // text does not depend on the server's culture. For example, 3308876
                            // becomes "3308876" with no group separators, and the 2010-01-01 date
                            // becomes "01/01/2010 00:00:00".
                            AttributeCode = CodeConst.Attribute.Population.Code,
                            Value = 3308876.ToString(System.Globalization.CultureInfo.InvariantCulture),
                        },
                        new LocationAttributeValue
                        {
                            AttributeCode = CodeConst.Attribute.PopulationInfoDate.Code,
                            Value = new DateTime(2010, 1, 1).ToString(System.Globalization.CultureInfo.InvariantCulture),
                        },
                        new LocationAttributeValue
                        {
                            AttributeCode = CodeConst.Attribute.PopulationDensity.Code,
                            Value = 20.ToString(System.Globalization.CultureInfo.InvariantCulture),
                        } 
                    }
                });
            // Commits the state so the city can reference its Id.
            context.SaveChanges();
            // Same fallback as for the country: a missing state leaves the city's ParentLocationId
            // at 0.
            var provincia = context.Locations.FirstOrDefault(loc => loc.Code.Equals(CodeConst.State.Cordoba.Code));
            context.Locations.AddOrUpdate(l => l.Code,
                // City
                new Location
                {
                    Code = CodeConst.LocationType.City.Values.Cordoba.Code,
                    Description = CodeConst.LocationType.City.Values.Cordoba.Description,
                    Name = CodeConst.LocationType.City.Values.Cordoba.Name,
                    LocationTypeCode = CodeConst.LocationType.City.Code,
                    ParentLocationId = provincia == null ? 0 : provincia.Id,
                    Attributes = new Collection<LocationAttributeValue>
                    {
                        new LocationAttributeValue
                        {
                            AttributeCode = CodeConst.Attribute.Population.Code,
                            Value = 1329604.ToString(System.Globalization.CultureInfo.InvariantCulture),
                        },
                        new LocationAttributeValue
                        {
                            AttributeCode = CodeConst.Attribute.PopulationInfoDate.Code,
                            Value = new DateTime(2010, 1, 1).ToString(System.Globalization.CultureInfo.InvariantCulture),
                        },
                        new LocationAttributeValue
                        {
                            AttributeCode = CodeConst.Attribute.PopulationDensity.Code,
                            Value = 2303.ToString(System.Globalization.CultureInfo.InvariantCulture),
                        },
                        new LocationAttributeValue
                        {
                            AttributeCode = CodeConst.Attribute.PhoneCodeArea.Code,
                            Value = "351",
                        } 
                    }
                }
            );

            // Adds one Telco row per entry returned by CodeConst.Telco.Values(), matched on Code,
            // so reruns refresh Description and Name.
            foreach (var tel in CodeConst.Telco.Values())
            {
                context.Telcos.AddOrUpdate(t => t.Code, 
                    new Telco
                    {
                        Code = tel.Code,
                        Description = tel.Description,
                        Name = tel.Name,
                    });
            }

            // Division names are seeded as given; Name is both the AddOrUpdate match key and an
            // indexed column in CreateIndexes.
            var groupMarketingDivision = new[]
                                {
                                    "3543","BA", "C.CH", "CARRO", "CAT", 
                                    "CE", "CH", "CHU", "CTES", "ER",
                                    "FOR", "GRAN", "HIP", "JU", "LP", 
                                    "LR", "MIS", "MZA", "N.O", "NC", 
                                    "NE", "NEU", "RN", "S.", "SA", 
                                    "SE", "SF", "SGO", "SHOP", "SJ", 
                                    "SL", "SO", "T", "TUC"
                                };
            foreach (var divisionMarketing in groupMarketingDivision)
            {
                context.GroupMarketingDivisions.AddOrUpdate(t => t.Name, new GroupMarketingDivision { Name = divisionMarketing });
            }

            // A single commit covers the city, the telcos and the divisions; if it fails, the
            // countries and state have already been saved.
            context.SaveChanges();
        }

        /// <summary>
        /// Passing noDrop as true keeps existing indexes and only issues the create calls below.
        /// </summary>
        public static void CreateIndexes(this IEfDataInitializations context, bool noDrop = false)
        {
            if (!noDrop)
            {
                context.DropAllIndexesEx();
            }

            context.CreateIndexEx<Card>(x => x.Number, true);          
            // Composite index over two columns; the column names are taken from property
            // expressions rather than written as string literals.
            context.CreateIndexEx<Person>(new[] { MemberHelper.Name<Person>(c => c.UidCode), MemberHelper.Name<Person>(c => c.UidSerie) }, true);
            context.CreateIndexEx<Franchise>(new[] { MemberHelper.Name<Franchise>(c => c.UidCode), MemberHelper.Name<Franchise>(c => c.UidSerie) }, true);
            context.CreateIndexEx<GroupMarketingDivision>(x => x.Name, true);
            // UserId is indexed on Customer, FranchiseStaff, GroupStaff and Franchise, so
            // Franchise ends up with two indexes: the UidCode/UidSerie pair and UserId.
            context.CreateIndexEx<Customer>(x => x.UserId, true);
            context.CreateIndexEx<FranchiseStaff>(x => x.UserId, true);
            context.CreateIndexEx<GroupStaff>(x => x.UserId, true);
            context.CreateIndexEx<Franchise>(x => x.UserId, true);
        }
    }
}
