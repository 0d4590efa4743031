/*
 * Serves loyalty-program reports by building a new ReportService over the current SmartLoyaltyCtx
 * on every call and returning its result, either as is or reshaped into DTOs. Most report methods
 * only forward their arguments, so filtering lives in ReportService. The first few methods do
 * their own work. One copies branch-office counts and sums a customer total. Another parses each
 * card indicator's dotted type string into an objective and a month-end period. The franchise
 * report totals counts and then groups them by region, state, location and franchise group. The
 * only state shared between calls is the context property, which is read again each time.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using VallaLio.Seed.CodeTable;
using VallaLio.Seed.NLayer.Data;
using VallaLio.Solution.SmartLoyalty.Code;
using VallaLio.Solution.SmartLoyalty.Domain.ReportContext;
using VallaLio.Solution.SmartLoyalty.Service.ReportContext.Report;

#endregion

namespace VallaLio.Solution.SmartLoyalty.Service.ReportContext
{
    /// <summary>
    /// Keeps no state besides the data context, so each method call is independent and may run in
    /// any order.
    /// </summary>
    internal class ReportApplicationService : IReportApplicationService
    {
        #region Atributos

        /// <summary>
        /// Read on every call and handed to a new ReportService, so assigning a different context
        /// affects every later report call.
        /// </summary>
        public IDataContext SmartLoyaltyCtx { get; set; }

        #endregion

        #region Methods Publics

        /// <summary>
        ///     Cantidad de cargas nuevas por sucursal
        ///     (en un fecha o un rango de tiempo)
        /// </summary>
        /// <returns></returns>
        public ReportCountCustomerByBranchOfficePlusTotalDto QueryCountCustomerByBranchOffice(
            Guid franchiseGroupId, DateTime? sinceDate, DateTime? toDate, int? limitSale)
        {
            // A fresh ReportService per call; nothing from earlier queries is cached or reused.
            var service = new ReportService(SmartLoyaltyCtx);

            var resultList = new List<ReportCountCustomerByBranchOfficeDto>();
            var total = 0;

            // ToList runs the query once, so the loop below works on a fixed snapshot.
            var queryResultList = service.QueryReportCountCustomerByBranchOffice(
                franchiseGroupId, sinceDate, toDate, limitSale).ToList();

            // Each query row becomes one DTO in the same order. An empty result gives an empty
            // list and a Total of 0.
            foreach (var customerResult in queryResultList)
            {
                resultList.Add(new ReportCountCustomerByBranchOfficeDto
                {
                    BranchOfficeCode = customerResult.BranchOfficeCode,
                    BranchOfficeId = customerResult.BranchOfficeId, //Int32
                    BranchOfficeName = customerResult.BranchOfficeName,

                    Count = customerResult.CountCustomers, //Int32
                    CountMore = customerResult.CountCustomersMore, //Int32
                    CountPendingCards = customerResult.CountPendingCards, //Int32
                    CountPendingCardsMore = customerResult.CountPendingCardsMore //Int32,
                });

                // Only CountCustomers goes into Total; the "More" and pending-card counts are
                // copied per branch but never summed. For example, rows with 3 and 5 customers
                // give Total 8, whatever their pending counts are.
                total += customerResult.CountCustomers;
            }

            var result = new ReportCountCustomerByBranchOfficePlusTotalDto
            {
                CustomerByBranchOfficeList = resultList,
                Total = total
            };

            return result;
        }

        /// <summary>
        ///     Cantidad de cargas por estado
        ///     (totales)
        /// </summary>
        public ReportCountCustomerByStatusDto QueryCountCustomerByStatus()
        {
            var service = new ReportService(SmartLoyaltyCtx);

            // The service result is returned as is, with no mapping.
            return service.QueryReportCountCustomerByStatus();
        }

        /// <summary>
        ///     Dada una fecha trae totalizada
        ///     las compras y las tarjetas pendientes
        /// </summary>
        /// <returns></returns>
        public ReportCountCustomersAndPendingCustomersDto ReportCountCustomersAndPendingCustomers()
        {
            var service = new ReportService(SmartLoyaltyCtx);

            // Each Result036 row carries a customer count, a date and a pending-card value, which
            // are copied into DTOs below.
            IEnumerable<Domain.Query.Result036> result = service.QueryReportCountCustomersAndPendingCustomers();

            ICollection<CountCustomersAndPendingCustomersDto> customerCounts =
                new Collection<CountCustomersAndPendingCustomersDto>();
            // Copies Customer, Date and PendingCard unchanged and keeps the row order. An empty
            // result still yields an empty collection, not null.
            result.ToList().ForEach(
                r =>
                    customerCounts.Add(new CountCustomersAndPendingCustomersDto
                    {
                        Customer = r.Customer,
                        Date = r.Date,
                        PendingCard = r.PendingCard
                    }));

            return new ReportCountCustomersAndPendingCustomersDto
            {
                CustomerCounts = customerCounts
            };
        }

        /// <summary>
        /// Turns each indicator row into a CardsIndicatorDto dated at the end of its month, keeping
        /// only rows whose objective matches one of two known codes.
        /// </summary>
        public ReportCardsIndicatorDto ReportCardsIndicator()
        {
            var service = new ReportService(SmartLoyaltyCtx);

            IEnumerable<Domain.Query.Result037> data = service.QueryReportCardsIndicator();
            var result = new ReportCardsIndicatorDto();

            var indicatorsDto = new List<CardsIndicatorDto>();

            foreach (var indicator in data)
            {
                // Type must hold at least three dot-separated segments: the second is the
                // objective code and the third is a "month-year" pair. Fewer segments throw
                // IndexOutOfRangeException.
                string[] typeSegments = indicator.Type.Split('.');
                // The period segment is split on '-' into month (index 0) and year (index 1). For
                // example, "03-2024" gives month "03" and year "2024".
                string[] periodDate = typeSegments[2].Split('-');

                // DaysInMonth takes the year first, so the indices are swapped on purpose. For
                // "02-2024" this gives 29. Non-numeric parts throw FormatException, and a month
                // outside 1 to 12 throws ArgumentOutOfRangeException.
                int lastDay = DateTime.DaysInMonth(Convert.ToInt32(periodDate[1]), Convert.ToInt32(periodDate[0]));

                string objective = typeSegments[1];
                // Period is midnight on the last day of the month. For "03-2024" that is
                // 2024-03-31, while PeriodMonth and PeriodYear keep the original strings.
                DateTime period = new DateTime(Convert.ToInt32(periodDate[1]), Convert.ToInt32(periodDate[0]), lastDay);
                int value = indicator.Value;

                // string.Equals is ordinal and case-sensitive, so the objective segment must match
                // the code exactly. Rows matching neither code are dropped without error.
                if (objective.Equals(CodeConst.CardIndicatorType.Customers.Code))
                {
                    indicatorsDto.Add(new CardsIndicatorDto
                    {
                        Period = period,
                        PeriodMonth = periodDate[0],
                        PeriodYear = periodDate[1],
                        Objective = CodeConst.CardIndicatorType.Customers.Code,
                        Value = value
                    });
                }
                else if (objective.Equals(CodeConst.CardIndicatorType.PendingCards.Code))
                {
                    indicatorsDto.Add(new CardsIndicatorDto
                    {
                        Period = period,
                        PeriodMonth = periodDate[0],
                        PeriodYear = periodDate[1],
                        Objective = CodeConst.CardIndicatorType.PendingCards.Code,
                        Value = value
                    });
                }
            }
            // The list is assigned even when empty, so Indicators is an empty list rather than
            // null when no rows match.
            result.Indicators = indicatorsDto;
            return result;
        }

        /// <summary>
        ///     Cantidad de cargas de cupones por puntos de venta dentro de un rango de fechas y región específica.
        /// </summary>
        /// <returns></returns>
        public ReportCountCustomerByFranchisePlusTotalDto QueryCountCustomerByFranchise(DateTime? sinceDate,
            DateTime? toDate, int? regionId,int? limitCountPendingSales)
        {
            // Builds the per-branch rows, three grand totals, and per-group subtotals at region,
            // state, location and franchise-group scope.
            var service = new ReportService(SmartLoyaltyCtx);

            var resultList = new List<ReportCountCustomerByFranchiseDto>();

            // Grand totals over every returned row; the "More" customer count is copied per row
            // but not totaled here.
            var total = 0;
            var totPendingCards = 0;
            var totPendingCardsMore = 0;

            // The pending-sales limit is passed straight to the query; its filtering effect is
            // decided in ReportService.
            var queryResultList = service.QueryReportCountCustomerByFranchise(sinceDate, toDate, regionId,limitCountPendingSales).ToList();

            foreach (var customerResult in queryResultList)
            {
                // Missing region, state or location ids become 0, and missing names become
                // placeholder text. Rows without a location therefore share id 0 in the grouping
                // below and sort under the placeholder name.
                resultList.Add(new ReportCountCustomerByFranchiseDto
                {
                    BranchOfficeCode = customerResult.BranchOfficeCode,
                    BranchOfficeId = customerResult.BranchOfficeId, //Int32
                    BranchOfficeName = customerResult.BranchOfficeName,

                    CountCustomers = customerResult.CountCustomers, //Int32
                    CountCustomersMore = customerResult.CountCustomersMore, //Int32
                    CountPendingCards = customerResult.CountPendingCards, //Int32
                    CountPendingCardsMore = customerResult.CountPendingCardsMore, //Int32
                    FranchiseCode = customerResult.FranchiseCode,

                    FranchiseGroupId = customerResult.FranchiseGroupId,
                    FranchiseGroupName = customerResult.FranchiseGroupName,

                    BranchOfficeRegionId = customerResult.BranchOfficeRegionId ?? 0,
                    BranchOfficeRegion = customerResult.BranchOfficeRegion ?? "Sin Region", //String
                    BranchOfficeStateId = customerResult.BranchOfficeStateId ?? 0,
                    BranchOfficeState = customerResult.BranchOfficeState ?? "Sin Provincia", //String,
                    BranchOfficeLocationId = customerResult.BranchOfficeLocationId ?? 0,
                    BranchOfficeLocation =
                        customerResult.BranchOfficeLocation ?? "Sin Localidad" //String
                });

                // Grand totals are summed from the raw query values before any grouping. An empty
                // result leaves all three at 0.
                total += customerResult.CountCustomers;
                totPendingCards += customerResult.CountPendingCards;
                totPendingCardsMore += customerResult.CountPendingCardsMore;
            }

            // One TotalByFranchiseDto per distinct region, state, location and franchise-group
            // key. Each total rescans the whole resultList with a wider or narrower filter:
            // TotalRegions matches region only, TotalStates adds state, TotalLocations adds
            // location, and Total plus the pending totals match the full key.
            // TotalByFranchiseGroup matches the group across all locations. For example, two rows
            // in one region with different states and 4 and 6 customers both get TotalRegions 10,
            // but TotalStates 4 and 6. TotCards adds customers and pending cards, leaving out both
            // "More" counts. The query is deferred and groups appear in first-seen order of the
            // unsorted list.
            IEnumerable<TotalByFranchiseDto> totalByFranchiseLocationList =
                resultList
                    .GroupBy(c => new
                    {
                        c.BranchOfficeRegionId,
                        c.BranchOfficeStateId,
                        c.BranchOfficeLocationId,
                        c.FranchiseGroupId
                    })
                    .Select(f => new TotalByFranchiseDto
                    {
                        RegionId = f.Key.BranchOfficeRegionId ?? 0,
                        TotalRegions =
                            resultList.Where(r => r.BranchOfficeRegionId.Equals(f.Key.BranchOfficeRegionId)).Sum(
                                p => p.CountCustomers),
                        StateId = f.Key.BranchOfficeStateId ?? 0,
                        TotalStates =
                            resultList.Where(
                                r =>
                                    r.BranchOfficeRegionId.Equals(f.Key.BranchOfficeRegionId) &&
                                    r.BranchOfficeStateId.Equals(f.Key.BranchOfficeStateId)).Sum(
                                        p => p.CountCustomers),
                        LocationId = f.Key.BranchOfficeLocationId ?? 0,
                        TotalLocations =
                            resultList.Where(
                                r =>
                                    r.BranchOfficeRegionId.Equals(f.Key.BranchOfficeRegionId) &&
                                    r.BranchOfficeStateId.Equals(f.Key.BranchOfficeStateId) &&
                                    r.BranchOfficeLocationId.Equals(f.Key.BranchOfficeLocationId)).Sum(
                                        p => p.CountCustomers),
                        Total = resultList.Where(
                            r =>
                                r.BranchOfficeRegionId.Equals(f.Key.BranchOfficeRegionId) &&
                                r.BranchOfficeStateId.Equals(f.Key.BranchOfficeStateId) &&
                                r.BranchOfficeLocationId.Equals(f.Key.BranchOfficeLocationId) &&
                                r.FranchiseGroupId.Equals(f.Key.FranchiseGroupId)).Sum(p => p.CountCustomers),
                        TotPendingCards = resultList.Where(
                            r =>
                                r.BranchOfficeRegionId.Equals(f.Key.BranchOfficeRegionId) &&
                                r.BranchOfficeStateId.Equals(f.Key.BranchOfficeStateId) &&
                                r.BranchOfficeLocationId.Equals(f.Key.BranchOfficeLocationId) &&
                                r.FranchiseGroupId.Equals(f.Key.FranchiseGroupId)).Sum(p => p.CountPendingCards),
                        TotPendingCardsMore = resultList.Where(
                            r =>
                                r.BranchOfficeRegionId.Equals(f.Key.BranchOfficeRegionId) &&
                                r.BranchOfficeStateId.Equals(f.Key.BranchOfficeStateId) &&
                                r.BranchOfficeLocationId.Equals(f.Key.BranchOfficeLocationId) &&
                                r.FranchiseGroupId.Equals(f.Key.FranchiseGroupId)).Sum(p => p.CountPendingCardsMore),
                        TotCards = resultList.Where(r =>
                            r.BranchOfficeRegionId.Equals(f.Key.BranchOfficeRegionId) &&
                            r.BranchOfficeStateId.Equals(f.Key.BranchOfficeStateId) &&
                            r.BranchOfficeLocationId.Equals(f.Key.BranchOfficeLocationId) &&
                            r.FranchiseGroupId.Equals(f.Key.FranchiseGroupId))
                            .Sum(p => p.CountCustomers + p.CountPendingCards),
                        TotalByFranchiseGroup = resultList.Where(r => r.FranchiseGroupId.Equals(f.Key.FranchiseGroupId))
                            .Sum(p => p.CountCustomers),
                        FranchiseGroupId = f.Key.FranchiseGroupId
                    });


            // Sorting uses the region, state and location names, not their ids, so placeholder
            // names sort alphabetically among real names. The grouped totals are materialized here
            // in their own order, which is not tied to this sort.
            var result = new ReportCountCustomerByFranchisePlusTotalDto
            {
                CustomerByFranchiseList = resultList.OrderBy(r => r.BranchOfficeRegion)
                    .ThenBy(r => r.BranchOfficeState)
                    .ThenBy(r => r.BranchOfficeLocation)
                    .ThenBy(r => r.FranchiseGroupId)
                    .ThenBy(r => r.BranchOfficeCode)
                    .ToList(),
                Total = total,
                TotPendingCards = totPendingCards,
                TotPendingCardsMore = totPendingCardsMore,
                CustomerTotalByFranchise = totalByFranchiseLocationList.ToList()
            };

            // Both lists are materialized before returning, so the caller gets no deferred
            // queries.
            return result;
        }

        /// <summary>
        /// Reporte de Ingreso de tarjetas y cupones
        /// </summary>
        /// <param name="sinceDate"></param>
        /// <param name="toDate"></param>
        /// <param name="regionId"></param>
        /// <returns></returns>
        public Report001 GetReport001(DateTimeOffset sinceDate,
                                      DateTimeOffset toDate, int? regionId)
        {
            // Unlike the count reports, this one takes no franchise group. The dates are
            // non-nullable and passed through unchanged.
            var service = new ReportService(SmartLoyaltyCtx);
            // The region filter is forwarded as given; null handling is left to ReportService.
            return service.GetReport001(sinceDate, toDate, regionId);
        }

        /// <summary>
        /// Reporte de Cantidad de Ingresos
        /// </summary>
        /// <param name="sinceDate"></param>
        /// <param name="toDate"></param>
        /// <param name="franchiseGroupId"></param>
        /// <param name="regionId"></param>
        /// <returns></returns>
        public Report002 GetReport002(DateTimeOffset sinceDate,
                                      DateTimeOffset toDate,
                                      Guid? franchiseGroupId, int? regionId)
        {
            // The franchise group and region filters are both nullable and forwarded in the same
            // order as the parameters.
            var service = new ReportService(SmartLoyaltyCtx);
            return service.GetReport002(sinceDate, toDate, franchiseGroupId, regionId);
        }

        /// <summary>
        /// Reporte de Cantidad de Puntos
        /// </summary>
        /// <param name="sinceDate"></param>
        /// <param name="toDate"></param>
        /// <param name="franchiseGroupId"></param>
        /// <param name="regionId"></param>
        /// <returns></returns>
        public Report003 GetReport003(DateTimeOffset sinceDate, DateTimeOffset toDate, Guid? franchiseGroupId, int? regionId)
        {
            // Same parameter shape as GetReport002 but calls a different service query.
            var service = new ReportService(SmartLoyaltyCtx);
            return service.GetReport003(sinceDate, toDate, franchiseGroupId, regionId);
        }





        /// <summary>
        /// Reporte de Comportamiento de Ingreso
        /// </summary>
        /// <returns></returns>
        public Report005 GetReport005()
        {
            // Takes no filters, so its scope is fixed by the service query.
            var service = new ReportService(SmartLoyaltyCtx);
            return service.GetReport005();

        }

        /// <summary>
        /// Reporte de Evolución Promedio Mensual(el resumen)
        /// </summary>
        /// <returns></returns>
        public Report006 GetReport006(DateTimeOffset? sinceDate = null, DateTimeOffset? toDate = default(DateTimeOffset?))
        {
            // Both parameters default to null, so callers may omit either one. Any default range
            // is chosen inside ReportService.
            var service = new ReportService(SmartLoyaltyCtx);
            return service.GetReport006(sinceDate, toDate);
        }


        /// <summary>
        /// Reporte de cantidades de SMS
        /// </summary>
        /// <param name="sinceDate">fecha desde</param>
        /// <param name="toDate">fecha hasta</param>
        /// <returns></returns>
        public Report007 GetReport007(DateTimeOffset? sinceDate, DateTimeOffset? toDate)
        {
            // Both dates are nullable and must be passed explicitly, unlike GetReport006.
            var service = new ReportService(SmartLoyaltyCtx);
            return service.GetReport007(sinceDate, toDate);
        }


        /// <summary>
        /// Reporte de Evolutivo_Avance_de_Ingreso
        /// </summary>
        /// <param name="sinceDate">fecha desde</param>
        /// <param name="toDate">fecha hasta</param>
        /// <returns></returns>
        public Report008 GetReport008(DateTimeOffset? sinceDate, DateTimeOffset? toDate)
        {
            // Same shape as GetReport007; the nullable dates are forwarded unchanged.
            var service = new ReportService(SmartLoyaltyCtx);
            return service.GetReport008(sinceDate, toDate);
        }

        /// <summary>
        /// Reporte de Cantidad de Ingresos por Sucursal
        /// </summary>
        /// <param name="franchiseGroupId"></param>
        /// <param name="sinceDate"></param>
        /// <param name="toDate"></param>
        /// <returns></returns>
        public Report011 GetReport011(Guid? franchiseGroupId, DateTimeOffset? sinceDate, DateTimeOffset? toDate)
        {
            // The franchise group comes first here, before the dates, matching the service
            // method's parameter order.
            var service = new ReportService(SmartLoyaltyCtx);
            return service.GetReport011(franchiseGroupId, sinceDate, toDate);
        }

        /// <summary>
        /// Reporte de Cantidad de Ingresos
        /// </summary>
        /// <param name="regionId"></param>
        /// <param name="franchiseGroupId"></param>
        /// <param name="sinceDate"></param>
        /// <param name="toDate"></param>
        /// <returns></returns>
        public Report012 GetReport012(
            DateTimeOffset sinceDate,
            DateTimeOffset toDate,
            Guid? franchiseGroupId, int? regionId)
        {
            // The XML doc lists parameters in a different order from the signature; the call
            // follows the signature order: dates, then franchise group, then region.
            var service = new ReportService(SmartLoyaltyCtx);
           return service.GetReport012(sinceDate, toDate, franchiseGroupId, regionId);
        }

        /// <summary>
        /// Reporte de Situacion de tarjetas y cupones
        /// </summary>
        /// <param name="sinceDate"></param>
        /// <param name="toDate"></param>
        /// <returns></returns>
        public Report013 GetReport013(
           DateTimeOffset sinceDate, DateTimeOffset toDate, Guid? franchiseGroupId)
        {
            // Filters by franchise group and dates but has no region parameter.
            var service = new ReportService(SmartLoyaltyCtx);
            return service.GetReport013(sinceDate, toDate, franchiseGroupId);
        }

        /// <summary>
        /// Reporte de Ranking de Ingreso por Prestador
        /// </summary>
        /// <param name="sinceDate"></param>
        /// <param name="toDate"></param>
        /// <param name="franchiseGroupId"></param>
        /// <param name="timeZoneParam"></param>
        /// <param name="regionId"></param>
        /// <returns></returns>
        public Report014 GetReport014(DateTimeOffset sinceDate, DateTimeOffset toDate, Guid? franchiseGroupId, string timeZoneParam, int? regionId)
        {
            // The time-zone string is forwarded unparsed; its format is decided by ReportService.
            var service = new ReportService(SmartLoyaltyCtx);
            return service.GetReport014(sinceDate, toDate, franchiseGroupId, timeZoneParam, regionId);
        }

        /// <summary>
        /// Reporte de Evolutivo de Tarjetas
        /// </summary>
        /// <param name="regionId"></param>
        /// <param name="franchiseGroupId"></param>
        /// <returns></returns>
        public Report015 GetReport015(int? regionId, Guid? franchiseGroupId)
        {
            // Has no date range; only region and franchise group are passed.
            var service = new ReportService(SmartLoyaltyCtx);
            return service.GetReport015(regionId, franchiseGroupId);
        }

        /// <summary>
        /// Reporte de Promedio de Días de Respuesta prestador 
        /// </summary>
        /// <param name="franchiseGroupId">Grupo de Franquicia</param>
        /// <returns></returns>
        public Report016 GetReport016(Guid? franchiseGroupId, string timeZoneParam)
        {
            // Takes no dates; the time-zone string is forwarded as given, as in GetReport014.
            var service = new ReportService(SmartLoyaltyCtx);
            return service.GetReport016(franchiseGroupId, timeZoneParam);
        }

        /// <summary>
        /// Reporte de Tarjetas Vencidas
        /// </summary>
        /// <param name="regionId"></param>
        /// <param name="franchiseGroupId"></param>
        /// <param name="sinceDate"></param>
        /// <param name="toDate"></param>
        /// <returns></returns>
        public Report017 GetReport017(int? regionId, Guid? franchiseGroupId, DateTimeOffset? sinceDate, DateTimeOffset? toDate)
        {
            // The region comes first here, unlike GetReport002 and GetReport012 where it comes
            // last; the call keeps this order.
            var service = new ReportService(SmartLoyaltyCtx);
            return service.GetReport017(regionId,franchiseGroupId, sinceDate, toDate);
        }


        /// <summary>
        /// Carries no XML doc; forwards the region, nullable dates, franchise group and time-zone
        /// string in signature order.
        /// </summary>
        public Report018 GetReport018(int? regionId, DateTimeOffset? sinceDate, DateTimeOffset? toDate, Guid? franchiseGroupId, string timeZoneParam)
        {
            // A separate ReportService instance, consistent with every other method.
            var service = new ReportService(SmartLoyaltyCtx);
            return service.GetReport018(regionId, sinceDate, toDate, franchiseGroupId, timeZoneParam);
        }
        /// <summary>
        /// Reporte de Lista de Precios
        /// </summary>
        /// <returns></returns>
        public Report020 GetReport020()
        {
            // Takes no parameters; the result comes straight from the service.
            var service = new ReportService(SmartLoyaltyCtx);
            return service.GetReport020();
        }


        /// <summary>
        /// Reporte de Puntos por Programa de Pesos
        /// </summary>
        /// <returns></returns>
        public Report022 GetReport022()
        {
            // Takes no parameters, like GetReport020.
            var service = new ReportService(SmartLoyaltyCtx);
            return service.GetReport022();
        }

        /// <summary>
        /// Reporte de Evolutivo de Control de Stock
        /// </summary>
        /// <param name="regionId">zona</param>
        /// <param name="sinceDate">fecha desde</param>
        /// <param name="toDate">fecha hasta</param>
        /// <returns></returns>
        public Report023 GetReport023(int? regionId, DateTimeOffset sinceDate, DateTimeOffset toDate)
        {
            // The region is nullable but the dates are required DateTimeOffset values.
            var service = new ReportService(SmartLoyaltyCtx);
            return service.GetReport023(regionId,sinceDate, toDate);
        }

        /// <summary>
        /// Reporte de Lista de Precios
        /// </summary>
        /// <returns></returns>
        public Report024 GetReport024(int? regionId, Guid? franchiseGroupId, DateTimeOffset sinceDate, DateTimeOffset toDate, string timeZoneParam)
        {
            // Its summary repeats GetReport020's title, but it calls a different query with
            // region, group, required dates and a time-zone string.
            var service = new ReportService(SmartLoyaltyCtx);
            return service.GetReport024(regionId, franchiseGroupId, sinceDate, toDate, timeZoneParam);

        }

        /// <summary>
        /// Reporte de Tiempo de respuesta de prestador
        /// </summary>
        /// <param name="franchiseGroupId">Grupo de la Franquicia</param>
        /// <param name="timeZoneParam">Zona horaria</param>
        /// <returns></returns>
        public Report025 GetReport025(Guid? franchiseGroupId, string timeZoneParam)
        {
            // Same parameter pair as GetReport016, passed to a different query.
            var service = new ReportService(SmartLoyaltyCtx);
            return service.GetReport025(franchiseGroupId, timeZoneParam);
        }


        /// <summary>
        /// Reporte de resultados
        /// </summary>
        /// <returns></returns>
        public ReportResultsDto GetReportResults(DateTime? sinceDate, DateTime? toDate)
        {
            // Uses nullable DateTime rather than DateTimeOffset, so no offset reaches the service
            // for this report.
            var service = new ReportService(SmartLoyaltyCtx);
            return service.GetReportResults(sinceDate, toDate);
        }

        /// <summary>
        /// Reporte de fechas iniciales del programa
        /// </summary>
        /// <returns></returns>
        public MinAndMaxDateCustomerFormDto GetProgramBeginDate()
        {
            // Combines the first row's latest and earliest customer-form dates into one DTO.
            var service = new ReportService(SmartLoyaltyCtx);

            // Each property below calls Select and FirstOrDefault separately, so a deferred
            // sequence would be enumerated twice.
            var data = service.GetProgramBeginDate();

            // Both values come from the first row only. An empty sequence leaves each property at
            // its type's default value instead of throwing.
            return new MinAndMaxDateCustomerFormDto()
            {
                MaxDateOfCustomerForm = data.Select(r => r.MaxDateOfCustomerForm).FirstOrDefault(),
                MinDateOfCustomerForm = data.Select(r => r.MinDateOfCustomerForm).FirstOrDefault(),


            };
        }

        #endregion
        
    }
}
