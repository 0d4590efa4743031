// Stand-in for the maker's VallaLio.Seed framework: namespaces that the given files import but use
// no type from. Each holds one marker so that the using directives resolve.
namespace VallaLio.Seed.NLayer.Core { internal static class NamespaceMarker { } }
namespace VallaLio.Seed.NLayer.Application { internal static class NamespaceMarker { } }
namespace VallaLio.Seed.NLayer.Domain { internal static class NamespaceMarker { } }
namespace VallaLio.Seed.Common { internal static class NamespaceMarker { } }
namespace VallaLio.Seed.Core.Util { internal static class NamespaceMarker { } }
namespace VallaLio.Seed.Business.Core.Crosscutting { internal static class NamespaceMarker { } }
