// Namespaces that the given files import but use no type from (CustomerApplicationService,
// CallCenterProviderApplicationService). Each holds one marker so that the using directives resolve.
namespace VallaLio.Solution.SmartLoyalty.Domain.LoyaltyContext { internal static class NamespaceMarker { } }
namespace VallaLio.Solution.SmartLoyalty.Domain.OperationContext { internal static class NamespaceMarker { } }
namespace VallaLio.Solution.SmartLoyalty.Domain.RedemptionContext { internal static class NamespaceMarker { } }
namespace VallaLio.Solution.SmartLoyalty.Domain.SharedContext { internal static class NamespaceMarker { } }
