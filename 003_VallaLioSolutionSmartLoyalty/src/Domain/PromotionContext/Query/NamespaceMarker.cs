// PromotionApplicationService imports this namespace of promotion queries, which holds no query yet;
// the marker lets the using directive resolve.
namespace VallaLio.Solution.SmartLoyalty.Domain.PromotionContext.Query
{
    internal static class NamespaceMarker
    {
    }
}
