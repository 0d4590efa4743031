/*
 * Configures Entity Framework code-first migrations for the loyalty context and fills in reference
 * data after each migration. Seed upserts locations in three tiers: two countries, then a state
 * under Argentina, then a city under that state. It saves between tiers so that each parent's
 * generated Id can be read back and used as the child's ParentLocationId. It then upserts phone
 * companies from CodeConst.Telco.Values() and a fixed list of marketing division groups, and
 * commits them with one final save. Every AddOrUpdate matches on a natural key (Code or Name), so
 * running the seed again updates matching rows rather than adding duplicates.
 */
using System;
using System.Collections.ObjectModel;
using System.Data.Entity.Migrations;
using System.Linq;
using VallaLio.Solution.LoyaltyApplication.Code;
using VallaLio.Solution.LoyaltyApplication.Data.Context;
using VallaLio.Solution.LoyaltyApplication.Domain.LocationContext;
using System.Globalization;
using VallaLio.Solution.LoyaltyApplication.Domain.PhoneContext;
using VallaLio.Solution.LoyaltyApplication.Domain.GroupContext;

namespace VallaLio.Solution.LoyaltyApplication.Migrations
{
    public sealed class Configuration : DbMigrationsConfiguration<LoyaltyApplicationContext>
    {
        public Configuration()
        {
            // Because automatic migrations are off, every model change needs an explicitly added
            // migration class; pending model changes are not applied to the database on their own.
            AutomaticMigrationsEnabled = false;
        }

        /// <summary>
        /// Seed can run on every update to the latest migration, so no insert here is plain Add;
        /// each goes through AddOrUpdate with an identifier expression that decides which existing
        /// row is matched and overwritten.
        /// </summary>
        protected override void Seed(LoyaltyApplicationContext context)
        {            
            //  This method will be called after migrating to the latest version.
            base.Seed(context);
            //  Agregar paises, provincias y ciudades
            context.Locations.AddOrUpdate(l => l.Code, 
                new[]
                    {
                        new Location
                            {
                                // Locations of every type are matched by Code alone, so a country,
                                // state and city must each have a distinct Code, or a later entry
                                // would overwrite the earlier row. The phone area attribute is
                                // stored as text, not as a number.
                                Code = CodeConst.LocationType.Country.Values.Argentina.Code,
                                Description = CodeConst.LocationType.Country.Values.Argentina.Description,
                                Name = CodeConst.LocationType.Country.Values.Argentina.Name,
                                LocationTypeCode = CodeConst.LocationType.Country.Code,
                                Attributes = new Collection<LocationAttributeData>
                                                 {
                                                     new LocationAttributeData { AttributeCode = CodeConst.Attribute.PhoneCodeArea.Code, Value = "54" }
                                                 }
                            }
                        ,
                        new Location
                            {
                                Code = CodeConst.LocationType.Country.Values.Uruguay.Code,
                                Description = CodeConst.LocationType.Country.Values.Uruguay.Description,
                                Name = CodeConst.LocationType.Country.Values.Uruguay.Name,
                                LocationTypeCode = CodeConst.LocationType.Country.Code,
                                Attributes = new Collection<LocationAttributeData>
                                                 {
                                                     new LocationAttributeData { AttributeCode = CodeConst.Attribute.PhoneCodeArea.Code, Value = "598" }
                                                 }
                            }
                    });
            // This save is required before the lookup below, because Argentina only gets a
            // database-generated Id once its row is written.
            context.SaveChanges();
            // The lookup reads CodeConst.Country.Argentina.Code rather than the constant used when
            // inserting. When no row matches, argentina is null and the state is given
            // ParentLocationId 0.
            var argentina = context.Locations.FirstOrDefault(loc => loc.Code.Equals(CodeConst.Country.Argentina.Code));
            context.Locations.AddOrUpdate(l => l.Code, 
                 new[]
                     {
                         new Location
                             {
                                 // The state hangs under the country through ParentLocationId,
                                 // with 0 as the fallback when the parent was not found.
                                 Code = CodeConst.LocationType.State.Values.Cordoba.Code,
                                 Description = CodeConst.LocationType.State.Values.Cordoba.Description,
                                 Name = CodeConst.LocationType.State.Values.Cordoba.Name,
                            LocationTypeCode = CodeConst.LocationType.State.Code,
                                 ParentLocationId = argentina == null ? 0 : argentina.Id,
                                 Attributes = new Collection<LocationAttributeData>
                                                  {
                                                      new LocationAttributeData
                                                          {
                                                              // Attribute values are all strings; the invariant
                                                              // culture keeps numbers free of group separators, so
                                                              // 3308876 is stored as "3308876" on any server. The
                                                              // date is written in the invariant format, month
                                                              // first with a time part, so readers must parse it
                                                              // with the invariant culture as well.
                                                              AttributeCode = CodeConst.Attribute.Population.Code,
                                                              Value = (3308876).ToString(CultureInfo.InvariantCulture)
                                                          },
                                                      new LocationAttributeData
                                                          {
                                                              AttributeCode = CodeConst.Attribute.PopulationInfoDate.Code,
                                                              Value = new DateTime(2010, 1, 1).ToString(CultureInfo.InvariantCulture)
                                                          },
                                                      new LocationAttributeData
                                                          {
                                                              AttributeCode = CodeConst.Attribute.PopulationDensity.Code,
                                                              Value = (20).ToString(CultureInfo.InvariantCulture)
                                                          }
                                                  }
                             }

                     });
            // Saving here gives the state its Id so the city lookup below can find it and link to
            // it.
            context.SaveChanges();
            // Same pattern as the country: if no state has this code, cordoba is null and the
            // city's ParentLocationId becomes 0.
            var cordoba = context.Locations.FirstOrDefault(loc => loc.Code.Equals(CodeConst.State.Cordoba.Code));
            context.Locations.AddOrUpdate(l => l.Code, 
                 new[]
                     {
                         new Location
                             {
                                 // The city carries four attributes, one more than the state:
                                 // population, its reference date, density (2303 against the
                                 // state's 20) and a phone area code. The city is not saved here;
                                 // it is written only by the final SaveChanges.
                                 Code = CodeConst.LocationType.City.Values.Cordoba.Code,
                                 Description = CodeConst.LocationType.City.Values.Cordoba.Description,
                                 Name = CodeConst.LocationType.City.Values.Cordoba.Name,
                            LocationTypeCode = CodeConst.LocationType.City.Code,
                                 ParentLocationId = cordoba == null ? 0 : cordoba.Id,
                                 Attributes = new Collection<LocationAttributeData>
                                                  {
                                                      new LocationAttributeData
                                                          {
                                                              AttributeCode = CodeConst.Attribute.Population.Code,
                                                              Value = (1329604).ToString(CultureInfo.InvariantCulture)
                                                          },
                                                      new LocationAttributeData
                                                          {
                                                              AttributeCode = CodeConst.Attribute.PopulationInfoDate.Code,
                                                              Value = new DateTime(2010, 1, 1).ToString(CultureInfo.InvariantCulture)
                                                          },
                                                      new LocationAttributeData
                                                          {
                                                              AttributeCode = CodeConst.Attribute.PopulationDensity.Code,
                                                              Value = (2303).ToString(CultureInfo.InvariantCulture)
                                                          },
                                                      new LocationAttributeData
                                                          {
                                                              AttributeCode = CodeConst.Attribute.PhoneCodeArea.Code,
                                                              Value = ("351")
                                                          }
                                                  }
                             }

                     });
            //Agragar compañias telefonicas
            foreach (var value in CodeConst.Telco.Values())
            {
                // Each telco value is upserted on its own, keyed on Code, so adding a value to
                // CodeConst.Telco adds a row on the next seed, while removing one leaves the old
                // row in place.
                context.Telcos.AddOrUpdate(t => t.Code,
                    new[]
                        {
                            new Telco
                            {
                                // Code, Description and Name are copied straight from the
                                // constant, so a matched row takes the constant's current
                                // description and name.
                                Code = value.Code,
                                Description = value.Description,
                                Name = value.Name
                            }
                        });
            }
            //  Agregar codigos de division comerciales
            // Each entry becomes one group keyed by its exact text, so the order of the list does
            // not matter. Editing an entry adds a new row rather than renaming the old one.
            String[] GROUP_DIVISION_MARKETING = {
                "3543",
                "BA",
                "C.CH",
                "CARRO",
                "CAT",
                "CE",
                "CH",
                "CHU",
                "CTES",
                "ER",
                "FOR",
                "GRAN",
                "HIP",
                "JU",
                "LP",
                "LR",
                "MIS",
                "MZA",
                "N.O",
                "NC",
                "NE",
                "NEU",
                "RN",
                "S.",
                "SA",
                "SE",
                "SF",
                "SGO",
                "SHOP",
                "SJ",
                "SL",
                "SO",
                "T",
                "TUC"
            };

            foreach (String code in GROUP_DIVISION_MARKETING)
            {
                // Groups are matched on Name, the only property set, so an existing group with the
                // same text is reused instead of a second one being added.
                context.GroupMarketingDivisions.AddOrUpdate(t => t.Name, new GroupMarketingDivision()
                {
                    Name = code
                });                
            }
            // This one save commits the city, the telcos and the division groups together; if it
            // fails, none of them are written, while the countries and the state were already
            // committed by the earlier saves.
            context.SaveChanges();
        }

    }
}
