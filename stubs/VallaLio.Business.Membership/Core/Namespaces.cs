// Stand-in for the maker's membership module: namespaces that the given files import but use no
// type from. Each holds one marker so that the using directives resolve.
namespace VallaLio.Business.Membership.Core.Shared { internal static class NamespaceMarker { } }
namespace VallaLio.Business.Membership.Core.Shared.Audit { internal static class NamespaceMarker { } }
namespace VallaLio.Business.Membership.Service.SessionSecurity { internal static class NamespaceMarker { } }
