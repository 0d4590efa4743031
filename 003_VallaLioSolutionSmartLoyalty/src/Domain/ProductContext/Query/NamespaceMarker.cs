// ProductApplicationService imports this namespace of product queries, which holds no query yet;
// the marker lets the using directive resolve.
namespace VallaLio.Solution.SmartLoyalty.Domain.ProductContext.Query
{
    internal static class NamespaceMarker
    {
    }
}
