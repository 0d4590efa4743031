// Namespaces that the given files import but use no type from (CustomerApplicationService,
// CallCenterProviderApplicationService, AdapterHelper, SaleManagementProviderApplicationService,
// ProductApplicationService, PromotionApplicationService). Each holds one marker so that the using directives resolve.
namespace VallaLio.Solution.SmartLoyalty.Domain.LoyaltyContext { internal static class NamespaceMarker { } }
namespace VallaLio.Solution.SmartLoyalty.Domain.OperationContext { internal static class NamespaceMarker { } }
namespace VallaLio.Solution.SmartLoyalty.Domain.RedemptionContext { internal static class NamespaceMarker { } }
namespace VallaLio.Solution.SmartLoyalty.Domain.SharedContext { internal static class NamespaceMarker { } }
namespace VallaLio.Solution.SmartLoyalty.Domain.ProductGroupContext { internal static class NamespaceMarker { } }
namespace VallaLio.Solution.SmartLoyalty.Domain.SyncObjectContext { internal static class NamespaceMarker { } }
namespace VallaLio.Solution.SmartLoyalty.Domain.RuleContext.Query { internal static class NamespaceMarker { } }
namespace VallaLio.Solution.SmartLoyalty.Domain.ExchangeOptionContext.Query { internal static class NamespaceMarker { } }
namespace VallaLio.Solution.SmartLoyalty.Domain.FranchiseContext.Query { internal static class NamespaceMarker { } }
namespace VallaLio.Solution.SmartLoyalty.Domain.ProductContext.Query { internal static class NamespaceMarker { } }
namespace VallaLio.Solution.SmartLoyalty.Domain.PromotionContext.Query { internal static class NamespaceMarker { } }
