// Namespaces that the given files import but use no type from. Each holds one marker so that the
// using directives resolve.
namespace VallaLio.Solution.LoyaltyApplication.Exception { internal static class NamespaceMarker { } }
namespace VallaLio.Solution.LoyaltyApplication.Validation { internal static class NamespaceMarker { } }
namespace VallaLio.Solution.LoyaltyApplication.Service.LookupDto { internal static class NamespaceMarker { } }
