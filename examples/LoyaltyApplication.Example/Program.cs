/*
 * Builds the container through LoyaltyApplicationStart.Configure, resolves the support service
 * from it and drives that service from start to finish. It adds a country and two states under it,
 * lists the country's children sorted, and lists the document types. It then writes a log entry
 * and reads it back. Each later step needs an Id that an earlier Add call returned.
 */
using System;
using System.Collections.Generic;
using VallaLio.Seed.Dependency;
using VallaLio.Solution.LoyaltyApplication.Code;
using VallaLio.Solution.LoyaltyApplication.Service;
using VallaLio.Solution.LoyaltyApplication.Service.BaseDto;
using VallaLio.Solution.LoyaltyApplication.Service.LoggContext;
using VallaLio.Solution.LoyaltyApplication.Service.SupportContext;

namespace LoyaltyApplication.Example
{
    /// <summary>Does a front end's part: configures the start, calls the support service and prints what came back.</summary>
    public static class Program
    {
        public static void Main()
        {
            IDiContainer container = LoyaltyApplicationStart.Configure();
            var support = container.Resolve<ISupportApplicationService>();

            var argentina = support.AddLocation(new LocationDto
            {
                Code = CodeConst.Country.Argentina.Code, Name = CodeConst.Country.Argentina.Name, LocationTypeCode = CodeConst.LocationType.Country.Code,
                Attributes = new List<AttributeValueDto> { new AttributeValueDto { AttributeCode = CodeConst.Attribute.PhoneCodeArea.Code, Value = "54" } }
            });
            // ParentLocationId is the Id that AddLocation returned for Argentina, so the country
            // must be added first. The second state uses a literal code and name instead of
            // CodeConst entries.
            support.AddLocation(new LocationDto { Code = CodeConst.State.Cordoba.Code, Name = CodeConst.State.Cordoba.Name, LocationTypeCode = CodeConst.LocationType.State.Code, ParentLocationId = argentina.Id });
            support.AddLocation(new LocationDto { Code = "AR-B", Name = "Buenos Aires", LocationTypeCode = CodeConst.LocationType.State.Code, ParentLocationId = argentina.Id });

            Console.WriteLine("States of {0}, by name:", argentina.Name);
            foreach (var state in support.QueryChildrenLocation(argentina.Id, true))
                Console.WriteLine("  {0} {1} (in {2})", state.Code, state.Name, state.ParentLocation.Name);

            Console.WriteLine("Document types:");
            foreach (var uidType in support.QueryUidType())
                Console.WriteLine("  {0} {1}", uidType.Code, uidType.Name);

            var logg = support.AddLogg(new LoggAddDto { UserName = "example", OperationCode = "LOCATIONS", OperationDetail = "<locations added=\"3\"/>" });
            // GetLogg reads the entry back by the Id that AddLogg returned.
            Console.WriteLine("Logged operation {0} at {1:u}: {2}", logg.Id, logg.OperationDate, support.GetLogg(logg.Id).OperationDetail);
        }
    }
}
