/*
 * Code tables of location kinds, location attributes, point-movement operations and telephone
 * companies, each entry a CodeItem with a code and a name. Each location kind is a CodeItem
 * subclass that also carries a Values object listing its seeded places. Country and State
 * re-expose those same instances rather than new ones. Codes nest by prefix: the city AR-X-CBA
 * sits under the state AR-X, which sits under the country AR.
 */
using System.Collections.Generic;
using VallaLio.Seed.CodeTable;
using VallaLio.Solution.LoyaltyApplication.Resources;

namespace VallaLio.Solution.LoyaltyApplication.Code
{
    /// <summary>Code tables of the LoyaltyApplication programme.</summary>
    public static class CodeConst
    {
        /// <summary>The kinds of location (Location.LocationTypeCode), each with the locations that the migrations seed.</summary>
        public static class LocationType
        {
            public static readonly CountryType Country = new CountryType();
            public static readonly StateType State = new StateType();
            public static readonly CityType City = new CityType();

            public class CountryType : CodeItem
            {
                /// <summary>
                /// The base constructor takes the code and the name. Values is an instance field,
                /// so each kind object holds its own values object.
                /// </summary>
                public CountryType() : base("COUNTRY", "Country") { }
                public readonly CountryValues Values = new CountryValues();
            }

            public class CountryValues
            {
                /// <summary>
                /// Argentina's name is read from the DbString resources while Uruguay's is a
                /// literal, so only Argentina's name follows the resource text.
                /// </summary>
                public readonly CodeItem Argentina = new CodeItem("AR", DbString.Country_Argentina_Name);
                public readonly CodeItem Uruguay = new CodeItem("UY", "Uruguay");
            }

            public class StateType : CodeItem
            {
                public StateType() : base("STATE", "State") { }
                public readonly StateValues Values = new StateValues();
            }

            public class StateValues
            {
                public readonly CodeItem Cordoba = new CodeItem("AR-X", DbString.State_Cordoba_Name);
            }

            public class CityType : CodeItem
            {
                public CityType() : base("CITY", "City") { }
                public readonly CityValues Values = new CityValues();
            }

            public class CityValues
            {
                public readonly CodeItem Cordoba = new CodeItem("AR-X-CBA", DbString.City_Cordoba_Name);
            }
        }

        /// <summary>The countries; the same items as LocationType.Country.Values.</summary>
        public static class Country
        {
            /// <summary>
            /// Reading LocationType.Country first runs LocationType's static initializers. This
            /// alias is therefore the same object as LocationType.Country.Values.Argentina and
            /// compares equal to it by reference.
            /// </summary>
            public static readonly CodeItem Argentina = LocationType.Country.Values.Argentina;
        }

        /// <summary>The states; the same items as LocationType.State.Values.</summary>
        public static class State
        {
            /// <summary>
            /// Same aliasing as Country.Argentina, here for the state item AR-X.
            /// </summary>
            public static readonly CodeItem Cordoba = LocationType.State.Values.Cordoba;
        }

        /// <summary>The attributes of a location (LocationAttributeData.AttributeCode).</summary>
        public static class Attribute
        {
            public static readonly CodeItem PhoneCodeArea = new CodeItem("PHONE_CODE_AREA", "Phone area code");
            public static readonly CodeItem Population = new CodeItem("POPULATION", "Population");
            public static readonly CodeItem PopulationInfoDate = new CodeItem("POPULATION_INFO_DATE", "Date of the population figure");
            public static readonly CodeItem PopulationDensity = new CodeItem("POPULATION_DENSITY", "Population density");
        }

        /// <summary>The operations that move a customer's points (CustomerMovementDto.OperationType).</summary>
        public static class MovementOperationType
        {
            public static readonly CodeItem Sale = new CodeItem("Sale", "Sale");
            public static readonly CodeItem Exchange = new CodeItem("Exchange", "Exchange");
        }

        /// <summary>Telephone companies of the phones (seeded into the Telco table).</summary>
        public static class Telco
        {
            /// <summary>
            /// Telco items use a three-argument CodeItem constructor. Only Other gives a third text
            /// that differs from its name.
            /// </summary>
            public static readonly CodeItem Claro = new CodeItem("CLARO", "Claro", "Claro");
            public static readonly CodeItem Movistar = new CodeItem("MOVISTAR", "Movistar", "Movistar");
            public static readonly CodeItem Personal = new CodeItem("PERSONAL", "Personal", "Personal");
            public static readonly CodeItem Nextel = new CodeItem("NEXTEL", "Nextel", "Nextel");
            public static readonly CodeItem Other = new CodeItem("OTHER", "Other", "Other company");

            /// <summary>
            /// Builds a new array on each call, so callers get the five items in a fixed order and
            /// cannot change a shared list.
            /// </summary>
            public static IEnumerable<CodeItem> Values()
            {
                return new[] { Claro, Movistar, Personal, Nextel, Other };
            }
        }
    }
}
